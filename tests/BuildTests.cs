/*
 * Drives the wizard through a whole build and checks the package, the log and the temporary files
 * it leaves behind. It also checks that refusing to overwrite an existing project leaves the
 * output folder as it was, and that Utils.GetFilesInCabinet extracts a cabinet made by gcab. Both
 * build tests start from NewProjectOnOutputPage, so their next Next click is the Build. The gcab,
 * msibuild, msiinfo and sh command lines make the inputs and inspect the outputs, so those
 * programs must be on the path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace PopulateMSI.Tests
{
	public class BuildTests
	{
		/// <summary>
		/// A merge module whose MergeModule.CABinet stream holds one file, moddata.dat.
		/// </summary>
		static string MergeModule()
		{
			string folder = Ui.TempFolder();
			File.WriteAllText(Path.Combine(folder, "moddata.dat"), "module data");
			// The cabinet is made first and then added to mod.msm as the stream
			// MergeModule.CABinet, the stream name that MsmMergeClass.ExtractCAB reads with
			// msiinfo extract.
			Ui.Run("gcab", "-c -n \"" + Path.Combine(folder, "mod.cab") + "\" \"" + Path.Combine(folder, "moddata.dat") + "\"");
			Ui.Run("msibuild", "\"" + Path.Combine(folder, "mod.msm") + "\" -a MergeModule.CABinet \"" + Path.Combine(folder, "mod.cab") + "\"");
			return Path.Combine(folder, "mod.msm");
		}

		static PopulateMSIForm NewProjectOnOutputPage(string app, string output)
		{
			PopulateMSIForm form = Ui.Start();
			Ui.New(form, app);
			// The module's path goes straight into the list items, so the build sees exactly one
			// module, mod.msm.
			form.supportfilepanel.MergeModuleList.Items.Add(MergeModule());
			// Four clicks lead from the directory page through the Header, Support File and
			// Feature pages to the Output File page, whose Next button then builds.
			for (int i = 0; i < 4; i++)
			{
				Ui.Click(form, "NextButton_Click");
			}
			form.outputfilepanel.OutputFilePath.Text = output;
			return form;
		}

		[Fact]
		public void BuildMakesThePackageWithTheProjectAndModuleFilesAndCleansUp()
		{
			string app = Ui.SourceFolder();
			string output = Ui.TempFolder();
			PopulateMSIForm form = NewProjectOnOutputPage(app, output);
			// PopulateMSIGen's StageFiles copies each project file into the temp folder as
			// GUID_name, so the files end in "_read me.txt". Counting them before the build and
			// again afterwards shows the build removed its own copies, whatever earlier runs left
			// there.
			int staged = Directory.GetFiles(Path.GetTempPath(), "*_read me.txt").Length;

			List<string> seen = Ui.Answer(() => Ui.Click(form, "NextButton_Click"), Ui.Press("OK"));

			Assert.Equal(new string[] {"Build completed."}, seen);
			string log = form.logpanel.GetLog();
			// Each step is matched as a substring, so their order is not checked. The last entry
			// has no path because the log's path follows it.
			foreach (string step in new string[] {"Saving install project file", "Generating installer package", "Merging modules into installer package", "Merging mod.msm module into installer package", "Generating CAB file", "Merging CAB file into installer package", "Saved INSTALLER package to " + Path.Combine(output, "app.msi"), "Saved LOG to "})
			{
				Assert.Contains(step, log);
			}
			Assert.Equal(new string[] {"app.log", "app.msi", "app.xml"}, Names(Directory.GetFiles(output)));

			string msi = "\"" + Path.Combine(output, "app.msi") + "\"";
			string properties = Ui.Run("msiinfo", "export " + msi + " Property");
			Assert.Contains("ProductName\tapp", properties);
			Assert.Contains("ProductVersion\t1.0.0", properties);
			// The ProductCode is read from the form after the build, so it must be the same value
			// the package received.
			Assert.Contains("ProductCode\t" + form.businessfacade.header.ProductCode, properties);
			Assert.Contains("mod.msm", Ui.Run("msiinfo", "export " + msi + " MergedModule"));
			// The /CAB run of PopulateMSIGen adds the cabinet under its file name, so the stream
			// is app.cab.
			Assert.Contains("app.cab", Ui.Run("msiinfo", "streams " + msi));

			string cab = Path.Combine(Ui.TempFolder(), "app.cab");
			// msiinfo extract writes the stream to standard output, so sh redirects it into the
			// file.
			Ui.Run("sh", "-c \"msiinfo extract " + msi + " app.cab > '" + cab + "'\"");
			string files = Ui.Run("gcab", "-t \"" + cab + "\"");
			// Project files match with their leading underscore because they were staged as
			// GUID_name. moddata.dat has no prefix, since it comes from the merge module's
			// cabinet.
			foreach (string name in new string[] {"_setup.ini", "_a.dll", "_b.txt", "_read me.txt", "moddata.dat"})
			{
				Assert.Contains(name, files);
			}
			Assert.Equal(staged, Directory.GetFiles(Path.GetTempPath(), "*_read me.txt").Length);
			// The module file extracted into the temp folder must be gone after the build.
			Assert.False(File.Exists(Path.Combine(Path.GetTempPath(), "moddata.dat")));
			Assert.Equal(new string[] {"bin", "docs", "setup.ini"}, Names(Directory.GetFileSystemEntries(app)));
			Ui.Close(form);
		}

		[Fact]
		public void ASecondBuildThatMayNotOverwriteTheProjectWritesNothing()
		{
			string app = Ui.SourceFolder();
			string output = Ui.TempFolder();
			// An app.xml already sits in the output folder, so the build's overwrite question is
			// answered No.
			File.WriteAllText(Path.Combine(output, "app.xml"), "earlier project");
			PopulateMSIForm form = NewProjectOnOutputPage(app, output);

			List<string> seen = Ui.Answer(() => Ui.Click(form, "NextButton_Click"), Ui.Press("No"), Ui.Press("OK"));

			Assert.StartsWith("A project with the same name exists at", seen[0]);
			Assert.Contains("USER ABORTED", form.logpanel.GetLog());
			// Only the earlier project remains: no package or log is written after the refusal.
			Assert.Equal(new string[] {"app.xml"}, Names(Directory.GetFiles(output)));
			Assert.Equal("earlier project", File.ReadAllText(Path.Combine(output, "app.xml")));
			Ui.Close(form);
		}

		[Fact]
		public void GetFilesInCabinetExtractsEveryFile()
		{
			string folder = Ui.TempFolder();
			string target = Ui.TempFolder();
			File.WriteAllText(Path.Combine(folder, "one.txt"), "one");
			File.WriteAllText(Path.Combine(folder, "two.txt"), "two");
			// A two-file cabinet; the test expects both files back, extracted into target.
			Ui.Run("gcab", "-c -n \"" + Path.Combine(folder, "x.cab") + "\" \"" + Path.Combine(folder, "one.txt") + "\" \"" + Path.Combine(folder, "two.txt") + "\"");

			string[] files = Utils.GetFilesInCabinet(Path.Combine(folder, "x.cab"), target);

			Assert.Equal(new string[] {"one.txt", "two.txt"}, Names(files));
			Assert.Equal(target, Path.GetDirectoryName(files[0]));
			Assert.Equal("two", File.ReadAllText(Path.Combine(target, "two.txt")));
		}

		/// <summary>
		/// Ordinal sorting of the bare file names makes the comparisons independent of listing
		/// order and culture. For example, "app.log" sorts before "app.msi".
		/// </summary>
		static string[] Names(string[] paths)
		{
			string[] names = Array.ConvertAll(paths, Path.GetFileName);
			Array.Sort(names, StringComparer.Ordinal);
			return names;
		}
	}
}
