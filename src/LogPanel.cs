using System;
using System.Windows.Forms;

namespace PopulateMSI
{
	/// <summary>
	/// Wizard page that shows the build log. The build writes to it from a thread-pool thread, so
	/// every call is marshalled to the UI thread.
	/// </summary>
	public class LogPanel : System.Windows.Forms.UserControl, IPanelInterface
	{
		private System.Windows.Forms.TextBox Log;
		private System.ComponentModel.Container components = null;

		private delegate void SetTextDelegate(string text);
		private delegate string GetLogDelegate();

		public LogPanel()
		{
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Log = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// Log
			// 
			this.Log.Dock = System.Windows.Forms.DockStyle.Fill;
			this.Log.Multiline = true;
			this.Log.Name = "Log";
			this.Log.ReadOnly = true;
			this.Log.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.Log.TabIndex = 0;
			this.Log.Text = "";
			this.Log.WordWrap = false;
			// 
			// LogPanel
			// 
			this.Controls.Add(this.Log);
			this.Name = "LogPanel";
			this.Size = new System.Drawing.Size(800, 456);
			this.ResumeLayout(false);

		}
		#endregion

		#region IPanelInterface Implementation
		public void InitPanel()
		{
			SetText("");
		}

		public void NewPanel()
		{
		}

		public void LoadPanel()
		{
		}

		public void ShowPanel()
		{
		}

		public string GetHeaderText()
		{
			return "Log Page";
		}

		public string GetDescriptionText()
		{
			return "The steps of the build";
		}

		public string GetErrorText()
		{
			return "";
		}

		public bool ValidatePanel()
		{
			return true;
		}
		#endregion

		public void SetText(string text)
		{
			if (InvokeRequired)
			{
				Invoke(new SetTextDelegate(SetText), new object[] {text});
			}
			else
			{
				Log.Text = text;
			}
		}

		/// <summary>
		/// Adds one line to the log and scrolls to it.
		/// </summary>
		public void Append(string line)
		{
			if (InvokeRequired)
			{
				Invoke(new SetTextDelegate(Append), new object[] {line});
			}
			else
			{
				Log.AppendText(line + Environment.NewLine);
			}
		}

		public string GetLog()
		{
			if (InvokeRequired)
			{
				return (string) Invoke(new GetLogDelegate(GetLog));
			}
			return Log.Text;
		}
	}
}
