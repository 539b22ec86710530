/*
 * Computes the output paths from the chosen folder and the header page's project name. The
 * read-only project file box is rebuilt whenever the folder text changes, and again when the page
 * is shown. ValidatePanel only accepts a folder that exists, and every path helper reaches the
 * header page through the parent PopulateMSIForm.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace PopulateMSI
{
	/// <summary>
	/// Wizard page for the output folder. The project file, the installer package and the build
	/// log are written there, each named after the project.
	/// </summary>
	public class OutputFilePanel : System.Windows.Forms.UserControl, IPanelInterface
	{
		private System.Windows.Forms.Label label1;
		public System.Windows.Forms.TextBox OutputFilePath;
		private System.Windows.Forms.Button BrowseOutputFilePath;
		private System.Windows.Forms.Label label2;
		public System.Windows.Forms.TextBox ProjectFilePath;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Set by ValidatePanel and returned by GetErrorText; it stays null until ValidatePanel
		/// first runs.
		/// </summary>
		private string ErrorText;

		public OutputFilePanel()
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
			this.components = new System.ComponentModel.Container();
			this.label1 = new System.Windows.Forms.Label();
			this.OutputFilePath = new System.Windows.Forms.TextBox();
			this.BrowseOutputFilePath = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.ProjectFilePath = new System.Windows.Forms.TextBox();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(160, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "Output Folder";
			// 
			// OutputFilePath
			// 
			this.OutputFilePath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.OutputFilePath.Location = new System.Drawing.Point(8, 24);
			this.OutputFilePath.Name = "OutputFilePath";
			this.OutputFilePath.Size = new System.Drawing.Size(760, 22);
			this.OutputFilePath.TabIndex = 1;
			this.OutputFilePath.Text = "";
			this.toolTip1.SetToolTip(this.OutputFilePath, "The folder the installer package is built in");
			this.OutputFilePath.TextChanged += new System.EventHandler(this.OutputFilePath_TextChanged);
			// 
			// BrowseOutputFilePath
			// 
			this.BrowseOutputFilePath.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.BrowseOutputFilePath.Location = new System.Drawing.Point(768, 24);
			this.BrowseOutputFilePath.Name = "BrowseOutputFilePath";
			this.BrowseOutputFilePath.Size = new System.Drawing.Size(24, 22);
			this.BrowseOutputFilePath.TabIndex = 2;
			this.BrowseOutputFilePath.Text = "...";
			this.BrowseOutputFilePath.Click += new System.EventHandler(this.BrowseOutputFilePath_Click);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 56);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(160, 16);
			this.label2.TabIndex = 3;
			this.label2.Text = "Project File";
			// 
			// ProjectFilePath
			// 
			this.ProjectFilePath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.ProjectFilePath.Location = new System.Drawing.Point(8, 72);
			this.ProjectFilePath.Name = "ProjectFilePath";
			this.ProjectFilePath.ReadOnly = true;
			this.ProjectFilePath.Size = new System.Drawing.Size(784, 22);
			this.ProjectFilePath.TabIndex = 4;
			this.ProjectFilePath.Text = "";
			this.toolTip1.SetToolTip(this.ProjectFilePath, "The install project file saved with the build");
			// 
			// OutputFilePanel
			// 
			this.Controls.Add(this.ProjectFilePath);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.BrowseOutputFilePath);
			this.Controls.Add(this.OutputFilePath);
			this.Controls.Add(this.label1);
			this.Name = "OutputFilePanel";
			this.Size = new System.Drawing.Size(800, 456);
			this.ResumeLayout(false);

		}
		#endregion

		#region IPanelInterface Implementation
		public void InitPanel()
		{
			// Changing Text raises TextChanged, which also refreshes the project file box once the
			// panel has a parent.
			OutputFilePath.Text = "";
		}

		/// <summary>
		/// A new project is built beside its source folder.
		/// </summary>
		public void NewPanel()
		{
			// For "C:\src\MyApp" this gives "C:\src"; a root such as "C:\" gives null, which the
			// text box shows as "".
			OutputFilePath.Text = Path.GetDirectoryName(((PopulateMSIForm)Parent).businessfacade.ProjectFilePath);
		}

		/// <summary>
		/// An opened project is built where its project file is, which LoadPanels has just stored
		/// as ProjectPath.
		/// </summary>
		public void LoadPanel()
		{
			// This is "" when no ProjectPath has been stored, and ValidatePanel then rejects the
			// page.
			OutputFilePath.Text = ((PopulateMSIForm)Parent).businessfacade.GetUserConfigItem("ProjectPath");
		}

		/// <summary>
		/// The project name may have changed since the folder was set, so the project file path
		/// is made again; Next on this page builds.
		/// </summary>
		public void ShowPanel()
		{
			OutputFilePath_TextChanged(this, EventArgs.Empty);
			((PopulateMSIForm)Parent).NextButton.Text = "&Build";
		}

		public string GetHeaderText()
		{
			return "Output File Page";
		}

		public string GetDescriptionText()
		{
			return "Specify the folder the installer package is built in";
		}

		public string GetErrorText()
		{
			return ErrorText;
		}

		public bool ValidatePanel()
		{
			ErrorText = "";
			// Directory.Exists returns false, rather than throwing, for an empty or malformed
			// path.
			if (!Directory.Exists(GetOutputFilePath()))
			{
				ErrorText = "Invalid path specified:\n\n" + GetOutputFilePath();
				return false;
			}
			return true;
		}
		#endregion

		public string GetOutputFilePath()
		{
			return OutputFilePath.Text;
		}

		public string GetMsiFilePath()
		{
			return GetOutputFilePath(".msi");
		}

		public string GetLogFilePath()
		{
			return GetOutputFilePath(".log");
		}

		/// <summary>
		/// For folder "C:\out", project name "MyApp" and ".msi", the result is "C:\out\MyApp.msi".
		/// An empty folder gives just "MyApp.msi", and an empty name gives "C:\out\.msi".
		/// </summary>
		private string GetOutputFilePath(string extension)
		{
			return Path.Combine(GetOutputFilePath(), ((PopulateMSIForm)Parent).headerpanel.GetProjectName() + extension);
		}

		private void OutputFilePath_TextChanged(object sender, System.EventArgs e)
		{
			// Without a parent, the header page cannot be reached, so the path is left as it is
			// until ShowPanel rebuilds it.
			if (Parent != null)
			{
				ProjectFilePath.Text = GetOutputFilePath(".xml");
			}
		}

		private void BrowseOutputFilePath_Click(object sender, System.EventArgs e)
		{
			FolderBrowserDialog dlg = new FolderBrowserDialog();
			dlg.Description = "Select the folder the installer package is built in";
			// Starting the dialog at the current text opens it on the chosen folder; an empty text
			// leaves the dialog at its default.
			dlg.SelectedPath = OutputFilePath.Text;
			if (dlg.ShowDialog() == DialogResult.OK)
			{
				OutputFilePath.Text = dlg.SelectedPath;
			}
		}
	}
}
