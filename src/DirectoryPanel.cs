/*
 * Shows the install source folder as a checkable tree of folders and files, and lets the user edit
 * the selected file's shortcuts, description, icon, version and GAC/register choice. Each tree
 * node carries a DirectoryItem or FileItem in its Tag. NewPanel scans a newly chosen folder and
 * checks everything. LoadPanel rebuilds the tree from disk and checks only the entries the
 * business facade finds in the project. Both set InstallSourceFolder.Text before loading, because
 * the recursive loaders cut that many characters off each path to get the relative path used in
 * lookups. The text and combo controls are data-bound to the selected FileItem, while the shortcut
 * list is copied into it by hand before the selection moves; the project-related actions cast
 * Parent to PopulateMSIForm, so the control must sit directly on that form.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace PopulateMSI
{
    public partial class DirectoryPanel : System.Windows.Forms.UserControl, IPanelInterface
    {
        /// <summary>
        /// The values are indexes into imagelist, so they must follow the order in which the
        /// constructor adds the two bitmaps.
        /// </summary>
        private enum DirectoryTreeImages { FolderImage = 0, FileImage = 1 }

        private const string ModuleBothText = "Add To GAC or Register Module";
        private const string ModuleGACText = "Add To GAC";
        /// <summary>
        /// Used as the initial text of the label above the GAC/register combo.
        /// </summary>
        private const string ModuleRegisterText = "Register Module";
        private System.Windows.Forms.GroupBox groupBox1;
        private StringDictionary DeletedNodeList = new StringDictionary();
        private System.Windows.Forms.TextBox Version;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ListBox Shortcuts;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button OpenButton;
        private System.Windows.Forms.Label label1;
        public System.Windows.Forms.TreeView DirectoryTree;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label InstallSourceFolder;
        private System.Windows.Forms.Button NewButton;
        /// <summary>
        /// Holds the folder and file bitmaps for DirectoryTree; the tree's ImageList is set to it
        /// in the constructor.
        /// </summary>
        private ImageList imagelist = new ImageList();
        private System.Windows.Forms.ComboBox AddToGacOrRegisterModule;
        private System.Windows.Forms.Button BrowseForIconFile;
        private System.Windows.Forms.TextBox IconFilePath;
        private System.Windows.Forms.Label AddToGacOrRegisterModuleLabel;
        private System.Windows.Forms.ToolTip toolTip1;
        /// <summary>
        /// Set by ValidatePanel when it fails, and returned by GetErrorText.
        /// </summary>
        private string ErrorText;
        private System.Windows.Forms.TextBox Description;
        /// <summary>
        /// The single binding source for the attribute controls; BindControls swaps its DataSource
        /// to whichever file is selected.
        /// </summary>
        private BindingSource fileitemsource = new BindingSource();
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        /// <summary>
        /// Internal rather than private, so code elsewhere in the assembly can reach the wildcard
        /// text.
        /// </summary>
        internal System.Windows.Forms.TextBox Wildcards;
        private System.Windows.Forms.Button CheckNodes;
        private System.Windows.Forms.Button UncheckNodes;

        #region Initialization & Destruction
        public DirectoryPanel()
        {
            InitializeComponent();

            // Setup the tree view
            Bitmap imageicon;
            System.Reflection.Assembly myAssembly = System.Reflection.Assembly.GetExecutingAssembly();
            imageicon = new Bitmap(myAssembly.GetManifestResourceStream("PopulateMSI.Presentation.Images.FolderImage.bmp"));
            // The colour of each bitmap's top-left pixel is treated as transparent. Folder is
            // added first and File second, to match DirectoryTreeImages.
            imagelist.Images.Add(imageicon, imageicon.GetPixel(0, 0));
            imageicon = new Bitmap(myAssembly.GetManifestResourceStream("PopulateMSI.Presentation.Images.FileImage.bmp"));
            imagelist.Images.Add(imageicon, imageicon.GetPixel(0, 0));
            // Check boxes are how files are chosen for the install, and HideSelection false keeps
            // the selected file visible while focus is in the attribute controls.
            DirectoryTree.CheckBoxes = true;
            DirectoryTree.ImageList = imagelist;
            DirectoryTree.HideSelection = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.Description = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.BrowseForIconFile = new System.Windows.Forms.Button();
            this.IconFilePath = new System.Windows.Forms.TextBox();
            this.AddToGacOrRegisterModule = new System.Windows.Forms.ComboBox();
            this.AddToGacOrRegisterModuleLabel = new System.Windows.Forms.Label();
            this.Version = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.Shortcuts = new System.Windows.Forms.ListBox();
            this.label2 = new System.Windows.Forms.Label();
            this.DirectoryTree = new System.Windows.Forms.TreeView();
            this.NewButton = new System.Windows.Forms.Button();
            this.OpenButton = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.InstallSourceFolder = new System.Windows.Forms.Label();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.Wildcards = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.CheckNodes = new System.Windows.Forms.Button();
            this.UncheckNodes = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.Description);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.BrowseForIconFile);
            this.groupBox1.Controls.Add(this.IconFilePath);
            this.groupBox1.Controls.Add(this.AddToGacOrRegisterModule);
            this.groupBox1.Controls.Add(this.AddToGacOrRegisterModuleLabel);
            this.groupBox1.Controls.Add(this.Version);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.Shortcuts);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Location = new System.Drawing.Point(548, 16);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(240, 328);
            this.groupBox1.TabIndex = 17;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "File Attributes";
            // 
            // Description
            // 
            this.Description.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.Description.Enabled = false;
            this.Description.Location = new System.Drawing.Point(8, 152);
            this.Description.Name = "Description";
            this.Description.Size = new System.Drawing.Size(224, 22);
            this.Description.TabIndex = 11;
            this.Description.Text = "";
            this.toolTip1.SetToolTip(this.Description, "Shortcut label (Optional)");
            // 
            // label5
            // 
            this.label5.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label5.Location = new System.Drawing.Point(8, 136);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(104, 16);
            this.label5.TabIndex = 10;
            this.label5.Text = "Description";
            // 
            // BrowseForIconFile
            // 
            this.BrowseForIconFile.Enabled = false;
            this.BrowseForIconFile.Location = new System.Drawing.Point(208, 200);
            this.BrowseForIconFile.Name = "BrowseForIconFile";
            this.BrowseForIconFile.Size = new System.Drawing.Size(24, 22);
            this.BrowseForIconFile.TabIndex = 9;
            this.BrowseForIconFile.Text = "...";
            this.BrowseForIconFile.Click += new System.EventHandler(this.BrowseForIconFile_Click);
            // 
            // IconFilePath
            // 
            this.IconFilePath.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.IconFilePath.Enabled = false;
            this.IconFilePath.Location = new System.Drawing.Point(8, 200);
            this.IconFilePath.Name = "IconFilePath";
            this.IconFilePath.Size = new System.Drawing.Size(200, 22);
            this.IconFilePath.TabIndex = 8;
            this.IconFilePath.Text = "";
            this.toolTip1.SetToolTip(this.IconFilePath, "Set an icon for the selected file");
            // 
            // AddToGacOrRegisterModule
            // 
            this.AddToGacOrRegisterModule.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.AddToGacOrRegisterModule.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.AddToGacOrRegisterModule.Enabled = false;
            this.AddToGacOrRegisterModule.Items.AddRange(new object[] {
            "No",
            "Yes"});
            this.AddToGacOrRegisterModule.Location = new System.Drawing.Point(8, 296);
            this.AddToGacOrRegisterModule.Name = "AddToGacOrRegisterModule";
            this.AddToGacOrRegisterModule.Size = new System.Drawing.Size(224, 24);
            this.AddToGacOrRegisterModule.TabIndex = 7;
            this.toolTip1.SetToolTip(this.AddToGacOrRegisterModule, "Add selected file to GAC or register it");
            this.AddToGacOrRegisterModule.SelectedIndexChanged += new System.EventHandler(this.AddToGacOrRegisterModule_SelectedIndexChanged);
            // 
            // AddToGacOrRegisterModuleLabel
            // 
            this.AddToGacOrRegisterModuleLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.AddToGacOrRegisterModuleLabel.Location = new System.Drawing.Point(8, 280);
            this.AddToGacOrRegisterModuleLabel.Name = "AddToGacOrRegisterModuleLabel";
            this.AddToGacOrRegisterModuleLabel.Size = new System.Drawing.Size(208, 16);
            this.AddToGacOrRegisterModuleLabel.TabIndex = 6;
            this.AddToGacOrRegisterModuleLabel.Text = ModuleRegisterText;
            // 
            // Version
            // 
            this.Version.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.Version.Enabled = false;
            this.Version.Location = new System.Drawing.Point(8, 248);
            this.Version.Name = "Version";
            this.Version.Size = new System.Drawing.Size(224, 22);
            this.Version.TabIndex = 5;
            this.Version.Text = "";
            this.toolTip1.SetToolTip(this.Version, "Set a version number for the selected file (Optional)");
            // 
            // label4
            // 
            this.label4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label4.Location = new System.Drawing.Point(8, 232);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(64, 16);
            this.label4.TabIndex = 4;
            this.label4.Text = "Version";
            // 
            // label3
            // 
            this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label3.Location = new System.Drawing.Point(8, 184);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(64, 16);
            this.label3.TabIndex = 2;
            this.label3.Text = "Icon";
            // 
            // Shortcuts
            // 
            this.Shortcuts.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.Shortcuts.Enabled = false;
            this.Shortcuts.ItemHeight = 16;
            this.Shortcuts.Items.AddRange(new object[] {
            "DesktopFolder",
            "ProgramGroup",
            "ProgramMenuFolder",
            "StartMenuFolder",
            "StartupFolder"});
            this.Shortcuts.Location = new System.Drawing.Point(8, 40);
            this.Shortcuts.Name = "Shortcuts";
            this.Shortcuts.SelectionMode = System.Windows.Forms.SelectionMode.MultiSimple;
            this.Shortcuts.Size = new System.Drawing.Size(224, 84);
            this.Shortcuts.TabIndex = 1;
            this.toolTip1.SetToolTip(this.Shortcuts, "Set shortcuts for the selected file");
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label2.Location = new System.Drawing.Point(8, 24);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(80, 16);
            this.label2.TabIndex = 0;
            this.label2.Text = "Shortcuts";
            // 
            // DirectoryTree
            // 
            this.DirectoryTree.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right)));
            this.DirectoryTree.ImageIndex = -1;
            this.DirectoryTree.Location = new System.Drawing.Point(8, 60);
            this.DirectoryTree.Name = "DirectoryTree";
            this.DirectoryTree.SelectedImageIndex = -1;
            this.DirectoryTree.Size = new System.Drawing.Size(532, 360);
            this.DirectoryTree.TabIndex = 16;
            this.toolTip1.SetToolTip(this.DirectoryTree, "Displays the files to include in the install");
            this.DirectoryTree.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.DirectoryTree_AfterCheck);
            this.DirectoryTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.DirectoryTree_AfterSelect);
            this.DirectoryTree.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.DirectoryTree_BeforeSelect);
            // 
            // NewButton
            // 
            this.NewButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.NewButton.Location = new System.Drawing.Point(12, 432);
            this.NewButton.Name = "NewButton";
            this.NewButton.Size = new System.Drawing.Size(104, 32);
            this.NewButton.TabIndex = 15;
            this.NewButton.Text = "New...";
            this.toolTip1.SetToolTip(this.NewButton, "Start a new install project");
            this.NewButton.Click += new System.EventHandler(this.NewButton_Click);
            // 
            // OpenButton
            // 
            this.OpenButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.OpenButton.Location = new System.Drawing.Point(116, 432);
            this.OpenButton.Name = "OpenButton";
            this.OpenButton.Size = new System.Drawing.Size(104, 32);
            this.OpenButton.TabIndex = 14;
            this.OpenButton.Text = "Open...";
            this.toolTip1.SetToolTip(this.OpenButton, "Open an existing install project");
            this.OpenButton.Click += new System.EventHandler(this.OpenButton_Click);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(136, 16);
            this.label1.TabIndex = 13;
            this.label1.Text = "Install Source Folder:";
            // 
            // InstallSourceFolder
            // 
            this.InstallSourceFolder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right)));
            this.InstallSourceFolder.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((Byte)(0)));
            this.InstallSourceFolder.Location = new System.Drawing.Point(144, 8);
            this.InstallSourceFolder.Name = "InstallSourceFolder";
            this.InstallSourceFolder.Size = new System.Drawing.Size(396, 16);
            this.InstallSourceFolder.TabIndex = 18;
            // 
            // Wildcards
            // 
            this.Wildcards.Location = new System.Drawing.Point(88, 30);
            this.Wildcards.Name = "Wildcards";
            this.Wildcards.Size = new System.Drawing.Size(314, 22);
            this.Wildcards.TabIndex = 20;
            this.Wildcards.Text = "*.*";
            this.toolTip1.SetToolTip(this.Wildcards, "Enter wildcards delimited by a ';' and then click 'Check or Uncheck'");
            this.Wildcards.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Wildcards_KeyDown);
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(8, 32);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(76, 16);
            this.label6.TabIndex = 19;
            this.label6.Text = "Wildcards:";
            // 
            // CheckNodes
            // 
            this.CheckNodes.Location = new System.Drawing.Point(408, 30);
            this.CheckNodes.Name = "CheckNodes";
            this.CheckNodes.Size = new System.Drawing.Size(60, 23);
            this.CheckNodes.TabIndex = 21;
            this.CheckNodes.Text = "Check";
            this.CheckNodes.Click += new System.EventHandler(this.CheckNodes_Click);
            // 
            // UncheckNodes
            // 
            this.UncheckNodes.Location = new System.Drawing.Point(468, 30);
            this.UncheckNodes.Name = "UncheckNodes";
            this.UncheckNodes.Size = new System.Drawing.Size(72, 23);
            this.UncheckNodes.TabIndex = 22;
            this.UncheckNodes.Text = "Uncheck";
            this.UncheckNodes.Click += new System.EventHandler(this.UncheckNodes_Click);
            // 
            // DirectoryPanel
            // 
            this.Controls.Add(this.UncheckNodes);
            this.Controls.Add(this.CheckNodes);
            this.Controls.Add(this.Wildcards);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.InstallSourceFolder);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.DirectoryTree);
            this.Controls.Add(this.NewButton);
            this.Controls.Add(this.OpenButton);
            this.Controls.Add(this.label1);
            this.Name = "DirectoryPanel";
            this.Size = new System.Drawing.Size(804, 472);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
        #endregion Initialization & Destruction

        #region IPanelInterface Implementation
        /// <summary>
        /// Empties the tree, so ValidatePanel fails until New or Open builds a tree again.
        /// </summary>
        public void InitPanel()
        {
            DirectoryTree.Nodes.Clear();
            InstallSourceFolder.Text = "";
            AddToGacOrRegisterModule.SelectedItem = "No";
        }

        public void NewPanel()
        {
            int i;
            // ProjectFilePath is treated here as the folder to scan, not as a file.
            string newFile = ((PopulateMSIForm)Parent).businessfacade.ProjectFilePath;
            TreeNode fnode;
            BusinessFacade.DirectoryItem diritem = new BusinessFacade.DirectoryItem();

            // Splits at the last path separator. For example, "C:\src\app" gives Path "C:\src" and Name
            // "app".
            i = newFile.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
            diritem.Path = newFile.Substring(0, i);
            diritem.Name = newFile.Substring(i + 1);
            diritem.ShortName = Utils.GenerateShortName(newFile);
            // This must be set before LoadTreeNodeSubDirectories runs. With source "C:\src" and
            // subfolder "C:\src\app\bin", the lookup key becomes "\app\bin".
            InstallSourceFolder.Text = diritem.Path;

            fnode = new TreeNode();
            fnode.ImageIndex = (int)DirectoryTreeImages.FolderImage;
            fnode.SelectedImageIndex = (int)DirectoryTreeImages.FolderImage;
            fnode.Text = diritem.Name;
            fnode.Tag = diritem;

            DirectoryTree.Nodes.Add(fnode);
            LoadTreeNodeSubDirectories(fnode, newFile);
            // Checking the root after its subtree is loaded fires AfterCheck, which pushes the
            // check down through every folder and file, so a new project starts with everything
            // included.
            DirectoryTree.Nodes[0].Checked = true;
            DirectoryTree.Nodes[0].Expand();
            DirectoryTree.SelectedNode = DirectoryTree.Nodes[0];

            DirectoryTree.Focus();
        }

        public void LoadPanel()
        {
            string source;
            string dirname;
            TreeNode fnode;
            BusinessFacade.DirectoryItem diritem = new BusinessFacade.DirectoryItem();

            // Wildcards, source path and root name come back from the saved project XML.
            Wildcards.Text  = ((PopulateMSIForm)Parent).businessfacade.QueryXMLNode("/POPULATEMSI/INSTALL/DIRECTORY/WILDCARDS");
            source          = ((PopulateMSIForm)Parent).businessfacade.QueryXMLNode("/POPULATEMSI/INSTALL/DIRECTORY/LOCALPATH");
            dirname         = ((PopulateMSIForm)Parent).businessfacade.QueryXMLNode("/POPULATEMSI/INSTALL/DIRECTORY/NAME");
            InstallSourceFolder.Text = source;

            fnode           = new TreeNode();
            fnode.ImageIndex = (int)DirectoryTreeImages.FolderImage;
            fnode.SelectedImageIndex = (int)DirectoryTreeImages.FolderImage;
            fnode.Text      = dirname;
            fnode.Tag       = diritem;

            // The root is looked up by its name with a leading path separator, the same relative form
            // the subfolders use.
            if (((PopulateMSIForm)Parent).businessfacade.FindDirectory(System.IO.Path.DirectorySeparatorChar + dirname, diritem))
            {
                diritem.Path = ((PopulateMSIForm)Parent).businessfacade.QueryXMLNode("/POPULATEMSI/INSTALL/DIRECTORY/LOCALPATH");
                // The node is checked before any children are loaded, so nothing cascades; each
                // child's state comes from its own lookup.
                fnode.Checked = true;
            }
            DirectoryTree.Nodes.Add(fnode);
            // The subtree is read from disk at Path plus Name, so folders and files that the
            // project does not list appear unchecked.
            LoadTreeNodeSubDirectories(DirectoryTree.Nodes[0], diritem.Path + System.IO.Path.DirectorySeparatorChar + diritem.Name);
            DirectoryTree.Nodes[0].Expand();
            DirectoryTree.SelectedNode = DirectoryTree.Nodes[0];
            DirectoryTree.Focus();
        }

        public void ShowPanel()
        {
        }

        public string GetHeaderText()
        {
            return "Directory Page";
        }

        public string GetDescriptionText()
        {
            return "Specify files to include in the install";
        }

        public string GetErrorText()
        {
            return ErrorText;
        }

        /// <summary>
        /// A tree with at least one node counts as valid; no check states are examined.
        /// </summary>
        public bool ValidatePanel()
        {
            if (DirectoryTree.Nodes.Count == 0)
            {
                ErrorText = "Please click 'New' to start a new project or 'Open' to open an existing project.";
                return false;
            }
            return true;
        }
        #endregion IPanelInterface Implementation

        #region Private Form Methods
        /// <summary>
        /// The controls are bound through fileitemsource, whose DataSource is the selected file, so
        /// that edits are no longer written into the previously selected file: a cleared binding
        /// still writes its control's value on validation, into fileitemsource's current item. A
        /// null fileitem adds no bindings.
        /// </summary>
        private void BindControls(BusinessFacade.FileItem fileitem)
        {
            // Old bindings are cleared first, because a control property cannot take a second
            // binding while one already exists.
            Description.DataBindings.Clear();
            IconFilePath.DataBindings.Clear();
            Version.DataBindings.Clear();
            AddToGacOrRegisterModule.DataBindings.Clear();
            if (fileitem != null)
            {
                fileitemsource.DataSource = fileitem;
                Description.DataBindings.Add("Text", fileitemsource, "Description");
                IconFilePath.DataBindings.Add("Text", fileitemsource, "IconFilePath");
                Version.DataBindings.Add("Text", fileitemsource, "Version");
                AddToGacOrRegisterModule.DataBindings.Add("SelectedItem", fileitemsource, "AddToGacOrRegisterModule");
            }
        }

        private void OpenButton_Click(object sender, System.EventArgs e)
        {
            // If the user declines the unsaved-work prompt, nothing changes.
            if (!((PopulateMSIForm)Parent).CheckForUnsavedProject("The current project has not been completed, do you wish to save your work before opening a new project?"))
                return;

            // The dialog starts from the last project path stored in the user config; an empty
            // result means the dialog was cancelled.
            string filepath = ((PopulateMSIForm)Parent).ShowOpenFileDialog("PopulateMSI Files", "xml", ((PopulateMSIForm)Parent).businessfacade.GetUserConfigItem("ProjectPath"), "");

            if (filepath.Length > 0)
            {
                ((PopulateMSIForm)Parent).Init();
                if (((PopulateMSIForm)Parent).LoadPanels(filepath))
                {
                    ((PopulateMSIForm)Parent).businessfacade.SetUserConfigItem("ProjectPath", filepath);
                    ((PopulateMSIForm)Parent).projectStarted = true;
                }
                else
                {
                    ((PopulateMSIForm)Parent).ShowErrorMsg("An error has occurred loading project file:\n\n" + filepath);
                }
            }
        }

        /// <summary>
        /// Builds the tree depth first. Each folder's subfolders are added, and recursed into,
        /// before its files, so under every node folders come before files.
        /// </summary>
        private void LoadTreeNodeSubDirectories(TreeNode ParentNode, String fullpath)
        {
            string[] directorylist;
            BusinessFacade.DirectoryItem diritem;
            string name;
            string path;
            TreeNode fnode;
            int i;

            directorylist = System.IO.Directory.GetDirectories(fullpath);
            foreach (string nextdir in directorylist)
            {
                i = nextdir.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
                path = nextdir.Substring(0, i);
                // Path is everything before the last separator and name is everything after it.
                // For "C:\src\app\bin", that is "C:\src\app" and "bin".
                name = nextdir.Substring(i + 1);
                diritem = new BusinessFacade.DirectoryItem();
                fnode = new TreeNode();
                fnode.ImageIndex = (int)DirectoryTreeImages.FolderImage;
                fnode.SelectedImageIndex = (int)DirectoryTreeImages.FolderImage;
                fnode.Text = name;
                fnode.Tag = diritem;
                // The lookup key is the path after the source folder prefix, so nextdir must start
                // with InstallSourceFolder.Text.
                if (((PopulateMSIForm)Parent).businessfacade.FindDirectory(nextdir.Substring(InstallSourceFolder.Text.Length), diritem))
                {
                    fnode.Checked = true;
                }
                else
                {
                    // Name and short name are filled in here only when the lookup fails; otherwise
                    // they are left as the lookup leaves them.
                    diritem.Name = name;
                    diritem.ShortName = Utils.GenerateShortName(nextdir);
                }
                // Path always comes from the current disk location, even for a folder found in the
                // project.
                diritem.Path = path;
                ParentNode.Nodes.Add(fnode);

                LoadTreeNodeSubDirectories(fnode, nextdir);
            }
            LoadTreeNodeFiles(ParentNode, fullpath);
        }

        /// <summary>
        /// Adds one node per file directly inside Path, checked when the project already lists that
        /// file.
        /// </summary>
        private void LoadTreeNodeFiles(TreeNode ParentNode, String Path)
        {
            string[] filelist;
            string name;
            BusinessFacade.FileItem fileitem;
            TreeNode filenode;
            int i;

            filelist = System.IO.Directory.GetFiles(Path);
            foreach (string nextfile in filelist)
            {
                i = nextfile.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
                name = nextfile.Substring(i + 1);
                fileitem = new BusinessFacade.FileItem();
                filenode = new TreeNode();
                filenode.ImageIndex = (int)DirectoryTreeImages.FileImage;
                filenode.SelectedImageIndex = (int)DirectoryTreeImages.FileImage;
                filenode.Text = name;
                filenode.Tag = fileitem;
                // FindFile receives the source folder and the file's path relative to it.
                if (((PopulateMSIForm)Parent).businessfacade.FindFile(InstallSourceFolder.Text, nextfile.Substring(InstallSourceFolder.Text.Length), fileitem))
                {
                    filenode.Checked = true;
                }
                else
                {
                    fileitem.Name = name;
                    fileitem.ShortName = Utils.GenerateShortName(nextfile);
                    // The component name is built from the containing folder, not from the file,
                    // so all files in one folder get it from the same path.
                    fileitem.Component = Utils.BuildComponentNameFromPath(Path);
                }
                ParentNode.Nodes.Add(filenode);
            }
        }

        /// <summary>
        /// The shortcut list is not data-bound, so its selection is copied into the selected
        /// FileItem here. With DesktopFolder and StartupFolder selected, Shortcuts becomes a
        /// two-element array in list order.
        /// </summary>
        private void UpdateBindings()
        {
            BusinessFacade.FileItem fileitem;

            if (DirectoryTree.SelectedNode == null)
                return;

            if (DirectoryTree.SelectedNode.Tag is BusinessFacade.FileItem)
            {
                int i = 0;

                fileitem = (BusinessFacade.FileItem)DirectoryTree.SelectedNode.Tag;
                // A new array replaces the old one. With no selection it is empty rather than
                // null, which AfterSelect's loop relies on.
                fileitem.Shortcuts = new string[Shortcuts.SelectedItems.Count];
                foreach (String item in Shortcuts.SelectedItems)
                {
                    fileitem.Shortcuts[i++] = item;
                }
            }
        }
        #endregion private Form Methods

        #region Event Handlers
        private void NewButton_Click(object sender, System.EventArgs e)
        {
            if (!((PopulateMSIForm)Parent).CheckForUnsavedProject("The current project has not been completed, do you wish to save your work before starting a new project?"))
                return;

            // The chosen folder becomes the install source folder of the new project.
            FolderBrowserDialog dlg = new FolderBrowserDialog();
            dlg.Description = "Select the folder containing the files to be build into the install project";
            DialogResult result = dlg.ShowDialog();
            if (result == DialogResult.OK)
            {
                ((PopulateMSIForm)Parent).Init();
                ((PopulateMSIForm)Parent).businessfacade.SetProjectFilePath(dlg.SelectedPath);
                ((PopulateMSIForm)Parent).InitNewPanels();
                ((PopulateMSIForm)Parent).businessfacade.SetUserConfigItem("ProjectPath", dlg.SelectedPath);
                ((PopulateMSIForm)Parent).projectStarted = true;
            }
        }

        private void DirectoryTree_AfterCheck(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            // Setting a child's Checked fires AfterCheck for that child too, so the state spreads
            // through the whole subtree.
            foreach (TreeNode childnode in e.Node.Nodes)
            {
                childnode.Checked = e.Node.Checked;
            }
            // The handler is detached while the unchecked folders above are checked. Otherwise each
            // folder's AfterCheck would push the check down to all of its other children.
            if (e.Node.Checked && e.Node.Parent != null && !e.Node.Parent.Checked)
            {
                DirectoryTree.AfterCheck -= new TreeViewEventHandler(DirectoryTree_AfterCheck);
                // Walks up only until the first ancestor that is already checked. Unchecking never
                // changes ancestors.
                for (TreeNode parent = e.Node.Parent; parent != null && !parent.Checked; parent = parent.Parent)
                    parent.Checked = true;
                DirectoryTree.AfterCheck += new TreeViewEventHandler(DirectoryTree_AfterCheck);
            }
        }

        private void DirectoryTree_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            // The attribute controls are reset first, so a folder selection shows empty fields.
            Shortcuts.ClearSelected();
            Description.Clear();
            IconFilePath.Clear();
            Version.Clear();
            AddToGacOrRegisterModule.SelectedItem = "No";

            if (e.Node.Tag is BusinessFacade.FileItem)
            {
                BusinessFacade.FileItem fileitem = (BusinessFacade.FileItem)e.Node.Tag;
                // In this multi-select list, each assignment adds one more selected item to the
                // selection cleared above.
                foreach (String shortcut in fileitem.Shortcuts)
                {
                    Shortcuts.SelectedItem = shortcut;
                }

                BindControls(fileitem);

                Shortcuts.Enabled = true;
                Description.Enabled = true;
                IconFilePath.Enabled = true;
                BrowseForIconFile.Enabled = true;
                Version.Enabled = true;
                AddToGacOrRegisterModule.Enabled = true;
            }
            else
            {
                Shortcuts.Enabled = false;
                Description.Enabled = false;
                IconFilePath.Enabled = false;
                BrowseForIconFile.Enabled = false;
                Version.Enabled = false;
                AddToGacOrRegisterModule.Enabled = false;

                // For folders, the GAC/register label and combo are forced visible, though
                // disabled.
                AddToGacOrRegisterModuleLabel.Visible = true;
                AddToGacOrRegisterModule.Visible = true;
            }
        }

        private void BrowseForIconFile_Click(object sender, System.EventArgs e)
        {
            string filepath = ((PopulateMSIForm)Parent).ShowOpenFileDialog("Icon Files", "ico", ((PopulateMSIForm)Parent).businessfacade.GetUserConfigItem("IconFilePath"), "");
            if (filepath.Length > 0)
            {
                // Focusing the box and then the tree validates it, so its binding writes the new
                // path into the selected FileItem right away. The folder is remembered for the
                // next browse.
                IconFilePath.Focus();
                IconFilePath.Text = filepath;
                DirectoryTree.Focus();
                ((PopulateMSIForm)Parent).businessfacade.SetUserConfigItem("IconFilePath", filepath);
            }
        }

        private void AddToGacOrRegisterModule_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Moving focus off the combo validates it, so its binding stores the choice in the
            // selected FileItem at once.
            DirectoryTree.Focus();
        }

        private void DirectoryTree_BeforeSelect(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
        {
            // BeforeSelect runs while SelectedNode is still the old node, so the shortcuts are
            // saved to the file being left.
            UpdateBindings();
        }

        /// <summary>
        /// Sets the nodes under treenode. Each file name is tested against the wildcards as
        /// regular expressions, and the first match sets it to check. Checking starts from scratch,
        /// so a file matching none ends unchecked; unchecking leaves it as it was. A folder is
        /// checked when anything beneath it is checked. Returns whether any direct child ended
        /// checked.
        /// </summary>
        private bool FilterCheckNode(TreeNode treenode, bool check, string[] wildcards)
        {
            if (treenode == null)
                return false;

            bool retcontainschecks = false;
            string filename;
            foreach (TreeNode node in treenode.Nodes)
            {
                // In check mode each node is first cleared, so only matches end checked. In
                // uncheck mode, nodes keep their state unless a pattern matches.
                if (check)
                    node.Checked = false;
                if (node.Tag is BusinessFacade.DirectoryItem)
                    node.Checked = FilterCheckNode(node, check, wildcards);
                if (node.Tag is BusinessFacade.FileItem)
                {
                    BusinessFacade.FileItem fileitem = (BusinessFacade.FileItem)node.Tag;
                    filename = fileitem.Name;

                    for (int i=0; i < wildcards.Length; i++)
                    {
                        // With "*.dll;*.exe", "App.EXE" fails the first pattern and matches the
                        // second, case-insensitively. "readme.txt" matches neither and keeps the
                        // state set above.
                        if (System.Text.RegularExpressions.Regex.Match(filename, wildcards[i]).Success)
                        {
                            node.Checked = check;
                            break;
                        }
                    }
                }
                if (node.Checked)
                    retcontainschecks = true;
            }
            return retcontainschecks;
        }

        /// <summary>
        /// The wildcards of the box, delimited by ';', each as an anchored regular expression that
        /// ignores case: "*.txt" gives "(?i)^.*\.txt$".
        /// </summary>
        private string[] GetWildcards()
        {
            // Blank entries between semicolons are dropped. An empty box yields no patterns, so
            // Check unchecks every file and Uncheck leaves files as they were.
            string[] wildcards = Wildcards.Text.Split(new char[] {';'}, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < wildcards.Length; i++)
            {
                // Escape turns '*' into "\*" and '?' into "\?", which are then replaced by ".*"
                // and ".". So "a?.log" gives "(?i)^a.\.log$".
                wildcards[i] = "(?i)^" + Regex.Escape(wildcards[i].Trim()).Replace("\\*", ".*").Replace("\\?", ".") + "$";
            }
            return wildcards;
        }

        private void CheckNodes_Click(object sender, System.EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;
            // The cascade handler is detached so FilterCheckNode's own assignments neither spread
            // down nor up. The root's check is left as it was, since only its children are
            // processed.
            DirectoryTree.AfterCheck -= new TreeViewEventHandler(DirectoryTree_AfterCheck);
            if (DirectoryTree.Nodes.Count > 0)
            {
                FilterCheckNode(DirectoryTree.Nodes[0], true, GetWildcards());
            }
            DirectoryTree.AfterCheck += new TreeViewEventHandler(DirectoryTree_AfterCheck);
            this.Cursor = Cursors.Default;
        }

        private void UncheckNodes_Click(object sender, System.EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;
            // Same detach and restore as for Check, so only matching files are cleared and folder
            // states are recomputed from what remains checked.
            DirectoryTree.AfterCheck -= new TreeViewEventHandler(DirectoryTree_AfterCheck);
            if (DirectoryTree.Nodes.Count > 0)
            {
                FilterCheckNode(DirectoryTree.Nodes[0], false, GetWildcards());
            }
            DirectoryTree.AfterCheck += new TreeViewEventHandler(DirectoryTree_AfterCheck);
            this.Cursor = Cursors.Default;
        }

        private void Wildcards_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter in the wildcard box acts as a click on Check.
            if (e.KeyCode == Keys.Enter)
                CheckNodes.PerformClick();
        }
        #endregion Event Handlers
    }
}
