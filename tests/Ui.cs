using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PopulateMSI.Tests
{
	/// <summary>
	/// Drives the program's windows as a user would: starts the main window behind its licence
	/// check, answers the modal dialogs it opens and reaches the code behind the controls.
	/// </summary>
	static class Ui
	{
		static Ui()
		{
			// The per-user settings go to a folder of the test run's own.
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", TempFolder());
		}

		public static string TempFolder()
		{
			string folder = Path.Combine(Path.GetTempPath(), "PopulateMSITests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			return folder;
		}

		/// <summary>
		/// A source folder "app" with two subfolders and several files, in a folder of its own.
		/// </summary>
		public static string SourceFolder()
		{
			string app = Path.Combine(TempFolder(), "app");
			Directory.CreateDirectory(Path.Combine(app, "bin"));
			Directory.CreateDirectory(Path.Combine(app, "docs"));
			File.WriteAllText(Path.Combine(app, "setup.ini"), "ini");
			File.WriteAllText(Path.Combine(app, "bin", "a.dll"), "dll");
			File.WriteAllText(Path.Combine(app, "bin", "b.txt"), "txt b");
			File.WriteAllText(Path.Combine(app, "docs", "read me.txt"), "txt read me");
			return app;
		}

		/// <summary>
		/// Opens the main window as the program starts it; its licence check opens the About box.
		/// </summary>
		public static PopulateMSIForm Start()
		{
			PopulateMSIForm form = new PopulateMSIForm();
			form.Show();
			Application.DoEvents();
			return form;
		}

		/// <summary>
		/// Closes the window of a test that has nothing left to save, the way the user does
		/// behind the licence check: by closing the About box.
		/// </summary>
		public static void Close(PopulateMSIForm form)
		{
			form.projectStarted = false;
			Get<About>(form, "about").Close();
			Application.DoEvents();
		}

		/// <summary>
		/// What NewButton_Click does once the folder dialog returns the folder. The About box
		/// stays open with the licence still invalid; the window behind it is enabled so that the
		/// buttons' own PerformClick calls go through.
		/// </summary>
		public static void New(PopulateMSIForm form, string folder)
		{
			form.Enabled = true;
			form.Init();
			form.businessfacade.SetProjectFilePath(folder);
			form.InitNewPanels();
			form.businessfacade.SetUserConfigItem("ProjectPath", folder);
			form.projectStarted = true;
		}

		public static T Get<T>(object o, string name)
		{
			return (T) o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
		}

		public static object Call(object o, string name, params object[] args)
		{
			try
			{
				return o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, args);
			}
			catch (TargetInvocationException e)
			{
				throw e.InnerException;
			}
		}

		/// <summary>
		/// Clicks a button of the window the way its Click handler is reached.
		/// </summary>
		public static void Click(object o, string handler)
		{
			Call(o, handler, null, EventArgs.Empty);
		}

		/// <summary>
		/// Runs action while each modal dialog that opens gets the next answer, also one opened by
		/// the build's thread, until every answer is given; returns each dialog's message (a
		/// message box's text, or else its caption).
		/// </summary>
		public static List<string> Answer(Action action, params Action<Form>[] answers)
		{
			List<string> seen = new List<string>();
			HashSet<Form> answered = new HashSet<Form>();
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 100;
			timer.Tick += delegate
			{
				foreach (Form f in new List<Form>(Application.OpenForms.Cast()))
				{
					if (f.Modal && f.Visible && !answered.Contains(f) && seen.Count < answers.Length)
					{
						answered.Add(f);
						FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
						seen.Add(text != null ? (string) text.GetValue(f) : f.Text);
						Action<Form> answer = answers[seen.Count - 1];
						f.BeginInvoke((MethodInvoker) delegate { answer(f); });
					}
				}
			};
			timer.Start();
			try
			{
				action();
				WaitFor(() => seen.Count == answers.Length && !new List<Form>(Application.OpenForms.Cast()).Exists(f => f.Modal && f.Visible), 120);
			}
			finally
			{
				timer.Stop();
			}
			return seen;
		}

		/// <summary>
		/// An answer that clicks the dialog's button of that caption.
		/// </summary>
		public static Action<Form> Press(string caption)
		{
			return delegate(Form f) { Find<Button>(f, b => b.Text.Replace("&", "") == caption).PerformClick(); };
		}

		/// <summary>
		/// An answer that types text into the dialog's first editable box and then presses the
		/// button.
		/// </summary>
		public static Action<Form> Type(string text, string caption)
		{
			return delegate(Form f)
			{
				Control box = Find<Control>(f, c => (c is TextBox && !((TextBox) c).ReadOnly) || (c is ComboBox && ((ComboBox) c).DropDownStyle == ComboBoxStyle.DropDown));
				box.Text = text;
				Press(caption)(f);
			};
		}

		/// <summary>
		/// Types text into a box of a page as the user does: clicks into it, types and leaves it
		/// for the control next, which validates the box.
		/// </summary>
		public static void Edit(Control box, string text, Control next)
		{
			box.Focus();
			box.Text = text;
			next.Focus();
			Application.DoEvents();
		}

		/// <summary>
		/// Closes the window, saving the project to xml when asked, and reads it back.
		/// </summary>
		public static XmlDocument Save(PopulateMSIForm form, string xml)
		{
			Answer(() => form.Close(), Press("Yes"), Type(xml, "Save"));
			XmlDocument saved = new XmlDocument();
			saved.Load(xml);
			return saved;
		}

		/// <summary>
		/// Types the label into the box that the node's label edit opens and ends the edit as
		/// the Enter key does.
		/// </summary>
		public static void Rename(TreeNode node, string label)
		{
			Find<TextBox>(node.TreeView, box => box.Visible).Text = label;
			node.EndEdit(false);
		}

		public static T Find<T>(Control parent, Func<T, bool> match) where T : Control
		{
			foreach (Control c in parent.Controls)
			{
				if (c is T && match((T) c))
				{
					return (T) c;
				}
				T found = Find(c, match);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		/// <summary>
		/// Keeps the window alive until the condition holds.
		/// </summary>
		public static void WaitFor(Func<bool> condition, int seconds)
		{
			Stopwatch watch = Stopwatch.StartNew();
			while (!condition())
			{
				Assert.True(watch.Elapsed.TotalSeconds < seconds, "timed out");
				Application.DoEvents();
				Thread.Sleep(20);
			}
		}

		/// <summary>
		/// Runs one of msitools' or gcab's programs and returns what it printed.
		/// </summary>
		public static string Run(string program, string arguments)
		{
			ProcessStartInfo info = new ProcessStartInfo(program, arguments);
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			using (Process process = Process.Start(info))
			{
				string output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				Assert.Equal(0, process.ExitCode);
				return output;
			}
		}

		static IEnumerable<Form> Cast(this FormCollection forms)
		{
			foreach (Form f in forms)
			{
				yield return f;
			}
		}
	}
}
