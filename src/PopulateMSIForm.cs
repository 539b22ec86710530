/*
 * Runs a step-by-step wizard that collects an installer project across eight panels and then
 * builds a Windows Installer package. Panels are created on load, kept in an ordered list and
 * driven through IPanelInterface; the Back and Next handlers move an index through that list and
 * start the build from the output file step. The build runs on a thread-pool thread. It writes the
 * project as an XML document through BusinessFacade, logging each element at a tab depth kept in
 * ElementLevel. It then runs PopulateMSIGen.exe, merges any merge modules, runs MakeCab.exe over
 * the .ddf file and runs the generator again to add the cab. Each stage polls an event that
 * closing the form sets. The About window disables the form while it is open, and closing it
 * without a valid key closes the form.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.Threading;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.IO;

namespace PopulateMSI
{
	/// <summary>
	/// PopulateMSIForm : Form
	/// </summary>
	public partial class PopulateMSIForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.PictureBox pictureBox2;
		public System.Windows.Forms.Button BackButton;
		public System.Windows.Forms.Button NextButton;
		private System.Windows.Forms.Button CloseButton;

		private System.Windows.Forms.Label Header1;
		private System.Windows.Forms.Label Header2;

		/// <summary>
		/// Wizard steps, each a UserControl that also implements IPanelInterface; every member is
		/// cast to that interface, so a control lacking it would fail the cast. The list order,
		/// fixed in PopulateMSIForm_Load, is the step order.
		/// </summary>
		private System.Collections.ArrayList Panels;
		/// <summary>
		/// Step count, set once in PopulateMSIForm_Load after all panels are added; used for the
		/// "Step n of N" status text.
		/// </summary>
		private int NumPanels;
		/// <summary>
		/// Index of the visible panel in Panels; -1 until the first ShowPanel call moves it to 0.
		/// </summary>
		private int currentpanelpos;

		/// <summary>
		/// Holds the project's XML document, header values and user configuration items; the save,
		/// load and merge-module code all read and write through it.
		/// </summary>
		public BusinessFacade businessfacade;

		public DirectoryPanel directorypanel;
		public HeaderPanel headerpanel;
		public SupportFilePanel supportfilepanel;
		public FeaturePanel featurepanel;
		public DialogSequencePanel dialogsequencepanel;
		public CustomDialogPanel customdialogpanel;
		public OutputFilePanel outputfilepanel;
		public LogPanel logpanel;

		/// <summary>
		/// Tab depth for the build log lines written by AddXMLNode. Every Create method raises it
		/// after adding its own element and lowers it again before appending, so a child's log line
		/// sits one tab deeper than its parent's.
		/// </summary>
		private int ElementLevel;
		/// <summary>
		/// Together with projectCompleted, decides whether CheckForUnsavedProject prompts; it is
		/// public, and this class only initialises it.
		/// </summary>
		public bool projectStarted;
		private bool projectCompleted;
		/// <summary>
		/// Set to true when a save is made from the unsaved-project prompt; while true,
		/// CreateDialogSequenceNode leaves WelcomeDlg out. Nothing in this class sets it back to
		/// false.
		/// </summary>
		private bool PartialSave;

		private About about;
		/// <summary>
		/// Result of the last license key check; its Valid flag decides whether the main window is
		/// re-enabled or closed when the About window goes away.
		/// </summary>
		private LicenseKey.LicenseKeyStruct licKeyInfo;

		/// <summary>
		/// Signalled when the form is allowed to close. Build steps poll it with WaitOne(0, false),
		/// which never blocks; because it is an AutoResetEvent, a poll that sees the signal also
		/// clears it, so only the first check after Set reports the abort.
		/// </summary>
		private System.Threading.AutoResetEvent AbortEvent;

		/// <summary>
		/// Lets AddFeatureNode pass itself to Control.Invoke when called from the build thread.
		/// </summary>
		private delegate void AddNodeDelegate(TreeNode node);

		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.Panel HeaderPanel;
		private System.Windows.Forms.Panel FooterPanel;
		private System.Windows.Forms.Panel DisplayArea;
		private System.Windows.Forms.Label StepStatus;
		private System.Windows.Forms.PictureBox IconAbout;
		private System.Windows.Forms.PictureBox IconHelp;

		private System.Windows.Forms.ToolTip toolTip1;

		[DllImport("user32.dll")]
		private static extern int GetSystemMenu(int HWND);
		[DllImport("user32.dll")]
		private static extern int AppendMenu(int MenuHandle, int Props, int FlagsW, string text);


		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main()
		{
			// Runs the message loop until this form closes; STAThread on Main gives the UI thread
			// the single-threaded apartment that Windows Forms dialogs require.
			Application.Run(new PopulateMSIForm());
		}

		/// <summary>
		/// Constructor for PopulateMSIForm
		/// </summary>
		public PopulateMSIForm()
		{
			//
			// This call is needed for the Windows Form Designer.

			Panels = new System.Collections.ArrayList();
			currentpanelpos = -1;

			businessfacade = new BusinessFacade();

			projectStarted = false;
			projectCompleted = false;
			PartialSave = false;

			this.licKeyInfo = new LicenseKey.LicenseKeyStruct();

			// Starts unsignalled; only PopulateMSIForm_Closing sets it.
			AbortEvent = new System.Threading.AutoResetEvent(false);

			ShortcutPaths = new System.Collections.ArrayList();

			InitializeComponent();

		}

		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(PopulateMSIForm));
			this.Header1 = new System.Windows.Forms.Label();
			this.Header2 = new System.Windows.Forms.Label();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.HeaderPanel = new System.Windows.Forms.Panel();
			this.BackButton = new System.Windows.Forms.Button();
			this.NextButton = new System.Windows.Forms.Button();
			this.CloseButton = new System.Windows.Forms.Button();
			this.FooterPanel = new System.Windows.Forms.Panel();
			this.IconHelp = new System.Windows.Forms.PictureBox();
			this.IconAbout = new System.Windows.Forms.PictureBox();
			this.StepStatus = new System.Windows.Forms.Label();
			this.DisplayArea = new System.Windows.Forms.Panel();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.FooterPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// Header1
			// 
			this.Header1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.Header1.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.Header1.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.Header1.Location = new System.Drawing.Point(8, 16);
			this.Header1.Name = "Header1";
			this.Header1.Size = new System.Drawing.Size(744, 16);
			this.Header1.TabIndex = 2;
			this.Header1.Text = "Header1";
			// 
			// Header2
			// 
			this.Header2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.Header2.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.Header2.Location = new System.Drawing.Point(32, 48);
			this.Header2.Name = "Header2";
			this.Header2.Size = new System.Drawing.Size(720, 16);
			this.Header2.TabIndex = 1;
			this.Header2.Text = "Header2";
			// 
			// pictureBox2
			// 
			this.pictureBox2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
			this.pictureBox2.Location = new System.Drawing.Point(760, 8);
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.Size = new System.Drawing.Size(64, 64);
			this.pictureBox2.TabIndex = 3;
			this.pictureBox2.TabStop = false;
			// 
			// HeaderPanel
			// 
			this.HeaderPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.HeaderPanel.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.HeaderPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.HeaderPanel.Location = new System.Drawing.Point(-32, 0);
			this.HeaderPanel.Name = "HeaderPanel";
			this.HeaderPanel.Size = new System.Drawing.Size(880, 80);
			this.HeaderPanel.TabIndex = 0;
			// 
			// BackButton
			// 
			this.BackButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.BackButton.Enabled = false;
			this.BackButton.Location = new System.Drawing.Point(456, 568);
			this.BackButton.Name = "BackButton";
			this.BackButton.Size = new System.Drawing.Size(104, 32);
			this.BackButton.TabIndex = 4;
			this.BackButton.Text = "< &Back";
			this.BackButton.Click += new System.EventHandler(this.BackButton_Click);
			// 
			// NextButton
			// 
			this.NextButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.NextButton.Location = new System.Drawing.Point(560, 568);
			this.NextButton.Name = "NextButton";
			this.NextButton.Size = new System.Drawing.Size(104, 32);
			this.NextButton.TabIndex = 5;
			this.NextButton.Text = "&Next >";
			this.NextButton.Click += new System.EventHandler(this.NextButton_Click);
			// 
			// CloseButton
			// 
			this.CloseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.CloseButton.Location = new System.Drawing.Point(712, 568);
			this.CloseButton.Name = "CloseButton";
			this.CloseButton.Size = new System.Drawing.Size(104, 32);
			this.CloseButton.TabIndex = 6;
			this.CloseButton.Text = "&Close";
			this.CloseButton.Click += new System.EventHandler(this.CloseButton_Click);
			// 
			// FooterPanel
			// 
			this.FooterPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.FooterPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.FooterPanel.Controls.Add(this.IconHelp);
			this.FooterPanel.Controls.Add(this.IconAbout);
			this.FooterPanel.Controls.Add(this.StepStatus);
			this.FooterPanel.Location = new System.Drawing.Point(-32, 552);
			this.FooterPanel.Name = "FooterPanel";
			this.FooterPanel.Size = new System.Drawing.Size(880, 112);
			this.FooterPanel.TabIndex = 7;
			// 
			// IconHelp
			// 
			this.IconHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.IconHelp.Cursor = System.Windows.Forms.Cursors.Hand;
			this.IconHelp.Image = ((System.Drawing.Image)(resources.GetObject("IconHelp.Image")));
			this.IconHelp.Location = new System.Drawing.Point(426, 20);
			this.IconHelp.Name = "IconHelp";
			this.IconHelp.Size = new System.Drawing.Size(20, 20);
			this.IconHelp.TabIndex = 17;
			this.IconHelp.TabStop = false;
			this.toolTip1.SetToolTip(this.IconHelp, "Help");
			this.IconHelp.Click += new System.EventHandler(this.IconHelp_Click);
			// 
			// IconAbout
			// 
			this.IconAbout.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.IconAbout.Cursor = System.Windows.Forms.Cursors.Hand;
			this.IconAbout.Image = ((System.Drawing.Image)(resources.GetObject("IconAbout.Image")));
			this.IconAbout.Location = new System.Drawing.Point(404, 20);
			this.IconAbout.Name = "IconAbout";
			this.IconAbout.Size = new System.Drawing.Size(20, 20);
			this.IconAbout.TabIndex = 15;
			this.IconAbout.TabStop = false;
			this.toolTip1.SetToolTip(this.IconAbout, "About PopulateMSI...");
			this.IconAbout.Click += new System.EventHandler(this.IconAbout_Click);
			// 
			// StepStatus
			// 
			this.StepStatus.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.StepStatus.BackColor = System.Drawing.Color.Transparent;
			this.StepStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.StepStatus.Location = new System.Drawing.Point(40, 22);
			this.StepStatus.Name = "StepStatus";
			this.StepStatus.Size = new System.Drawing.Size(344, 16);
			this.StepStatus.TabIndex = 14;
			// 
			// DisplayArea
			// 
			this.DisplayArea.Location = new System.Drawing.Point(8, 88);
			this.DisplayArea.Name = "DisplayArea";
			this.DisplayArea.Size = new System.Drawing.Size(824, 456);
			this.DisplayArea.TabIndex = 13;
			this.DisplayArea.Visible = false;
			// 
			// PopulateMSIForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.ClientSize = new System.Drawing.Size(840, 608);
			this.Controls.Add(this.DisplayArea);
			this.Controls.Add(this.CloseButton);
			this.Controls.Add(this.NextButton);
			this.Controls.Add(this.BackButton);
			this.Controls.Add(this.FooterPanel);
			this.Controls.Add(this.Header1);
			this.Controls.Add(this.Header2);
			this.Controls.Add(this.pictureBox2);
			this.Controls.Add(this.HeaderPanel);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "PopulateMSIForm";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Closing += new System.ComponentModel.CancelEventHandler(this.PopulateMSIForm_Closing);
			this.Load += new System.EventHandler(this.PopulateMSIForm_Load);
			this.Activated += new System.EventHandler(this.PopulateMSIForm_Activated);
			this.FooterPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion


		/// <summary>
		/// Resets the facade first and then calls InitPanel on every panel in step order; Panels is
		/// empty before PopulateMSIForm_Load runs, so an earlier call reaches only the facade.
		/// </summary>
		public void Init()
		{
			businessfacade.Init();

			foreach (UserControl userControl in Panels)
			{
				((IPanelInterface) userControl).InitPanel();
			} 
		}

		/// <summary>
		/// Adds a node under the first root of the feature tree. It is reached from CreateFileNode
		/// on the thread-pool build thread, so it re-enters itself through Invoke, which runs it on
		/// the UI thread and blocks until the node is added.
		/// </summary>
		public void AddFeatureNode(TreeNode node)
		{
			if (this.InvokeRequired)
			{
				AddNodeDelegate del = new AddNodeDelegate(AddFeatureNode);

				object[] args = new object[1];
				args[0] = node;

				this.Invoke(del, args);
			}
			else
			{
				// Nodes[0] must exist; with an empty feature tree this throws, and during a save
				// the exception ends it in CreateAndSaveXmlFile's catch.
				featurepanel.FeatureTree.Nodes[0].Nodes.Add(node);
			}
			
		}

		private void PopulateMSIForm_Load(object sender, System.EventArgs e)
		{
			Text = Application.ProductName;

			// Panels are built here rather than in the constructor, and their order sets the step
			// numbers: with these eight, the directory panel is "Step 1 of 8" and the log panel
			// "Step 8 of 8".
			Panels.Add(directorypanel = (DirectoryPanel) SetupPanel(new DirectoryPanel()));
			Panels.Add(headerpanel = (HeaderPanel) SetupPanel(new HeaderPanel()));
			Panels.Add(supportfilepanel = (SupportFilePanel) SetupPanel(new SupportFilePanel()));
			Panels.Add(featurepanel = (FeaturePanel) SetupPanel(new FeaturePanel()));
			Panels.Add(dialogsequencepanel = (DialogSequencePanel) SetupPanel(new DialogSequencePanel()));
			Panels.Add(customdialogpanel = (CustomDialogPanel) SetupPanel(new CustomDialogPanel()));
			Panels.Add(outputfilepanel = (OutputFilePanel) SetupPanel(new OutputFilePanel()));
			Panels.Add(logpanel = (LogPanel) SetupPanel(new LogPanel()));

			NumPanels = Panels.Count;

			// The first panel is shown before the license check, so it is already visible when the
			// About window disables the form.
			ShowPanel(true);
			DoCheckLicenseKey();
		}

		/// <summary>
		/// Each panel is parented to the form and given DisplayArea's bounds; DisplayArea itself
		/// stays hidden and only marks where panels go. The four-way anchor makes panels resize
		/// with the window.
		/// </summary>
		private UserControl SetupPanel(UserControl control)
		{
			control.Parent = this;
			control.Location = DisplayArea.Location;
			control.Size = DisplayArea.Size;
			control.Anchor = (AnchorStyles.Top |  AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			return control;
		}

		private void ShowPanel(bool ShowNext)
		{
			// Hides the outgoing panel; skipped on the very first call, when the index is still
			// -1.
			if (currentpanelpos != -1)
			{
				((UserControl) Panels[currentpanelpos]).Visible = false;
			}

			if (ShowNext)
			{
				if (currentpanelpos == NumPanels)
				{
					return;
				}
				currentpanelpos++;
			}
			else
			{
				if (currentpanelpos == 0)
				{
					return;
				}
				currentpanelpos--;
			}

			// Header texts and the step label come from the newly current panel; the label is
			// 1-based, so index 2 reads "Step 3 of 8". The panel's own ShowPanel runs before the
			// control is made visible.
			Header1.Text = ((IPanelInterface) Panels[currentpanelpos]).GetHeaderText();
			Header2.Text = ((IPanelInterface) Panels[currentpanelpos]).GetDescriptionText();
			StepStatus.Text = "Step " + (currentpanelpos + 1) + " of " + NumPanels;
			((IPanelInterface) Panels[currentpanelpos]).ShowPanel();
			((UserControl) Panels[currentpanelpos]).Show();
		}

		/// <summary>
		/// Calls NewPanel on every panel in step order.
		/// </summary>
		public void InitNewPanels()
		{
			foreach (UserControl userControl in Panels)
			{
				((IPanelInterface) userControl).NewPanel();
			}
		}

		/// <summary>
		/// Loads a project file through the facade and fills the panels from it. Returns false if
		/// the load fails or the document lacks any of the HEADER, INSTALL or UI sections under
		/// POPULATEMSI; in that case the title, ProjectPath and panels are left as they were.
		/// </summary>
		public bool LoadPanels(string FilePath)
		{
			if (businessfacade.LoadInstall(FilePath))
			{
				if ((businessfacade.QueryXMLNodeCount("/POPULATEMSI/HEADER") == 0) ||
					(businessfacade.QueryXMLNodeCount("/POPULATEMSI/INSTALL") == 0) ||
					(businessfacade.QueryXMLNodeCount("/POPULATEMSI/UI") == 0))
				{
					return false;
				}

				Text = FilePath + " - " + Application.ProductName;

				// FilePath needs a path separator: "C:\proj\app.xml" stores "C:\proj" as ProjectPath.
				int LastSlash = FilePath.LastIndexOf(Path.DirectorySeparatorChar);
				businessfacade.SetUserConfigItem("ProjectPath", FilePath.Substring(0, LastSlash));

				// Each panel loads its own part of the document; this runs only after the section
				// check, so all three sections are present when panels read them.
				foreach (IPanelInterface panel in Panels)
				{
					panel.LoadPanel();
				}

				// Done after the panels have loaded, so the version just read becomes
				// PREVIOUSVERSION on the next save: a file loaded with VERSION 1.0 and saved as
				// 1.1 records PREVIOUSVERSION 1.0.
				businessfacade.header.PreviousVersion = businessfacade.header.Version;

				return true;
			}

			return false;

		}

		/// <summary>
		/// Shows an open dialog filtered to one extension and returns the chosen path, or an empty
		/// string on cancel. A leading dot is dropped, so "XML files" with ".xml" gives the filter
		/// "XML files (*.xml)|*.xml|All files (*.*)|*.*". An empty TypeExt throws at the
		/// first-character test.
		/// </summary>
		public string ShowOpenFileDialog(string TypeDesc, string TypeExt, string InitialDirectory, string InitialFile)
		{
			OpenFileDialog openFileDialog = new OpenFileDialog();

			if (TypeExt[0] == '.')
			{
				TypeExt = TypeExt.Substring(1);
			}

			openFileDialog.InitialDirectory = InitialDirectory;
			openFileDialog.FileName = InitialFile;
			openFileDialog.Filter = TypeDesc + " (*." + TypeExt + ")|*." + TypeExt + "|All files (*.*)|*.*" ;
			openFileDialog.FilterIndex = 0 ;
			openFileDialog.RestoreDirectory = true ;
			if (openFileDialog.ShowDialog () == DialogResult.OK) 
			{ 
				return openFileDialog.FileName;
			}

			return "";
		}
		
		/// <summary>
		/// Builds the whole project document in the facade and writes it to the path in the output
		/// panel. Sections go in the order HEADER, INSTALL, SUPPORTFILES, UI, three of which
		/// LoadPanels insists on. Any failure, including an abort raised inside AddXMLNode, is
		/// logged, re-enables Back and returns false. It runs on the build thread during a build
		/// and on the UI thread from CheckForUnsavedProject.
		/// </summary>
		private bool CreateAndSaveXmlFile()
		{
			if (AbortEvent.WaitOne(0, false))
			{
				return false;
			}

			string ProjectFile = outputfilepanel.ProjectFilePath.Text;

			try
			{
				logpanel.Append("Saving install project file");
				businessfacade.InitXML();

				XmlElement POPULATEMSI;

				// Reset so the root is logged without a tab, however a previous save ended.
				ElementLevel = 0;

				POPULATEMSI = AddXMLNode(null, "POPULATEMSI", "");
				ElementLevel++;

				CreateHeaderNode(POPULATEMSI);

				CreateInstallNode(POPULATEMSI);

				CreateSupportFileNode(POPULATEMSI);

				CreateUINode(POPULATEMSI);

				ElementLevel--;

				// The overwrite prompt comes only after the document is built, so a No skips just
				// the write; the thrown "USER ABORTED" is logged by the catch like any other
				// failure.
				if (File.Exists(ProjectFile))
				{
					if (MessageBox.Show(this, "A project with the same name exists at\n\n" + ProjectFile + "\n\nDo you wish to overwrite?", Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
					{
						throw new Exception("USER ABORTED");
					}
				}

				businessfacade.SaveInstall(ProjectFile);

				logpanel.Append("");

				return true;

			}
			catch(Exception ex)
			{
				logpanel.Append(ex.Message);
				BackButton.Enabled = true;
			}

			return false;

		}

		/// <summary>
		/// Runs PopulateMSIGen.exe from the application folder against the saved project file and
		/// waits for it. With MergeCab false it produces the installer package; with true it adds
		/// /CAB pointing at a cab beside the MSI. A non-zero exit code, a missing executable or any
		/// other exception is shown, logged and turned into false.
		/// </summary>
		private bool GenerateMsiFile(bool MergeCab)
		{
			if (AbortEvent.WaitOne(0, false))
			{
				return false;
			}

			// Get path of executable to generate msi
			string PopulateMSIGenPath = Application.StartupPath + Path.DirectorySeparatorChar + "PopulateMSIGen.exe";
			try
			{
				string CabFilePath;
				string ProjectFilePath = "/XML \"" + outputfilepanel.ProjectFilePath.Text + "\"";

				if (MergeCab)
				{
					logpanel.Append("Merging CAB file into installer package");

					string MsiFilePath = outputfilepanel.GetMsiFilePath();

					// The cab name is the MSI path with its last extension replaced:
					// "C:\out\App.msi" gives "C:\out\App.cab" and the arguments /XML
					// "C:\proj\App.xml" /CAB "C:\out\App.cab". An MSI path with no period makes
					// Substring throw, which the catch reports.
					int PeriodPos = MsiFilePath.LastIndexOf('.');

					CabFilePath = MsiFilePath.Substring(0, PeriodPos);
					CabFilePath = CabFilePath + ".cab";

					ProjectFilePath = ProjectFilePath + " /CAB \"" + CabFilePath + "\"";
				}
				else
				{
					logpanel.Append("Generating installer package");
				}

				ProcessStartInfo psiMyStartInfo;

				psiMyStartInfo = new ProcessStartInfo(PopulateMSIGenPath, ProjectFilePath);

				using (Process MyApp = Process.Start(psiMyStartInfo))
				{
					MyApp.WaitForExit();
					if (MyApp.ExitCode != 0)
						throw new Exception("PopulateMSIGen.exe failed with exit code " + MyApp.ExitCode);
					MyApp.Close();
				}
				
				return true;
			}
			catch (Exception e)
			{
				ShowErrorMsg(e.Message);
				logpanel.Append(e.Message);
			}

			return false;

		}

		/// <summary>
		/// Runs MakeCab.exe, found by the normal executable search since no folder is given, on the
		/// project's .ddf file in the output folder with a hidden window, and waits for it. A
		/// non-zero exit or a start failure is shown, logged and returns false.
		/// </summary>
		private bool GenerateCabFile()
		{
			if (AbortEvent.WaitOne(0, false))
			{
				return false;
			}

			// Get path of MakeCab executable (from Path)
			string MakeCabPath = "MakeCab.exe";

			// Get path of MakeCab ddf file
			string DdfFilePath = outputfilepanel.GetOutputFilePath() + Path.DirectorySeparatorChar + headerpanel.GetProjectName() + ".ddf";
			logpanel.Append("Generating CAB file");

			// For output folder "C:\out" and project "App" the arguments are /f "C:\out\App.ddf";
			// the quotes keep paths with spaces whole.
			string Arguments =  "/f \"" + DdfFilePath + "\"";

			ProcessStartInfo psiMyStartInfo;

			psiMyStartInfo = new ProcessStartInfo(MakeCabPath, Arguments);
			psiMyStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
			

			try
			{
				using (Process MyApp = Process.Start(psiMyStartInfo))
				{
					MyApp.WaitForExit();
					if (MyApp.ExitCode != 0)
						throw new Exception("MakeCab.exe failed with exit code " + MyApp.ExitCode);
				}
				return true;
			}
			catch (Exception e)
			{
				ShowErrorMsg(e.Message);
				logpanel.Append(e.Message);
			}

			return false;
		}

		/// <summary>
		/// Second generator run, now passing the cab that GenerateCabFile produced.
		/// </summary>
		private bool AddCabToMsi()
		{
			return GenerateMsiFile(true);
		}

		/// <summary>
		/// Merges every merge module listed in the saved document into the MSI already produced by
		/// GenerateMsiFile(false). Each module's cabinet is extracted to a temporary cab, the files
		/// inside are listed into the project's .ddf so MakeCab packs them next, and the temporary
		/// cab is deleted. Returns true at once, without a log line, when no modules are listed.
		/// </summary>
		private bool MergeModulesIntoMSI()
		{
			if (AbortEvent.WaitOne(0, false))
			{
				return false;
			}

			// Merge Primary Target Directory
			string MergeDirectory = "TARGETDIR";

			string CabinetFile;
			string ModuleXml = "/POPULATEMSI/SUPPORTFILES/MERGEMODULE";
			string Tag;
			int NodeCount;
			string MergeModuleFile;
			string MergeModuleFilePath;
			string MergeModuleFullPath;

			string ProjectName = headerpanel.GetProjectName();
			string ddfFile = outputfilepanel.GetOutputFilePath() + Path.DirectorySeparatorChar + headerpanel.GetProjectName() + ".ddf";

			try
			{
				NodeCount = this.businessfacade.QueryXMLNodeCount(ModuleXml);

				// No merge modules passed in
				if (NodeCount == 0)
				{
					return true;
				}

				logpanel.Append("Merging modules into installer package");

				// GetTempPath ends with a separator, which is removed so the separator added below
				// is not doubled: "C:\Temp\" becomes "C:\Temp".
				string Temp = Path.GetTempPath();
				Temp = Temp.Substring(0, Temp.Length - 1);

				MsmMergeTypeLib.MsmMergeClass msm = new MsmMergeTypeLib.MsmMergeClass();

				CabinetFile = Temp + Path.DirectorySeparatorChar + "PopulateMSIMSM.cab";

				msm.OpenDatabase(outputfilepanel.GetMsiFilePath());

				for (int i = 0; i < NodeCount; i++)
				{
					// XPath positions are 1-based, so loop index 0 selects MERGEMODULE[1].
					Tag = String.Format("[{0}]", i + 1);

					MergeModuleFilePath = this.businessfacade.QueryXMLNode(ModuleXml + Tag + "/LOCALPATH");
					MergeModuleFile = this.businessfacade.QueryXMLNode(ModuleXml + Tag + "/NAME");
					// LOCALPATH and NAME are the halves CreateMergeModuleNodes split the listed
					// path into, joined back here.
					MergeModuleFullPath = MergeModuleFilePath + Path.DirectorySeparatorChar + MergeModuleFile;

					msm.OpenModule(MergeModuleFullPath, 1033);

					logpanel.Append("Merging " + MergeModuleFile + " module into installer package");

					// Merges into the TARGETDIR directory under the feature named after the
					// project.
					msm.Merge(ProjectName, MergeDirectory);

					// The same temporary cab path is reused for every module, which is why it is
					// deleted at the end of each pass.
					msm.ExtractCAB(CabinetFile);

					AppendDDFFiles(ddfFile, Utils.GetFilesInCabinet(CabinetFile, Temp));

					msm.CloseModule();

					File.Delete(CabinetFile);

				}
				// Passing true commits the merged database; this is reached only when every module
				// merged without an exception.
				msm.CloseDatabase(true);

				return true;

			}
			catch (Exception e)
			{
				ShowErrorMsg(e.Message);
				logpanel.Append(e.Message);
			}

			return false;
		}

		/// <summary>
		/// Appends, never truncates, one quoted path per line, so C:\Temp\a.dll is written with
		/// double quotes around it. DeleteGeneratedFiles later trims those quotes to delete the
		/// same files.
		/// </summary>
		private void AppendDDFFiles(string ddfFile, string[] files)
		{
			using (System.IO.StreamWriter sw = new System.IO.StreamWriter(ddfFile, true))
			{
				foreach (string s in files)
				{
					sw.WriteLine("\"{0}\"", s);
				}
			}
			return;
		}

		private void SaveLogfile()
		{
			using (System.IO.StreamWriter sw = new System.IO.StreamWriter(outputfilepanel.GetOutputFilePath() + Path.DirectorySeparatorChar + headerpanel.GetProjectName() + ".log"))
			{
				sw.WriteLine(Application.ProductName + " Install Build Log");
				sw.WriteLine("Copyright 2005 " + Application.CompanyName);
				sw.WriteLine("http://www.RensaLor.com");
				sw.WriteLine("");
				sw.WriteLine("");
				sw.WriteLine(logpanel.GetLog());
				
			}		
		}

		/// <summary>
		/// Deletes the files created for cabinet building, on success and failure alike. Every
		/// non-empty .ddf line that does not start with a period, which marks .ddf directive lines,
		/// is taken as a quoted file path and deleted. Then setup.inf and setup.rpt in the
		/// application folder go, and after them the project's .cab and .ddf in the output folder.
		/// Any exception ends the method quietly and leaves the remaining files in place.
		/// </summary>
		private void DeleteGeneratedFiles()
		{
			string str;

			try
			{
				using (System.IO.StreamReader sr = new System.IO.StreamReader(outputfilepanel.GetOutputFilePath() + Path.DirectorySeparatorChar + headerpanel.GetProjectName() + ".ddf"))
				{
					// Peek returns -1 at end of file, which ends the loop.
					while (sr.Peek() > 0)
					{
						str = sr.ReadLine();
						if (str.Length > 0)
						{
							if (str[0] != '.')
							{
								System.IO.File.Delete(str.Trim(new char[] {'\"'}));
							}
						}
					}
				}
			
				System.IO.File.Delete(Application.StartupPath + Path.DirectorySeparatorChar + "setup.inf");
				System.IO.File.Delete(Application.StartupPath + Path.DirectorySeparatorChar + "setup.rpt");
				System.IO.File.Delete(outputfilepanel.OutputFilePath.Text + Path.DirectorySeparatorChar + headerpanel.ProjName.Text + ".cab");
				System.IO.File.Delete(outputfilepanel.OutputFilePath.Text + Path.DirectorySeparatorChar + headerpanel.ProjName.Text + ".ddf");

			}
			catch
			{}

		}

		/// <summary>
		/// Thread-pool entry point for a build; the state argument is unused. Each stage needs the
		/// one before: the project XML must exist for the generator, the MSI for merging, and the
		/// module files must be in the .ddf before MakeCab runs.
		/// </summary>
		private void CreateInstallerFile(object o)
		{
			// The log is cleared so each build starts fresh.
			logpanel.SetText("");
			logpanel.Append("Product: " + headerpanel.GetProjectName());
			logpanel.Append("Version: " + headerpanel.GetProjectVersion());
			logpanel.Append("Manufacturer: " + headerpanel.GetManufacturer());
			logpanel.Append("");
			
			logpanel.Append("Build started on " + System.DateTime.Today.ToString("dddd, MMMM dd yyyy") + " at " + System.DateTime.Now.ToString("hh:mm:ss tt"));
			logpanel.Append("");

			// && stops at the first false: if MakeCab fails, AddCabToMsi never runs and the
			// success messages and log file are skipped. Every failing stage has already logged
			// its reason.
			if (CreateAndSaveXmlFile() && GenerateMsiFile(false) && MergeModulesIntoMSI() && GenerateCabFile() && AddCabToMsi())
			{
				logpanel.Append("");

				string LogMsg;

				LogMsg = string.Format("Saved INSTALLER package to {0}", outputfilepanel.GetMsiFilePath());
				logpanel.Append(LogMsg);

				LogMsg = string.Format("Saved install PROJECT file to {0}", outputfilepanel.ProjectFilePath.Text);
				logpanel.Append(LogMsg);

				LogMsg = string.Format("Saved LOG to {0}", outputfilepanel.GetLogFilePath());
				logpanel.Append(LogMsg);

				SaveLogfile();

				// Marks the project done so CheckForUnsavedProject no longer prompts on close.
				projectCompleted = true;
			}
			else
			{
				// A failed step leaves Back enabled, so the user can correct the inputs.
				BackButton.Enabled = true;
			}
			
			// Runs on both paths, so the .ddf and .cab are removed even after a failed build.
			DeleteGeneratedFiles();

			logpanel.Append("");

			logpanel.Append("Build completed on " + System.DateTime.Today.ToString("dddd, MMMM dd yyyy") + " at " + System.DateTime.Now.ToString("hh:mm:ss tt"));

			// Shown for failures too; the log panel says which stage stopped.
			MessageBox.Show(this, "Build completed.", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		public void ShowErrorMsg(string Msg)
		{
			MessageBox.Show(this, Msg, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		/// <summary>
		/// Adds one element through the facade after checking for an abort and logging it. The
		/// abort throws rather than returning, so a signal during the recursive tree build unwinds
		/// every Create method up to CreateAndSaveXmlFile's catch. A null NodeText throws at the
		/// Length test.
		/// </summary>
		private XmlElement AddXMLNode(XmlElement parentelement, string NodeName, string NodeText)
		{
			string s = "";

			if (AbortEvent.WaitOne(0, false))
			{
				throw new Exception("USER ABORTED");
			}

			for (int i=0; i<ElementLevel; i++)
			{
				s += "\t";
			}

			// At ElementLevel 2, NAME with value "App" logs as two tabs then "Setting NAME = App";
			// an empty value logs as "Creating element NAME", the same form used for container
			// elements.
			if (NodeText.Length == 0)
			{
				s += "Creating element " + NodeName;
			}
			else
			{
				s += "Setting " + NodeName + " = " + NodeText;
			}

			logpanel.Append(s);
			return businessfacade.AddXMLNode(parentelement, NodeName, NodeText);
		}

		/// <summary>
		/// Writes the nine header values held by the facade as HEADER's children in a fixed order;
		/// with the root at level 0, HEADER is logged at one tab and its children at two.
		/// </summary>
		private void CreateHeaderNode(XmlElement parentelement)
		{

			/*
			 * HEADER
			 */
			XmlElement HEADER = AddXMLNode(parentelement, "HEADER", "");
			ElementLevel++;

			/*
			 * NAME
			 */
			AddXMLNode(HEADER, "NAME", businessfacade.header.Name);

			/*
			 * TITLE
			 */
			AddXMLNode(HEADER, "TITLE", businessfacade.header.Title);

			/*
			 * VERSION
			 */
			AddXMLNode(HEADER, "VERSION", businessfacade.header.Version);

			/*
			 * PREVIOUSVERSION
			 */
			AddXMLNode(HEADER, "PREVIOUSVERSION", businessfacade.header.PreviousVersion);

			/*
			 * MANUFACTURER
			 */
			AddXMLNode(HEADER, "MANUFACTURER", businessfacade.header.Manufacturer);

			/*
			 * KEYWORDS
			 */
			AddXMLNode(HEADER, "KEYWORDS", businessfacade.header.Keywords);

			/*
			 * COMMENTS
			 */
			AddXMLNode(HEADER, "COMMENTS", businessfacade.header.Comments);

			/*
			 * PACKAGECODE
			 */
			AddXMLNode(HEADER, "PACKAGECODE", businessfacade.header.PackageCode);

			/*
			 * PRODUCTCODE
			 */
			AddXMLNode(HEADER, "PRODUCTCODE", businessfacade.header.ProductCode);

			ElementLevel--;

			parentelement.AppendChild(HEADER);

		}

		/// <summary>
		/// The order matters: CreateDirectoryNodes may add shortcut components and features while
		/// writing FILE elements, and the FEATURECOMPONENT, FEATURE and COMPONENT sections written
		/// after it then include them in this same save.
		/// </summary>
		private void CreateInstallNode(XmlElement parentelement)
		{
			XmlElement INSTALL = AddXMLNode(parentelement, "INSTALL", "");
			ElementLevel++;

			CreateDirectoryNodes(INSTALL);
			CreateFeatureComponentNodes(INSTALL);
			CreateFeatureNodes(INSTALL);
			CreateComponentNodes(INSTALL);

			ElementLevel--;

			parentelement.AppendChild(INSTALL);
		}

		/// <summary>
		/// One COMPONENT per entry of the feature panel's component list, including any added by
		/// CreateFileNode earlier in this save; SHORTCUTFEATURE appears only for entries marked as
		/// shortcut components.
		/// </summary>
		private void CreateComponentNodes(XmlElement parentelement)
		{
			XmlElement COMPONENT;

			foreach (BusinessFacade.ComponentItem ci in featurepanel.FeatureComponents.Items)
			{
				COMPONENT = AddXMLNode(parentelement, "COMPONENT", "");
				ElementLevel++;

				AddXMLNode(COMPONENT, "NAME", ci.Name);

				AddXMLNode(COMPONENT, "DIRECTORY", ci.Directory);

				AddXMLNode(COMPONENT, "GUID", ci.Guid);

				if (ci.IsShortcutFeature)
				{
					AddXMLNode(COMPONENT, "SHORTCUTFEATURE", "Yes");
				}

				ElementLevel--;

				parentelement.AppendChild(COMPONENT);

			}
		}

		private void CreateFeatureNodes(XmlElement parentelement)
		{
			foreach (TreeNode node in featurepanel.FeatureTree.Nodes)
			{
				CreateFeatureNode(parentelement, node);
			}
		}

		/// <summary>
		/// Writes one FEATURE per tree node and recurses into child nodes inside it, so the XML
		/// nesting mirrors the feature tree. The node's Tag must be a FeatureItem or the cast
		/// throws; NAME comes from the node text, not the item.
		/// </summary>
		private void CreateFeatureNode(XmlElement parentelement, TreeNode parentnode)
		{
			XmlElement FEATURE = AddXMLNode(parentelement, "FEATURE", "");
			ElementLevel++;

			BusinessFacade.FeatureItem fi = (BusinessFacade.FeatureItem) parentnode.Tag;

			AddXMLNode(FEATURE, "NAME", parentnode.Text);

			AddXMLNode(FEATURE, "TITLE", fi.Title);

			AddXMLNode(FEATURE, "DESCRIPTION", fi.Description);

			// Every feature is written with LEVEL 3.
			AddXMLNode(FEATURE, "LEVEL", "3");


			AddXMLNode(FEATURE, "MINIMUMINSTALL", fi.Required);

			if (fi.IsShortcutFeature)
			{
				AddXMLNode(FEATURE, "SHORTCUTFEATURE", "Yes");
			}

			foreach (TreeNode node in parentnode.Nodes)
			{
				CreateFeatureNode(FEATURE, node);
			}

			ElementLevel--;

			parentelement.AppendChild(FEATURE);
		}

		private System.Collections.ArrayList ShortcutPaths;

		private void CreateFeatureComponentNodes(XmlElement parentelement)
		{
			foreach (TreeNode node in featurepanel.FeatureTree.Nodes)
			{
				CreateFeatureComponentNode(parentelement, node);
			}
		}

		/// <summary>
		/// Writes one FEATURECOMPONENT per feature and component pair, all directly under
		/// parentelement rather than nested: feature A with components c1 and c2 and child feature
		/// B with c3 gives three siblings A/c1, A/c2, B/c3.
		/// </summary>
		private void CreateFeatureComponentNode(XmlElement parentelement, TreeNode parentnode)
		{
			XmlElement FEATURECOMPONENT;

			BusinessFacade.FeatureItem fi = (BusinessFacade.FeatureItem) parentnode.Tag;
			foreach (BusinessFacade.ComponentItem ci in fi.Components)
			{
				FEATURECOMPONENT = AddXMLNode(parentelement, "FEATURECOMPONENT", "");
				ElementLevel++;

				AddXMLNode(FEATURECOMPONENT, "FEATURE", parentnode.Text);

				AddXMLNode(FEATURECOMPONENT, "COMPONENT", ci.Name);

				if (fi.IsShortcutFeature)
				{
					AddXMLNode(FEATURECOMPONENT, "SHORTCUTFEATURE", "Yes");
				}

				ElementLevel--;
				parentelement.AppendChild(FEATURECOMPONENT);
			}

			if (parentnode.Nodes.Count > 0)
			{
				foreach (TreeNode node in parentnode.Nodes)
				{
					CreateFeatureComponentNode(parentelement, node);
				}
			}

		}


		private void CreateDirectoryNodes(XmlElement parentelement)
		{
			foreach (TreeNode node in directorypanel.DirectoryTree.Nodes)
			{
				CreateDirectoryNode(parentelement, node);
			}
		}

		/// <summary>
		/// Writes a DIRECTORY and, nested inside it, the checked subdirectories and files beneath
		/// it; an unchecked node is left out with everything below it. Root nodes themselves are
		/// written whether or not they are checked. Only the first root gets LOCALPATH and
		/// WILDCARDS.
		/// </summary>
		private void CreateDirectoryNode(XmlElement parentelement, TreeNode parentnode)
		{
			XmlElement DIRECTORY = AddXMLNode(parentelement, "DIRECTORY", "");
			ElementLevel++;

			BusinessFacade.DirectoryItem di = (BusinessFacade.DirectoryItem) parentnode.Tag;

			if (parentnode == directorypanel.DirectoryTree.Nodes[0])
			{
				AddXMLNode(DIRECTORY, "LOCALPATH", di.Path);

				AddXMLNode(DIRECTORY, "WILDCARDS", directorypanel.Wildcards.Text);
			}

			AddXMLNode(DIRECTORY, "NAME", di.Name);

			AddXMLNode(DIRECTORY, "SHORTNAME", di.ShortName);

			AddXMLNode(DIRECTORY, "LEVEL", "3");

			foreach (TreeNode node in parentnode.Nodes)
			{
				// A child whose Tag is not a DirectoryItem is treated as a file, so its Tag must
				// be a FileItem.
				if (node.Tag is BusinessFacade.DirectoryItem)
				{
					if (node.Checked)
					{
						CreateDirectoryNode(DIRECTORY, node);
					}
				}
				else
				{
					if (node.Checked)
					{
						CreateFileNode(DIRECTORY, node);
					}
				}
			}

			ElementLevel--;

			parentelement.AppendChild(DIRECTORY);
		}

		/// <summary>
		/// Writes a FILE element for a tree node whose parent node carries a DirectoryItem. The
		/// file's size is read from disk, so a file that no longer exists makes FileInfo.Length
		/// throw and the save fails.
		/// </summary>
		private void CreateFileNode(XmlElement parentelement, TreeNode parentnode)
		{
			BusinessFacade.FileItem fi = (BusinessFacade.FileItem) parentnode.Tag;

			string [] Shortcuts = fi.Shortcuts;
			TreeNode shortcutnode;

			XmlElement FILE = AddXMLNode(parentelement, "FILE", "");
			ElementLevel++;

			BusinessFacade.DirectoryItem ParentTag = (BusinessFacade.DirectoryItem) parentnode.Parent.Tag;
			string ParentPath = ParentTag.Path + Path.DirectorySeparatorChar + ParentTag.Name;
			
			// Parent Path "C:\src" with Name "bin" and file "app.exe" gives "C:\src\bin\app.exe".
			FileInfo fileinfo = new FileInfo(ParentPath + Path.DirectorySeparatorChar + fi.Name);

			AddXMLNode(FILE, "NAME", fi.Name);

			AddXMLNode(FILE, "SHORTNAME", fi.ShortName);

			AddXMLNode(FILE, "SIZE", fileinfo.Length.ToString());

			if (fi.Shortcuts.Length > 0)
			{
				foreach(string s in Shortcuts)
				{
					AddXMLNode(FILE, "SHORTCUT", s);
				}
			}

			// The file's shortcut component and feature are added once; a later save finds the
			// component that an earlier one added.
			if (fi.Shortcuts.Length > 0 && featurepanel.FeatureComponents.FindStringExact(fi.Name) == -1)
			{
				// The new component is named after the file, sits in a directory component derived
				// from the parent folder, and gets a fresh GUID in braced uppercase form. Setting
				// fi.Component makes the COMPONENT element below name it. The matching feature
				// goes into the tree through AddFeatureNode because this code runs on the build
				// thread.
				BusinessFacade.ComponentItem newci = new BusinessFacade.ComponentItem();
				newci.Name = fi.Name;
				newci.Directory = Utils.BuildComponentNameFromPath(ParentPath);
				newci.Guid = System.Guid.NewGuid().ToString("B").ToUpper();
				newci.IsShortcutFeature = true;
				featurepanel.FeatureComponents.Items.Add(newci);
				fi.Component = fi.Name;

				BusinessFacade.FeatureItem newfi = new BusinessFacade.FeatureItem();
				newfi.Name = fi.Name;
				newfi.Title = fi.Name + " Shortcuts";
				newfi.Description = fi.Name + " Shortcuts [feature shortcut]";
				newfi.Required = "Yes";
				newfi.IsShortcutFeature = true;
				newfi.Components.Add(newci);
				shortcutnode = new TreeNode();
				shortcutnode.Text = fi.Name;
				shortcutnode.Tag = newfi;
				AddFeatureNode(shortcutnode);
			}

			if (fi.Description.Length > 0)
			{
				AddXMLNode(FILE, "DESCRIPTION", fi.Description);
			}

			// The full icon path joins the support file list once, and SUPPORTFILES reads that
			// list later in the same save because INSTALL is written first; the FILE element keeps
			// only the name, so "C:\ico\app.ico" gives "app.ico".
			if (fi.IconFilePath.Length > 0)
			{
				if (!supportfilepanel.IconFiles.Items.Contains(fi.IconFilePath))
					supportfilepanel.IconFiles.Items.Add(fi.IconFilePath);
				int LastSlash = fi.IconFilePath.LastIndexOf(Path.DirectorySeparatorChar);
				AddXMLNode(FILE, "ICON", fi.IconFilePath.Substring(LastSlash + 1));
			}

			// Only the exact value "Yes" writes REGMODULE; any other value, including "yes",
			// writes nothing.
			if (fi.AddToGacOrRegisterModule == "Yes")
			{
				AddXMLNode(FILE, "REGMODULE", fi.AddToGacOrRegisterModule);
			}

			if (fi.Version.Length > 0)
			{
				AddXMLNode(FILE, "VERSION", fi.Version);
			}

			AddXMLNode(FILE, "COMPONENT", fi.Component);

			// Children of a file node are written without a Checked test, unlike the children of a
			// directory node.
			foreach (TreeNode node in parentnode.Nodes)
			{
				if (node.Tag is BusinessFacade.DirectoryItem)
				{
					CreateDirectoryNode(FILE, node);
				}
				else
				{
					CreateFileNode(FILE, node);
				}
			}

			ElementLevel--;

			parentelement.AppendChild(FILE);
		}

		/// <summary>
		/// Support file sections are written in this order; MergeModulesIntoMSI later reads the
		/// MERGEMODULE entries back from the saved document.
		/// </summary>
		private void CreateSupportFileNode(XmlElement parentelement)
		{

			XmlElement SUPPORTFILES = AddXMLNode(parentelement, "SUPPORTFILES", "");
			ElementLevel++;

			CreateRegistryFileNode(SUPPORTFILES);
			CreateLicenseFileNode(SUPPORTFILES);
			CreateLaunchExeFileNode(SUPPORTFILES);
			CreateIconFileNodes(SUPPORTFILES);
			CreateMergeModuleNodes(SUPPORTFILES);

			ElementLevel--;

			parentelement.AppendChild(SUPPORTFILES);
		}

		private void CreateRegistryFileNode(XmlElement parentelement)
		{
			XmlElement REGFILE = AddXMLNode(parentelement, "REGFILE", "");
			ElementLevel++;

			string LocalPath;
			string Name;
			int Pos;

			// The path is split at the last path separator: "C:\reg\app.reg" gives LOCALPATH "C:\reg"
			// and NAME "app.reg". With no separator, LOCALPATH is empty.
			Pos = supportfilepanel.RegistryFile.Text.LastIndexOf(Path.DirectorySeparatorChar);

			if (Pos != -1)
			{
				LocalPath = supportfilepanel.RegistryFile.Text.Substring(0, Pos);
				Name = supportfilepanel.RegistryFile.Text.Substring(Pos + 1);
			}
			else
			{
				LocalPath = "";
				Name = supportfilepanel.RegistryFile.Text;
			}

			AddXMLNode(REGFILE, "LOCALPATH", LocalPath);

			AddXMLNode(REGFILE, "NAME", Name);

			// Short name and component are taken as typed, not derived from the path.
			AddXMLNode(REGFILE, "SHORTNAME", supportfilepanel.RegistryFileShortName.Text);

			AddXMLNode(REGFILE, "COMPONENT", supportfilepanel.RegistryFileComponent.Text);

			ElementLevel--;

			parentelement.AppendChild(REGFILE);
		}

		/// <summary>
		/// Same path split as REGFILE, but without a COMPONENT entry.
		/// </summary>
		private void CreateLicenseFileNode(XmlElement parentelement)
		{
			XmlElement LICENSEFILE = AddXMLNode(parentelement, "LICENSEFILE", "");
			ElementLevel++;

			string LocalPath;
			string Name;
			int Pos;

			Pos = supportfilepanel.LicenseFile.Text.LastIndexOf(Path.DirectorySeparatorChar);

			if (Pos != -1)
			{
				LocalPath = supportfilepanel.LicenseFile.Text.Substring(0, Pos);
				Name = supportfilepanel.LicenseFile.Text.Substring(Pos + 1);
			}
			else
			{
				LocalPath = "";
				Name = supportfilepanel.LicenseFile.Text;
			}

			AddXMLNode(LICENSEFILE, "LOCALPATH", LocalPath);

			AddXMLNode(LICENSEFILE, "NAME", Name);

			AddXMLNode(LICENSEFILE, "SHORTNAME", supportfilepanel.LicenseFileShortName.Text);

			ElementLevel--;

			parentelement.AppendChild(LICENSEFILE);
		}

		private void CreateLaunchExeFileNode(XmlElement parentelement)
		{
			XmlElement LAUNCHEXE = AddXMLNode(parentelement, "LAUNCHEXE", "");
			ElementLevel++;

			string LocalPath;
			string Name;
			int Pos;

			Pos = supportfilepanel.LaunchExe.Text.LastIndexOf(Path.DirectorySeparatorChar);

			if (Pos != -1)
			{
				LocalPath = supportfilepanel.LaunchExe.Text.Substring(0, Pos);
				Name = supportfilepanel.LaunchExe.Text.Substring(Pos + 1);
			}
			else
			{
				LocalPath = "";
				Name = supportfilepanel.LaunchExe.Text;
			}

			AddXMLNode(LAUNCHEXE, "LOCALPATH", LocalPath);

			AddXMLNode(LAUNCHEXE, "NAME", Name);

			AddXMLNode(LAUNCHEXE, "SHORTNAME", supportfilepanel.LaunchExeShortName.Text);

			// Parameters are written as typed, even when empty.
			AddXMLNode(LAUNCHEXE, "PARAMETERS", supportfilepanel.LaunchExeParameters.Text);

			ElementLevel--;

			parentelement.AppendChild(LAUNCHEXE);
		}

		/// <summary>
		/// One ICON element per support icon path, split at the last separator like the single-file
		/// sections; a bare name gives an empty LOCALPATH.
		/// </summary>
		private void CreateIconFileNodes(XmlElement parentelement)
		{
			XmlElement ICON;
			string LocalPath;
			string Name;
			int Pos;

			foreach (string s in supportfilepanel.IconFiles.Items)
			{
				ICON = AddXMLNode(parentelement, "ICON", "");
				ElementLevel++;

				Pos = s.LastIndexOf(Path.DirectorySeparatorChar);

				if (Pos != -1)
				{
					LocalPath = s.Substring(0, Pos);
					Name = s.Substring(Pos + 1);
				}
				else
				{
					LocalPath = "";
					Name = s;
				}

				AddXMLNode(ICON, "LOCALPATH", LocalPath);

				AddXMLNode(ICON, "NAME", Name);

				ElementLevel--;

				parentelement.AppendChild(ICON);
			}
		}

		/// <summary>
		/// Splits each listed module path for MergeModulesIntoMSI to rejoin: "C:\mm\a.msm" becomes
		/// LOCALPATH "C:\mm" and NAME "a.msm", read back as "C:\mm\a.msm".
		/// </summary>
		private void CreateMergeModuleNodes(XmlElement parentelement)
		{
			XmlElement MERGEMODULE;
			string LocalPath;
			string Name;
			int Pos;

			foreach (string s in supportfilepanel.MergeModuleList.Items)
			{
				MERGEMODULE = AddXMLNode(parentelement, "MERGEMODULE", "");
				ElementLevel++;

				Pos = s.LastIndexOf(Path.DirectorySeparatorChar);

				if (Pos != -1)
				{
					LocalPath = s.Substring(0, Pos);
					Name = s.Substring(Pos + 1);
				}
				else
				{
					LocalPath = "";
					Name = s;
				}

				AddXMLNode(MERGEMODULE, "LOCALPATH", LocalPath);

				AddXMLNode(MERGEMODULE, "NAME", Name);

				ElementLevel--;

				parentelement.AppendChild(MERGEMODULE);
			}
		}

		/// <summary>
		/// DIALOGSEQUENCE is always written; DIALOG elements only when custom dialogs are switched
		/// on in the dialog sequence panel.
		/// </summary>
		private void CreateUINode(XmlElement parentelement)
		{
			XmlElement UI = AddXMLNode(parentelement, "UI", "");
			ElementLevel++;

			CreateDialogSequenceNode(UI);
			if (dialogsequencepanel.CustomDialogs.Checked)
			{
				CreateCustomDialogNodes(UI);
			}

			ElementLevel--;

			parentelement.AppendChild(UI);
		}

		/// <summary>
		/// Adds one NAME per checked dialog in the order Welcome, LicenseAgreement, SetupType,
		/// VerifyReady, Exit. WelcomeDlg is left out whenever PartialSave is true, even if checked.
		/// </summary>
		private void CreateDialogSequenceNode(XmlElement parentelement)
		{
			XmlElement DIALOGSEQUENCE = AddXMLNode(parentelement, "DIALOGSEQUENCE", "");
			ElementLevel++;

			if (dialogsequencepanel.WelcomeDialog.Checked && !PartialSave)
			{
				AddXMLNode(DIALOGSEQUENCE, "NAME", "WelcomeDlg");
			}
			if (dialogsequencepanel.LicenseAgreementDialog.Checked)
			{
				AddXMLNode(DIALOGSEQUENCE, "NAME", "LicenseAgreementDlg");
			}

			if (dialogsequencepanel.SetupTypeDialog.Checked)
			{
				AddXMLNode(DIALOGSEQUENCE, "NAME", "SetupTypeDlg");
			}

			if (dialogsequencepanel.VerifyReadyDialog.Checked)
			{
				AddXMLNode(DIALOGSEQUENCE, "NAME", "VerifyReadyDlg");
			}

			if (dialogsequencepanel.ExitDialog.Checked)
			{
				AddXMLNode(DIALOGSEQUENCE, "NAME", "ExitDlg");
			}

			ElementLevel--;

			parentelement.AppendChild(DIALOGSEQUENCE);
		}

		/// <summary>
		/// One DIALOG per root node of the custom dialog tree, each with the same fixed centring
		/// (50, 50) and size (370 by 270).
		/// </summary>
		private void CreateCustomDialogNodes(XmlElement parentelement)
		{
			XmlElement DIALOG;
			BusinessFacade.CustomDialogItem cdi;

			foreach (TreeNode node in customdialogpanel.CustomDialogTree.Nodes)
			{
				DIALOG = AddXMLNode(parentelement, "DIALOG", "");
				ElementLevel++;

				cdi = (BusinessFacade.CustomDialogItem) node.Tag;

				AddXMLNode(DIALOG, "NAME", cdi.Name);

				AddXMLNode(DIALOG, "HEADER", cdi.Header);

				AddXMLNode(DIALOG, "DESCRIPTION", cdi.Description);

				// Every dialog is tied to the first entry of the feature component list; an empty
				// list makes Items[0] throw and the save fails.
				AddXMLNode(DIALOG, "COMPONENT", featurepanel.FeatureComponents.Items[0].ToString());

				AddXMLNode(DIALOG, "HCENTERING", "50");

				AddXMLNode(DIALOG, "VCENTERING", "50");

				AddXMLNode(DIALOG, "WIDTH", "370");

				AddXMLNode(DIALOG, "HEIGHT", "270");

				CreateCustomDialogControlNodes(DIALOG, node);

				ElementLevel--;

				parentelement.AppendChild(DIALOG);
			}
		}

		/// <summary>
		/// A dialog's child nodes are its controls, and their children, when any, are list items,
		/// so the tree is read two levels deep below each dialog. Tags must be
		/// CustomDialogControlItem and CustomDialogControlDataItem respectively.
		/// </summary>
		private void CreateCustomDialogControlNodes(XmlElement parentelement, TreeNode parentnode)
		{
			XmlElement CONTROL;

			BusinessFacade.CustomDialogControlItem cdci;

			foreach (TreeNode node in parentnode.Nodes)
			{
				CONTROL = AddXMLNode(parentelement, "CONTROL", "");
				ElementLevel++;

				cdci = (BusinessFacade.CustomDialogControlItem) node.Tag;

				AddXMLNode(CONTROL, "NAME", cdci.Name);

				AddXMLNode(CONTROL, "TYPE", cdci.ControlType);

				AddXMLNode(CONTROL, "TEXT", cdci.Label);

				if (node.Nodes.Count > 0)
				{
					CreateCustomDialogControlDataNode(CONTROL, node);
				}

				ElementLevel--;

				parentelement.AppendChild(CONTROL);
			}
		}

		private void CreateCustomDialogControlDataNode(XmlElement parentelement, TreeNode parentnode)
		{
			XmlElement LISTITEM;

			BusinessFacade.CustomDialogControlDataItem cdcitem;

			foreach (TreeNode node in parentnode.Nodes)
			{
				LISTITEM = AddXMLNode(parentelement, "LISTITEM", "");
				ElementLevel++;

				cdcitem = (BusinessFacade.CustomDialogControlDataItem) node.Tag;

				AddXMLNode(LISTITEM, "VALUE", cdcitem.Value);

				AddXMLNode(LISTITEM, "DISPLAY", cdcitem.Display);

				ElementLevel--;

				parentelement.AppendChild(LISTITEM);
			}
		}

		/// <summary>
		/// Returns true when closing may go ahead: straight away if no project is started or the
		/// last build completed, otherwise according to the user's choice.
		/// </summary>
		public bool CheckForUnsavedProject(string msg)
		{
			System.Windows.Forms.DialogResult result;

			if (projectStarted && !projectCompleted)
			{
				result = MessageBox.Show(this, msg, Application.ProductName, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning);

				if (result != DialogResult.Cancel)
				{
					SaveFileDialog saveFileDialog;

					int LastSlash;

					// No returns true without saving. Cancel here or in the save dialog, or a save
					// that fails or may not overwrite, returns false.
					if (result == DialogResult.Yes)
					{
						saveFileDialog = new SaveFileDialog();

						// The save dialog opens in the last project folder with the header's name
						// plus .xml as the suggested file.
						saveFileDialog.InitialDirectory = businessfacade.GetUserConfigItem("ProjectPath");
						saveFileDialog.FileName = businessfacade.header.Name + ".xml";
						saveFileDialog.Filter = "xml files (*.xml)|*.xml|All files (*.*)|*.*" ;
						saveFileDialog.FilterIndex = 0 ;
						saveFileDialog.RestoreDirectory = true ;

						if (saveFileDialog.ShowDialog () == DialogResult.OK) 
						{ 
							// A chosen "C:\proj\App.xml" stores "C:\proj" as ProjectPath and
							// becomes the output panel's project path, which CreateAndSaveXmlFile
							// writes to.
							LastSlash = saveFileDialog.FileName.LastIndexOf(Path.DirectorySeparatorChar);
							businessfacade.SetUserConfigItem("ProjectPath", saveFileDialog.FileName.Substring(0, LastSlash));
							outputfilepanel.ProjectFilePath.Text = saveFileDialog.FileName;

							// Set before saving, so this save and any later one omit WelcomeDlg.
							PartialSave = true;
							if (!CreateAndSaveXmlFile())
							{
								return false;
							}
						}
						else
						{
							return false;
						}
					}
				}
				else
				{
					return false;
				}
			}

			return true;
		}

		private void CloseButton_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Opens the About window when the key is invalid or an evaluation key; a valid full key
		/// leaves the form usable at once.
		/// </summary>
		private void DoCheckLicenseKey()
		{
			/*
			 * Check if key is even valid
			 */
			licKeyInfo = businessfacade.CheckLicenseKey();

			if (!licKeyInfo.Valid || licKeyInfo.IsEvalLicKey)
			{
				ShowAboutBox();
			}

		}

		/// <summary>
		/// Disables the main window and shows a new About window, stored in about, without
		/// blocking. The form is re-enabled from the About handlers below; each call replaces the
		/// previous window reference.
		/// </summary>
		private void ShowAboutBox()
		{
			this.Enabled = false;

			about = new About(this.licKeyInfo);
			about.Owner = this;
			about.LicenseKeyChangedEvent += new PopulateMSI.About.LicenseKeyChangedDelegate(about_LicenseKeyChangedEvent);
			about.Closed += new System.EventHandler(about_Closed);
			about.Show();
		}

		/// <summary>
		/// Moves one panel back. Back is disabled once the first panel is reached, and the Next
		/// caption becomes "&amp;Build" on the output file panel and "&amp;Next &gt;" elsewhere.
		/// </summary>
		private void BackButton_Click(object sender, System.EventArgs e)
		{

			NextButton.Enabled = true;
			ShowPanel(false);

			if (currentpanelpos == 0)
			{
				BackButton.Enabled = false;
			}

			if (Panels[currentpanelpos] != outputfilepanel)
			{
				NextButton.Text = "&Next >";
			}
			else
			{
				NextButton.Text = "&Build";
			}

			// With custom dialogs switched off, the custom dialog panel is passed over by moving
			// back once more.
			if ((Panels[currentpanelpos] == customdialogpanel) &&
				(!dialogsequencepanel.CustomDialogs.Checked))
			{
				ShowPanel(false);
			}

			if (Panels[currentpanelpos] == dialogsequencepanel)
			{
				BackButton.PerformClick();
			}

		}

		private void NextButton_Click(object sender, System.EventArgs e)
		{
			// An invalid panel keeps the wizard where it is and shows that panel's own error text.
			if (!((IPanelInterface)Panels[currentpanelpos]).ValidatePanel())
			{
				ShowErrorMsg(((IPanelInterface)Panels[currentpanelpos]).GetErrorText());
				return;
			}

			BackButton.Enabled = true;

			ShowPanel(true);

			// The caption is tested after ShowPanel(true). When it reads "&Build", the log panel
			// is now showing and the build starts on a thread-pool thread with both buttons
			// disabled, so the user cannot move while it runs.
			if (NextButton.Text == "&Build")
			{
				BackButton.Enabled = false;
				NextButton.Enabled = false;
				StepStatus.Text = "Step " + NumPanels + " of " + NumPanels;

				ThreadPool.QueueUserWorkItem(new WaitCallback(CreateInstallerFile));
			}
			else
			{

				// With custom dialogs off, the custom dialog panel is passed over going forward as
				// well.
				if ((Panels[currentpanelpos] == customdialogpanel) &&
					(!dialogsequencepanel.CustomDialogs.Checked))
				{
					ShowPanel(true);
				}

				if (Panels[currentpanelpos] == dialogsequencepanel)
				{
					NextButton.PerformClick();
				}
			}


		}



		private void PopulateMSIForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Cancels the close when CheckForUnsavedProject returns false, meaning the user
			// cancelled or the save failed.
			e.Cancel = !CheckForUnsavedProject("The current project has not been completed, do you wish to save your work before closing?");
			// This signals any running build to stop at its next abort check. A cancelled close
			// leaves it unset, so the next save is not taken for an abort.
			if (!e.Cancel)
			{
				AbortEvent.Set();
			}
		}

		/*********************************/
		/*
		 * Begin About dialog code
		 * 
		 */
		private void about_LicenseKeyChangedEvent(string NewLicenseKey)
		{
			businessfacade.SetUserConfigItem("LicenseKey", NewLicenseKey);
			licKeyInfo = businessfacade.CheckLicenseKey();

			if (licKeyInfo.Valid)
			{
				about.Close();
				this.Enabled = true;
				this.Activate();

			} 
			else
			{
				/*
				 * Show Invalid License Key message
				 */
				MessageBox.Show("Invalid License Key Entered", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
			
			}
		}

		private void about_Closed(object sender, System.EventArgs e)
		{
			// A valid key simply gives the main window back to the user.
			if (licKeyInfo.Valid)
			{
				this.Enabled = true;
				return;
			}
			else
			{
				// Closing the About box without a valid key closes the main window, which still
				// runs the unsaved-project prompt in PopulateMSIForm_Closing. Mono ignores Close on a
				// disabled window, so the window is enabled for the close alone.
				this.Enabled = true;
				Close();
				this.Enabled = false;
			}
		}
		/*
		 * End About dialog Code
		 *****************************/

		private void PopulateMSIForm_Activated(object sender, System.EventArgs e)
		{
			// While the key is not valid, activating the main window brings the About window
			// forward instead, keeping it in front of the disabled form.
			if (!licKeyInfo.Valid)
			{
				about.Activate();
			}
		}

		private void IconAbout_Click(object sender, System.EventArgs e)
		{
			ShowAboutBox();

		}

		/// <summary>
		/// Opens the help location from the HelpPopulateMSIURL application setting. A value with no
		/// colon is taken as relative to the application folder, so "help\index.htm" becomes that
		/// folder plus "\help\index.htm"; a value with a drive letter or scheme is used as is. A
		/// missing setting gives null and IndexOf throws.
		/// </summary>
		private void IconHelp_Click(object sender, System.EventArgs e)
		{
			string HelpWeb = System.Configuration.ConfigurationSettings.AppSettings["HelpPopulateMSIURL"];

			if (HelpWeb.IndexOf(":") == -1)
			{
				HelpWeb = Application.StartupPath + Path.DirectorySeparatorChar + HelpWeb;
			}

			PopulateMSI.Utils.LaunchBrower(HelpWeb);
		}

	}
}
