/*
 * Covers a project's round trip through New, Save and Open, per-item edits on the Directory and
 * Feature pages, refusal of a project file without a header, and checking files by wildcard. It
 * also exercises the Utils helpers for short and component names and BusinessFacade's lookups.
 * Node and Checked walk TreeView trees depth first. Several tests save the project, reopen it in a
 * fresh form and compare, so each attribute is checked both in the XML and after loading.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using Xunit;

namespace PopulateMSI.Tests
{
	public class ProjectTests
	{
		/// <summary>
		/// Depth-first preorder search returning the first node whose text matches, or null when
		/// none does. A parent is tested before its children.
		/// </summary>
		static TreeNode Node(TreeNodeCollection nodes, string text)
		{
			foreach (TreeNode node in nodes)
			{
				if (node.Text == text)
				{
					return node;
				}
				TreeNode found = Node(node.Nodes, text);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		/// <summary>
		/// Collects the texts of checked nodes in preorder, parent before children. That order is
		/// why a checked a.dll under bin yields app, bin, a.dll.
		/// </summary>
		static List<string> Checked(TreeNodeCollection nodes, List<string> names)
		{
			foreach (TreeNode node in nodes)
			{
				if (node.Checked)
				{
					names.Add(node.Text);
				}
				Checked(node.Nodes, names);
			}
			return names;
		}

		[Fact]
		public void NewSaveAndOpenKeepTheProject()
		{
			string app = Ui.SourceFolder();
			string icon = Path.Combine(Ui.TempFolder(), "app.ico");
			string license = Path.Combine(Ui.TempFolder(), "license.rtf");
			File.WriteAllText(icon, "ico");
			File.WriteAllText(license, "rtf");
			PopulateMSIForm form = Ui.Start();
			Ui.New(form, app);

			TreeNode root = form.directorypanel.DirectoryTree.Nodes[0];
			Assert.Equal("app", root.Text);
			Assert.Equal(Path.GetDirectoryName(app), Ui.Get<Label>(form.directorypanel, "InstallSourceFolder").Text);
			Assert.IsType<BusinessFacade.DirectoryItem>(root.Nodes[0].Tag);
			Assert.IsType<BusinessFacade.DirectoryItem>(root.Nodes[1].Tag);
			Assert.Equal("setup.ini", root.Nodes[2].Text);
			Assert.Equal(7, Checked(form.directorypanel.DirectoryTree.Nodes, new List<string>()).Count);

			BusinessFacade.FileItem dll = (BusinessFacade.FileItem) Node(root.Nodes, "a.dll").Tag;
			// These attributes are set on the FileItem directly, and b.txt is unchecked, so the
			// save must keep the former and drop b.txt.
			dll.Shortcuts = new string[] {"DesktopFolder", "ProgramMenuFolder"};
			dll.Description = "The library";
			dll.IconFilePath = icon;
			dll.Version = "2.1";
			dll.AddToGacOrRegisterModule = "Yes";
			Node(root.Nodes, "b.txt").Checked = false;
			for (int i = 0; i < 3; i++)
			{
				Ui.Click(form, "NextButton_Click");
			}
			form.supportfilepanel.LicenseFile.Text = license;
			form.supportfilepanel.MergeModuleList.Items.Add(license + ".msm");
			form.headerpanel.ProjName.Text = "Saved";

			// Cancel at the close prompt must keep the form open.
			Ui.Answer(() => form.Close(), Ui.Press("Cancel"));
			Assert.True(form.Visible);
			string earlier = Path.Combine(Ui.TempFolder(), "earlier.xml");
			File.WriteAllText(earlier, "earlier project");
			// The answers are consumed in order: save Yes, the file name, OK, and then No to the
			// overwrite question, which is the fourth message seen. The earlier file must stay
			// untouched and the form open.
			List<string> seen = Ui.Answer(() => form.Close(), Ui.Press("Yes"), Ui.Type(earlier, "Save"), Ui.Press("OK"), Ui.Press("No"));
			Assert.StartsWith("A project with the same name exists at", seen[3]);
			Assert.True(form.Visible);
			Assert.Equal("earlier project", File.ReadAllText(earlier));

			string xml = Path.Combine(Ui.TempFolder(), "saved.xml");
			XmlDocument saved = Ui.Save(form, xml);
			Assert.False(form.Visible);
			XmlNode FILE = saved.SelectSingleNode("//FILE[NAME='a.dll']");
			Assert.Equal("Saved", saved.SelectSingleNode("/POPULATEMSI/HEADER/NAME").InnerText);
			Assert.Equal(2, FILE.SelectNodes("SHORTCUT").Count);
			Assert.Equal("The library", FILE["DESCRIPTION"].InnerText);
			// The icon is saved by file name only, yet the reopened item has the full path again.
			Assert.Equal("app.ico", FILE["ICON"].InnerText);
			Assert.Equal("2.1", FILE["VERSION"].InnerText);
			Assert.Equal("Yes", FILE["REGMODULE"].InnerText);
			Assert.Equal("3", FILE["SIZE"].InnerText);
			Assert.Null(saved.SelectSingleNode("//FILE[NAME='b.txt']"));
			Assert.Null(saved.SelectSingleNode("/POPULATEMSI/UI/DIALOGSEQUENCE[NAME='WelcomeDlg']"));
			// Shortcuts yield exactly one shortcut component and one shortcut feature, and the
			// icon is listed once among the support files.
			Assert.Single(saved.SelectNodes("//COMPONENT[SHORTCUTFEATURE='Yes']"));
			Assert.Single(saved.SelectNodes("//FEATURE[SHORTCUTFEATURE='Yes']"));
			Assert.Single(saved.SelectNodes("/POPULATEMSI/SUPPORTFILES/ICON"));

			PopulateMSIForm opened = Ui.Start();
			opened.Enabled = true;
			Ui.Answer(() => Ui.Click(opened.directorypanel, "OpenButton_Click"), Ui.Type(xml, "Open"));

			root = opened.directorypanel.DirectoryTree.Nodes[0];
			Assert.False(Node(root.Nodes, "b.txt").Checked);
			Assert.True(Node(root.Nodes, "a.dll").Checked);
			dll = (BusinessFacade.FileItem) Node(root.Nodes, "a.dll").Tag;
			Assert.Equal(new string[] {"DesktopFolder", "ProgramMenuFolder"}, dll.Shortcuts);
			Assert.Equal("The library", dll.Description);
			Assert.Equal(icon, dll.IconFilePath);
			Assert.Equal("2.1", dll.Version);
			Assert.Equal("Yes", dll.AddToGacOrRegisterModule);
			Assert.Equal("Saved", opened.headerpanel.GetProjectName());
			Assert.Equal(license, opened.supportfilepanel.LicenseFile.Text);
			Assert.Equal(license + ".msm", opened.supportfilepanel.MergeModuleList.Items[0]);
			Assert.Equal("app", opened.featurepanel.FeatureTree.Nodes[0].Text);
			Assert.NotEmpty(((BusinessFacade.FeatureItem) opened.featurepanel.FeatureTree.Nodes[0].Tag).Components);
			// Opening a project records its path as the user setting ProjectPath.
			Assert.Equal(xml, new BusinessFacade().GetUserConfigItem("ProjectPath"));
			Ui.Close(opened);
		}

		/// <summary>
		/// Selects the file's node and edits its Description, Version, icon and register choice
		/// through the Directory page's controls.
		/// </summary>
		static void EditFile(DirectoryPanel panel, TreeNode node, string[] values)
		{
			// The node is selected first so that the edits go to this file's item. The icon is
			// chosen through the open-file dialog rather than typed.
			panel.DirectoryTree.SelectedNode = node;
			Ui.Edit(Ui.Get<TextBox>(panel, "Description"), values[0], panel.DirectoryTree);
			Ui.Edit(Ui.Get<TextBox>(panel, "Version"), values[1], panel.DirectoryTree);
			Ui.Answer(() => Ui.Click(panel, "BrowseForIconFile_Click"), Ui.Type(values[2], "Open"));
			Ui.Edit(Ui.Get<ComboBox>(panel, "AddToGacOrRegisterModule"), values[3], panel.DirectoryTree);
		}

		[Fact]
		public void EachFileKeepsTheAttributesEditedWhileItWasSelected()
		{
			// Values are in the order Description, Version, icon path, register choice, matching
			// EditFile's indexes.
			string[] dll = {"The library", "2.1", Path.Combine(Ui.TempFolder(), "dll.ico"), "Yes"};
			string[] ini = {"Settings", "1.0", Path.Combine(Ui.TempFolder(), "ini.ico"), "No"};
			File.WriteAllText(dll[2], "ico");
			File.WriteAllText(ini[2], "ico");
			PopulateMSIForm form = Ui.Start();
			Ui.New(form, Ui.SourceFolder());
			TreeNodeCollection nodes = form.directorypanel.DirectoryTree.Nodes;

			EditFile(form.directorypanel, Node(nodes, "a.dll"), dll);
			// Editing setup.ini after a.dll must leave a.dll's values in place, which the loop
			// below checks for each file.
			EditFile(form.directorypanel, Node(nodes, "setup.ini"), ini);

			foreach (string[] file in new string[][] {dll, ini})
			{
				BusinessFacade.FileItem item = (BusinessFacade.FileItem) Node(nodes, file == dll ? "a.dll" : "setup.ini").Tag;
				Assert.Equal(file, new string[] {item.Description, item.Version, item.IconFilePath, item.AddToGacOrRegisterModule});
			}
			XmlDocument saved = Ui.Save(form, Path.Combine(Ui.TempFolder(), "saved.xml"));
			XmlNode FILE = saved.SelectSingleNode("//FILE[NAME='a.dll']");
			Assert.Equal(new string[] {"The library", "2.1", "dll.ico", "Yes"}, new string[] {FILE["DESCRIPTION"].InnerText, FILE["VERSION"].InnerText, FILE["ICON"].InnerText, FILE["REGMODULE"].InnerText});
			FILE = saved.SelectSingleNode("//FILE[NAME='setup.ini']");
			Assert.Equal(new string[] {"Settings", "1.0", "ini.ico"}, new string[] {FILE["DESCRIPTION"].InnerText, FILE["VERSION"].InnerText, FILE["ICON"].InnerText});
			// The register choice "No" writes no REGMODULE element, while "Yes" writes one.
			Assert.Null(FILE["REGMODULE"]);
		}

		static PopulateMSIForm NewProjectOnFeaturePage()
		{
			PopulateMSIForm form = Ui.Start();
			Ui.New(form, Ui.SourceFolder());
			// Three clicks lead from the directory page to the Feature page.
			for (int i = 0; i < 3; i++)
			{
				Ui.Click(form, "NextButton_Click");
			}
			return form;
		}

		[Fact]
		public void EachFeatureKeepsTheAttributesEditedWhileItWasSelected()
		{
			PopulateMSIForm form = NewProjectOnFeaturePage();
			FeaturePanel panel = form.featurepanel;
			TreeView tree = panel.FeatureTree;
			TextBox title = Ui.Get<TextBox>(panel, "FeatureTitle");

			Ui.Click(panel, "AddSubFeature_Click");
			// Adding a sub-feature opens its label for editing. EndEdit(true) cancels that edit,
			// so the default name stays.
			tree.SelectedNode.EndEdit(true);
			Ui.Edit(title, "Documents", tree);
			Ui.Edit(Ui.Get<TextBox>(panel, "FeatureDescription"), "The manuals", tree);
			ComboBox required = Ui.Get<ComboBox>(panel, "FeatureRequired");
			Ui.Edit(required, "Yes", tree);
			// Edits made after selecting the root must go to the root and leave the sub-feature's
			// values alone.
			tree.SelectedNode = tree.Nodes[0];
			Ui.Edit(title, "Everything", tree);
			Ui.Edit(required, "No", tree);

			XmlNode FEATURE = Ui.Save(form, Path.Combine(Ui.TempFolder(), "saved.xml")).SelectSingleNode("/POPULATEMSI/INSTALL/FEATURE");
			// The root's description was never edited, so it keeps its default, "app Description".
			Assert.Equal(new string[] {"Everything", "app Description", "No"}, new string[] {FEATURE["TITLE"].InnerText, FEATURE["DESCRIPTION"].InnerText, FEATURE["MINIMUMINSTALL"].InnerText});
			FEATURE = FEATURE["FEATURE"];
			Assert.Equal(new string[] {"Documents", "The manuals", "Yes"}, new string[] {FEATURE["TITLE"].InnerText, FEATURE["DESCRIPTION"].InnerText, FEATURE["MINIMUMINSTALL"].InnerText});
		}

		static void SelectComponent(ListBox components, string name)
		{
			// Clearing first leaves exactly one selected item: the first whose text starts with
			// name. For example, "docs." matches the docs folder's component, named "docs."
			// followed by a hash.
			components.ClearSelected();
			components.SetSelected(components.FindString(name), true);
		}

		[Fact]
		public void AFeatureIsSavedAndOpenedUnderTheNameItsLabelShows()
		{
			PopulateMSIForm form = NewProjectOnFeaturePage();
			TreeView tree = form.featurepanel.FeatureTree;
			TreeNode root = tree.Nodes[0];

			Ui.Click(form.featurepanel, "AddSubFeature_Click");
			Ui.Rename(root.Nodes[0], "Docs");
			SelectComponent(form.featurepanel.FeatureComponents, "docs.");
			Ui.Click(form.featurepanel, "AddFeature_Click");
			tree.SelectedNode.EndEdit(true);
			SelectComponent(form.featurepanel.FeatureComponents, "bin.");
			tree.SelectedNode = root;
			// The rename starts from an open label edit on the root.
			root.BeginEdit();
			Ui.Rename(root, "Everything");

			string xml = Path.Combine(Ui.TempFolder(), "saved.xml");
			XmlDocument saved = Ui.Save(form, xml);
			// Features are saved under the text their labels show, including renamed and default
			// names.
			Assert.Equal("Everything", saved.SelectSingleNode("/POPULATEMSI/INSTALL/FEATURE[1]/NAME").InnerText);
			Assert.Equal("Docs", saved.SelectSingleNode("/POPULATEMSI/INSTALL/FEATURE[1]/FEATURE/NAME").InnerText);
			Assert.Equal("New Feature", saved.SelectSingleNode("/POPULATEMSI/INSTALL/FEATURE[2]/NAME").InnerText);
			Assert.StartsWith("docs.", saved.SelectSingleNode("//FEATURECOMPONENT[FEATURE='Docs']/COMPONENT").InnerText);
			Assert.StartsWith("bin.", saved.SelectSingleNode("//FEATURECOMPONENT[FEATURE='New Feature']/COMPONENT").InnerText);

			PopulateMSIForm opened = Ui.Start();
			opened.Enabled = true;
			Ui.Answer(() => Ui.Click(opened.directorypanel, "OpenButton_Click"), Ui.Type(xml, "Open"));
			tree = opened.featurepanel.FeatureTree;
			Assert.Equal(new string[] {"Everything", "Docs", "New Feature"}, new string[] {tree.Nodes[0].Text, tree.Nodes[0].Nodes[0].Text, tree.Nodes[1].Text});
			tree.SelectedNode = tree.Nodes[0].Nodes[0];
			// Reopening must restore each feature's own selected component.
			Assert.StartsWith("docs.", opened.featurepanel.FeatureComponents.SelectedItems.Cast<object>().Single().ToString());
			tree.SelectedNode = tree.Nodes[1];
			Assert.StartsWith("bin.", opened.featurepanel.FeatureComponents.SelectedItems.Cast<object>().Single().ToString());
			Ui.Close(opened);
		}

		[Fact]
		public void ComponentsOfASecondFeatureCountOnceTheListIsLeft()
		{
			PopulateMSIForm form = NewProjectOnFeaturePage();
			FeaturePanel panel = form.featurepanel;
			ListBox components = panel.FeatureComponents;
			components.Focus();
			// bin is taken from the root feature first, so the second feature is its only owner.
			components.SetSelected(components.FindString("bin."), false);

			Ui.Click(panel, "AddFeature_Click");
			panel.FeatureTree.SelectedNode.EndEdit(true);
			components.Focus();
			SelectComponent(components, "bin.");
			// Moving focus to Next and pumping events lets the list handle leaving it before
			// ValidatePanel runs.
			form.NextButton.Focus();
			Application.DoEvents();

			Assert.True(panel.ValidatePanel(), panel.GetErrorText());
			Ui.Close(form);
		}

		[Fact]
		public void OpenRefusesAProjectWithoutHeader()
		{
			string xml = Path.Combine(Ui.TempFolder(), "bad.xml");
			File.WriteAllText(xml, "<POPULATEMSI><INSTALL/><UI/></POPULATEMSI>");
			PopulateMSIForm form = Ui.Start();
			form.Enabled = true;

			List<string> seen = Ui.Answer(() => Ui.Click(form.directorypanel, "OpenButton_Click"), Ui.Type(xml, "Open"), Ui.Press("OK"));

			// The error is the second message seen, after the open dialog.
			Assert.StartsWith("An error has occurred loading project file", seen[1]);
			Ui.Close(form);
		}

		[Fact]
		public void WildcardsCheckAndUncheckTheMatchingFilesAndACheckedFileChecksItsFolders()
		{
			PopulateMSIForm form = Ui.Start();
			Ui.New(form, Ui.SourceFolder());
			Ui.Get<TextBox>(form.directorypanel, "Wildcards").Text = "*.TXT";

			// Enter applies the wildcard, which matches regardless of case here. Only the .txt
			// files and the folders holding them are left checked.
			Ui.Call(form.directorypanel, "Wildcards_KeyDown", null, new KeyEventArgs(Keys.Enter));
			List<string> names = Checked(form.directorypanel.DirectoryTree.Nodes[0].Nodes, new List<string>());
			names.Sort();
			Assert.Equal(new string[] {"b.txt", "bin", "docs", "read me.txt"}, names);

			Ui.Get<TextBox>(form.directorypanel, "Wildcards").Text = "b.*";
			// Unchecking b.* removes b.txt, and bin is unchecked with it.
			Ui.Click(form.directorypanel, "UncheckNodes_Click");
			Assert.Equal(new string[] {"docs", "read me.txt"}, Checked(form.directorypanel.DirectoryTree.Nodes[0].Nodes, new List<string>()));

			TreeNode root = form.directorypanel.DirectoryTree.Nodes[0];
			// Unchecking the root clears the whole tree; checking a.dll then checks bin and app
			// above it.
			root.Checked = false;
			Node(root.Nodes, "a.dll").Checked = true;
			Assert.Equal(new string[] {"app", "bin", "a.dll"}, Checked(form.directorypanel.DirectoryTree.Nodes, new List<string>()));
			Ui.Close(form);
		}

		[Fact]
		public void ShortNamesFollowTheEightDotThreeRules()
		{
			string sep = Path.DirectorySeparatorChar.ToString();
			// readme.txt fits 8.3 and is only upper-cased, giving README.TXT.
			Assert.Equal("README.TXT", Utils.GenerateShortName(sep + "app" + sep + "readme.txt"));
			Assert.Equal("BIN", Utils.GenerateShortName(sep + "app" + sep + "bin"));
			// Name LONG FILE NAME loses its spaces to LONGFILENAME, which differs, so it becomes
			// LONGFI~1, and extension TEXT is cut to TEX.
			Assert.Equal("LONGFI~1.TEX", Utils.GenerateShortName("long file name.text"));
			// The split is at the last period, so the name is ARCHIVE.TAR. Its period is dropped,
			// giving ARCHIV~1 with extension GZ.
			Assert.Equal("ARCHIV~1.GZ", Utils.GenerateShortName("archive.tar.gz"));
			Assert.Equal("", Utils.GenerateShortName(""));
		}

		[Fact]
		public void ComponentNamesAreValidAndOnePerFolder()
		{
			string sep = Path.DirectorySeparatorChar.ToString();
			// "1 bin" becomes "1_bin", and a leading digit earns a "_" prefix, giving "_1_bin".
			// Then a period and the 32 hex digits of the path's MD5 follow.
			string name = Utils.BuildComponentNameFromPath(sep + "a" + sep + "1 bin");

			Assert.Matches("^[A-Za-z_][A-Za-z0-9_.]{0,71}$", name);
			Assert.Equal(name, Utils.BuildComponentNameFromPath(sep + "a" + sep + "1 bin"));
			// Same folder name under another parent gives another hash, so the names differ.
			Assert.NotEqual(name, Utils.BuildComponentNameFromPath(sep + "b" + sep + "1 bin"));
			// A 100-character name is cut to 39, so 39 + 1 + 32 = 72 characters, the most the
			// pattern allows.
			Assert.Matches("^[A-Za-z_][A-Za-z0-9_.]{0,71}$", Utils.BuildComponentNameFromPath(sep + new string('x', 100)));
		}

		[Fact]
		public void FindReportsWhatTheProjectDoesNotHold()
		{
			string sep = Path.DirectorySeparatorChar.ToString();
			string xml = Path.Combine(Ui.TempFolder(), "project.xml");
			File.WriteAllText(xml, "<POPULATEMSI><INSTALL><DIRECTORY><NAME>app</NAME><SHORTNAME>APP</SHORTNAME><FILE><NAME>a.txt</NAME></FILE><DIRECTORY><NAME>bin</NAME></DIRECTORY></DIRECTORY></INSTALL></POPULATEMSI>");
			BusinessFacade businessfacade = new BusinessFacade();
			Assert.True(businessfacade.LoadInstall(xml));
			BusinessFacade.DirectoryItem diritem = new BusinessFacade.DirectoryItem();
			BusinessFacade.FileItem fileitem = new BusinessFacade.FileItem();

			Assert.True(businessfacade.FindDirectory(sep + "app", diritem));
			Assert.Equal("APP", diritem.ShortName);
			// Paths start with the separator and the top directory's NAME; lib is not in the
			// project.
			Assert.False(businessfacade.FindDirectory(sep + "app" + sep + "lib", new BusinessFacade.DirectoryItem()));
			Assert.True(businessfacade.FindFile("", sep + "app" + sep + "a.txt", fileitem));
			// bin exists but holds no a.txt, and b.txt is in no directory.
			Assert.False(businessfacade.FindFile("", sep + "app" + sep + "bin" + sep + "a.txt", new BusinessFacade.FileItem()));
			Assert.False(businessfacade.FindFile("", sep + "app" + sep + "b.txt", new BusinessFacade.FileItem()));
		}
	}
}
