/*
 * Checks how Next and Back move through the wizard's pages, the Header page's defaults and its
 * refusal of an empty name, and appending to the log panel from a pool thread. It also checks the
 * custom dialog tree: loaded from a project file, edited through its subforms and written back on
 * save. Header reads the Header1 label, which every page-flow check uses to tell which page is
 * showing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Xunit;

namespace PopulateMSI.Tests
{
	public class PageTests
	{
		static string Header(PopulateMSIForm form)
		{
			return Ui.Get<Label>(form, "Header1").Text;
		}

		[Fact]
		public void NextPassesTheDialogPagesToTheOutputPageWhichBuildsAndBackLeavesIt()
		{
			string app = Ui.SourceFolder();
			PopulateMSIForm form = Ui.Start();
			Ui.New(form, app);

			List<string> pages = new List<string>();
			// The header is read after each click, so the list records every page reached in
			// order.
			for (int i = 0; i < 4; i++)
			{
				Ui.Click(form, "NextButton_Click");
				pages.Add(Header(form));
			}

			Assert.Equal(new string[] {"Header Page", "Support File Page", "Feature Page", "Output File Page"}, pages);
			Assert.Equal("&Build", form.NextButton.Text);
			// The output folder defaults to the parent of the source folder, and the project,
			// package and log are named after it: app.xml, app.msi and app.log.
			string folder = Path.GetDirectoryName(app);
			Assert.Equal(folder, form.outputfilepanel.GetOutputFilePath());
			Assert.Equal(Path.Combine(folder, "app.xml"), form.outputfilepanel.ProjectFilePath.Text);
			Assert.Equal(Path.Combine(folder, "app.msi"), form.outputfilepanel.GetMsiFilePath());
			Assert.Equal(Path.Combine(folder, "app.log"), form.outputfilepanel.GetLogFilePath());

			// Back from the Output File page returns to the Feature page and turns the Build
			// button back into Next.
			Ui.Click(form, "BackButton_Click");
			Assert.Equal("Feature Page", Header(form));
			Assert.Equal("&Next >", form.NextButton.Text);
			Ui.Close(form);
		}

		[Fact]
		public void TheHeaderPageFillsDefaultsAndRefusesAnEmptyProjectName()
		{
			string app = Ui.SourceFolder();
			PopulateMSIForm form = Ui.Start();
			Ui.New(form, app);
			Ui.Click(form, "NextButton_Click");

			Assert.Equal("app", form.headerpanel.GetProjectName());
			// The code must be an upper-case GUID in braces, and the package code must be a
			// different GUID.
			Assert.Matches("^{[0-9A-F]{8}(-[0-9A-F]{4}){3}-[0-9A-F]{12}}$", form.businessfacade.header.ProductCode);
			Assert.NotEqual(form.businessfacade.header.ProductCode, form.businessfacade.header.PackageCode);

			// With the name emptied, Next must show the panel's own non-empty error text and stay
			// on the Header page.
			form.headerpanel.ProjName.Text = "";
			List<string> seen = Ui.Answer(() => Ui.Click(form, "NextButton_Click"), Ui.Press("OK"));

			Assert.Equal(form.headerpanel.GetErrorText(), seen[0]);
			Assert.NotEqual("", seen[0]);
			Assert.Equal("Header Page", Header(form));
			Ui.Close(form);
		}

		[Fact]
		public void TheLogShowsLinesAppendedFromTheBuildThread()
		{
			PopulateMSIForm form = Ui.Start();
			string log = null;
			// Both Appends run on a pool thread rather than the thread that made the form. log is
			// set last, so once it is non-null both Appends have returned.
			ThreadPool.QueueUserWorkItem(delegate
			{
				form.logpanel.Append("first");
				form.logpanel.Append("second");
				log = form.logpanel.GetLog();
			});

			Ui.WaitFor(() => log != null, 10);
			// Each Append adds its line followed by a newline, in call order.
			Assert.Equal("first" + Environment.NewLine + "second" + Environment.NewLine, log);
			Ui.Close(form);
		}

		[Fact]
		public void OpenFillsTheCustomDialogTreeWhoseEditsAndLabelsAreSaved()
		{
			string app = Ui.SourceFolder();
			string xml = Path.Combine(Ui.TempFolder(), "dialogs.xml");
			// The project holds one sequence entry, LicenseAgreementDlg, and two dialogs: Options,
			// with one ComboBox control holding one list item, and More, which has only a name.
			File.WriteAllText(xml, "<POPULATEMSI><HEADER><NAME>app</NAME></HEADER><INSTALL><DIRECTORY><LOCALPATH>" + Path.GetDirectoryName(app) + "</LOCALPATH><NAME>app</NAME></DIRECTORY></INSTALL>"
				+ "<UI><DIALOGSEQUENCE><NAME>LicenseAgreementDlg</NAME></DIALOGSEQUENCE><DIALOG><NAME>Options</NAME><HEADER>Pick options</HEADER><DESCRIPTION>Choose</DESCRIPTION>"
				+ "<CONTROL><NAME>Control1</NAME><TYPE>ComboBox</TYPE><TEXT>Colour</TEXT><LISTITEM><VALUE>R</VALUE><DISPLAY>Red</DISPLAY></LISTITEM></CONTROL></DIALOG><DIALOG><NAME>More</NAME></DIALOG></UI></POPULATEMSI>");
			PopulateMSIForm form = Ui.Start();
			form.Enabled = true;
			CustomDialogPanel panel = form.customdialogpanel;
			TreeView tree = panel.CustomDialogTree;
			// Add Control and Add Data on an empty tree, with nothing selected, must add no nodes.
			Ui.Click(panel, "AddControl_Click");
			Ui.Click(panel, "AddData_Click");
			Assert.Empty(tree.Nodes);

			Ui.Answer(() => Ui.Click(form.directorypanel, "OpenButton_Click"), Ui.Type(xml, "Open"));
			Assert.True(form.dialogsequencepanel.LicenseAgreementDialog.Checked);
			// With custom dialogs checked, the fourth Next shows the Custom Dialog page, where the
			// page-flow test reached the Output File page.
			form.dialogsequencepanel.CustomDialogs.Checked = true;
			for (int i = 0; i < 4; i++)
			{
				Ui.Click(form, "NextButton_Click");
			}
			Assert.Equal("Custom Dialog Page", Header(form));

			// Dialog nodes show NAME, control nodes show TEXT, and list item nodes show DISPLAY.
			TreeNode dialog = tree.Nodes[0];
			Assert.Equal("Options", dialog.Text);
			Assert.Equal("Colour", dialog.Nodes[0].Text);
			Assert.Equal("Red", dialog.Nodes[0].Nodes[0].Text);
			CustomDialogSubForms.DialogForm dialogform = Ui.Get<CustomDialogSubForms.DialogForm>(panel, "subdialogform");
			Assert.Same(dialogform, Ui.Get<UserControl>(panel, "currentcontrolform"));
			Assert.Equal("Pick options", dialogform.DialogHeader.Text);

			// The header is edited while More is selected, so the edit must land in More's item in
			// Tag. Selecting Options again must still show its own header.
			tree.SelectedNode = tree.Nodes[1];
			Ui.Edit(dialogform.DialogHeader, "More options", tree);
			tree.SelectedNode = dialog;
			Assert.Equal("Pick options", dialogform.DialogHeader.Text);
			Assert.Equal("More options", ((BusinessFacade.CustomDialogItem) tree.Nodes[1].Tag).Header);

			tree.SelectedNode = dialog.Nodes[0];
			CustomDialogSubForms.ControlForm controlform = Ui.Get<CustomDialogSubForms.ControlForm>(panel, "subcontrolform");
			Assert.Same(controlform, Ui.Get<UserControl>(panel, "currentcontrolform"));
			// A ComboBox control can hold list items, which is why Add Data is enabled for it.
			Assert.Equal("ComboBox", controlform.controltype.SelectedItem);
			Assert.True(Ui.Get<Button>(panel, "AddData").Enabled);

			tree.SelectedNode = dialog.Nodes[0].Nodes[0];
			// The data form shows the item's VALUE, R, while its node shows the DISPLAY text, Red.
			Assert.Equal("R", Ui.Get<CustomDialogSubForms.DataForm>(panel, "subdataform").Value.Text);

			tree.SelectedNode = dialog.Nodes[0];
			Ui.Click(panel, "AddData_Click");
			Assert.Equal(2, dialog.Nodes[0].Nodes.Count);
			Ui.Rename(dialog.Nodes[0].Nodes[1], "Green");
			Ui.Click(panel, "AddDialog_Click");
			// With two dialogs already present, the new one is named New Dialog3.
			Assert.Equal("New Dialog3", tree.Nodes[2].Text);
			Ui.Rename(tree.Nodes[2], "Extras");
			tree.SelectedNode = dialog;
			Ui.Click(panel, "AddControl_Click");
			Assert.Equal(2, dialog.Nodes.Count);
			Ui.Rename(dialog.Nodes[1], "Size");
			// Renaming the control's node updates the control form's label, and editing the label
			// renames the node.
			Assert.Equal("Size", controlform.label.Text);
			Ui.Edit(controlform.label, "Width", tree);
			tree.SelectedNode = tree.Nodes[1];
			Assert.Equal("Width", dialog.Nodes[1].Text);
			// With More selected, removing leaves Options and Extras, so Extras becomes the second
			// DIALOG in the saved file.
			Ui.Click(panel, "RemoveItem_Click");
			Assert.Equal(2, tree.Nodes.Count);

			XmlNode UI = Ui.Save(form, Path.Combine(Ui.TempFolder(), "saved.xml")).SelectSingleNode("/POPULATEMSI/UI");
			Assert.Equal("Extras", UI.SelectSingleNode("DIALOG[2]/NAME").InnerText);
			Assert.Equal("Width", UI.SelectSingleNode("DIALOG[1]/CONTROL[2]/TEXT").InnerText);
			XmlNode LISTITEM = UI.SelectSingleNode("DIALOG[1]/CONTROL[1]/LISTITEM[2]");
			// The new list item is saved with the default VALUE "Value" and the DISPLAY text it
			// was renamed to.
			Assert.Equal(new string[] {"Value", "Green"}, new string[] {LISTITEM["VALUE"].InnerText, LISTITEM["DISPLAY"].InnerText});
		}
	}
}
