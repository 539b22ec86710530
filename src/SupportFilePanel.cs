/*
 * A wizard page that collects the support files an installer needs: a registry file, an RTF
 * license file, an EXE to run at the end of install with its parameters, and a list of merge
 * modules. The hidden text boxes and the hidden icon list hold values that travel with those
 * files. LoadPanel fills the fields from the parent PopulateMSIForm's businessfacade, and
 * InitPanel must clear them first. ValidatePanel then checks the chosen paths and fills in any
 * blank short names. The browse buttons pick files through the parent form's open dialog and store
 * each choice in the user configuration.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

namespace PopulateMSI
{
	public class SupportFilePanel : System.Windows.Forms.UserControl, IPanelInterface
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label6;
		public System.Windows.Forms.TextBox RegistryFile;
		public System.Windows.Forms.TextBox LicenseFile;
		public System.Windows.Forms.ListBox MergeModuleList;
		private System.Windows.Forms.Label label3;
		public System.Windows.Forms.TextBox LaunchExeParameters;
		public System.Windows.Forms.TextBox LaunchExe;
		private System.Windows.Forms.Button BrowseLaunchExe;
		private System.Windows.Forms.Button BrowseLicenseFile;
		private System.Windows.Forms.Button BrowseRegistryFile;
		private System.Windows.Forms.Button BrowseMergeModuleList;
		private System.Windows.Forms.Button DeleteMergeModule;
		public System.Windows.Forms.ListBox IconFiles;
		/// <summary>
		/// These three text boxes and the one below are never shown (Visible is false); they only
		/// carry each file's short name and the registry file's component between loading and
		/// validation.
		/// </summary>
		public System.Windows.Forms.TextBox RegistryFileShortName;
		public System.Windows.Forms.TextBox RegistryFileComponent;
		public System.Windows.Forms.TextBox LicenseFileShortName;
		public System.Windows.Forms.TextBox LaunchExeShortName;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Set only by DoesFileExist when a path is missing, and null until that first happens;
		/// GetErrorText returns it after ValidatePanel fails.
		/// </summary>
		private string errorText;
	
		public SupportFilePanel()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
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
			this.RegistryFile = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.LicenseFile = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.LaunchExe = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.MergeModuleList = new System.Windows.Forms.ListBox();
			this.label6 = new System.Windows.Forms.Label();
			this.LaunchExeParameters = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.BrowseLaunchExe = new System.Windows.Forms.Button();
			this.BrowseLicenseFile = new System.Windows.Forms.Button();
			this.BrowseRegistryFile = new System.Windows.Forms.Button();
			this.BrowseMergeModuleList = new System.Windows.Forms.Button();
			this.DeleteMergeModule = new System.Windows.Forms.Button();
			this.IconFiles = new System.Windows.Forms.ListBox();
			this.RegistryFileShortName = new System.Windows.Forms.TextBox();
			this.RegistryFileComponent = new System.Windows.Forms.TextBox();
			this.LicenseFileShortName = new System.Windows.Forms.TextBox();
			this.LaunchExeShortName = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// RegistryFile
			// 
			this.RegistryFile.Location = new System.Drawing.Point(8, 24);
			this.RegistryFile.Name = "RegistryFile";
			this.RegistryFile.Size = new System.Drawing.Size(352, 22);
			this.RegistryFile.TabIndex = 3;
			this.RegistryFile.Text = "";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(144, 16);
			this.label1.TabIndex = 2;
			this.label1.Text = "Registry Filename";
			// 
			// LicenseFile
			// 
			this.LicenseFile.Location = new System.Drawing.Point(8, 72);
			this.LicenseFile.Name = "LicenseFile";
			this.LicenseFile.Size = new System.Drawing.Size(352, 22);
			this.LicenseFile.TabIndex = 5;
			this.LicenseFile.Text = "";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 56);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(192, 16);
			this.label2.TabIndex = 4;
			this.label2.Text = "License Filename (RTF)";
			// 
			// LaunchExe
			// 
			this.LaunchExe.Location = new System.Drawing.Point(8, 120);
			this.LaunchExe.Name = "LaunchExe";
			this.LaunchExe.Size = new System.Drawing.Size(352, 22);
			this.LaunchExe.TabIndex = 9;
			this.LaunchExe.Text = "";
			this.LaunchExe.TextChanged += new System.EventHandler(this.LaunchExe_TextChanged);
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(8, 104);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(208, 16);
			this.label4.TabIndex = 8;
			this.label4.Text = "Launch EXE at end of install";
			// 
			// MergeModuleList
			// 
			this.MergeModuleList.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) 
				| AnchorStyles.Left)));
			this.MergeModuleList.ItemHeight = 16;
			this.MergeModuleList.Location = new System.Drawing.Point(8, 168);
			this.MergeModuleList.Name = "MergeModuleList";
			this.MergeModuleList.Size = new System.Drawing.Size(352, 180);
			this.MergeModuleList.TabIndex = 13;
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(8, 152);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(144, 16);
			this.label6.TabIndex = 12;
			this.label6.Text = "Merge Modules";
			// 
			// LaunchExeParameters
			// 
			this.LaunchExeParameters.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Right) 
				| AnchorStyles.Left)));
			this.LaunchExeParameters.Enabled = false;
			this.LaunchExeParameters.Location = new System.Drawing.Point(400, 120);
			this.LaunchExeParameters.Name = "LaunchExeParameters";
			this.LaunchExeParameters.Size = new System.Drawing.Size(312, 22);
			this.LaunchExeParameters.TabIndex = 14;
			this.LaunchExeParameters.Text = "";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(400, 104);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(208, 16);
			this.label3.TabIndex = 15;
			this.label3.Text = "Launch EXE Parameters";
			// 
			// BrowseLaunchExe
			// 
			this.BrowseLaunchExe.Location = new System.Drawing.Point(360, 120);
			this.BrowseLaunchExe.Name = "BrowseLaunchExe";
			this.BrowseLaunchExe.Size = new System.Drawing.Size(24, 22);
			this.BrowseLaunchExe.TabIndex = 16;
			this.BrowseLaunchExe.Text = "...";
			this.BrowseLaunchExe.Click += new System.EventHandler(this.BrowseLaunchExe_Click);
			// 
			// BrowseLicenseFile
			// 
			this.BrowseLicenseFile.Location = new System.Drawing.Point(360, 72);
			this.BrowseLicenseFile.Name = "BrowseLicenseFile";
			this.BrowseLicenseFile.Size = new System.Drawing.Size(24, 22);
			this.BrowseLicenseFile.TabIndex = 17;
			this.BrowseLicenseFile.Text = "...";
			this.BrowseLicenseFile.Click += new System.EventHandler(this.BrowseLicenseFile_Click);
			// 
			// BrowseRegistryFile
			// 
			this.BrowseRegistryFile.Location = new System.Drawing.Point(360, 24);
			this.BrowseRegistryFile.Name = "BrowseRegistryFile";
			this.BrowseRegistryFile.Size = new System.Drawing.Size(24, 22);
			this.BrowseRegistryFile.TabIndex = 18;
			this.BrowseRegistryFile.Text = "...";
			this.BrowseRegistryFile.Click += new System.EventHandler(this.BrowseRegistryFile_Click);
			// 
			// BrowseMergeModuleList
			// 
			this.BrowseMergeModuleList.Location = new System.Drawing.Point(360, 168);
			this.BrowseMergeModuleList.Name = "BrowseMergeModuleList";
			this.BrowseMergeModuleList.Size = new System.Drawing.Size(24, 22);
			this.BrowseMergeModuleList.TabIndex = 20;
			this.BrowseMergeModuleList.Text = "...";
			this.BrowseMergeModuleList.Click += new System.EventHandler(this.BrowseMergeModuleList_Click);
			// 
			// DeleteMergeModule
			// 
			this.DeleteMergeModule.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.DeleteMergeModule.ForeColor = System.Drawing.Color.Red;
			this.DeleteMergeModule.Location = new System.Drawing.Point(384, 168);
			this.DeleteMergeModule.Name = "DeleteMergeModule";
			this.DeleteMergeModule.Size = new System.Drawing.Size(24, 22);
			this.DeleteMergeModule.TabIndex = 22;
			this.DeleteMergeModule.Text = "X";
			this.DeleteMergeModule.Click += new System.EventHandler(this.DeleteMergeModule_Click);
			// 
			// IconFiles
			// 
			this.IconFiles.ItemHeight = 16;
			this.IconFiles.Location = new System.Drawing.Point(496, 208);
			this.IconFiles.Name = "IconFiles";
			this.IconFiles.Size = new System.Drawing.Size(120, 84);
			this.IconFiles.TabIndex = 23;
			this.IconFiles.Visible = false;
			// 
			// RegistryFileShortName
			// 
			this.RegistryFileShortName.Location = new System.Drawing.Point(232, 0);
			this.RegistryFileShortName.Name = "RegistryFileShortName";
			this.RegistryFileShortName.Size = new System.Drawing.Size(64, 22);
			this.RegistryFileShortName.TabIndex = 24;
			this.RegistryFileShortName.Text = "";
			this.RegistryFileShortName.Visible = false;
			// 
			// RegistryFileComponent
			// 
			this.RegistryFileComponent.Location = new System.Drawing.Point(304, 0);
			this.RegistryFileComponent.Name = "RegistryFileComponent";
			this.RegistryFileComponent.Size = new System.Drawing.Size(64, 22);
			this.RegistryFileComponent.TabIndex = 25;
			this.RegistryFileComponent.Text = "";
			this.RegistryFileComponent.Visible = false;
			// 
			// LicenseFileShortName
			// 
			this.LicenseFileShortName.Location = new System.Drawing.Point(232, 48);
			this.LicenseFileShortName.Name = "LicenseFileShortName";
			this.LicenseFileShortName.Size = new System.Drawing.Size(64, 22);
			this.LicenseFileShortName.TabIndex = 26;
			this.LicenseFileShortName.Text = "";
			this.LicenseFileShortName.Visible = false;
			// 
			// LaunchExeShortName
			// 
			this.LaunchExeShortName.Location = new System.Drawing.Point(232, 96);
			this.LaunchExeShortName.Name = "LaunchExeShortName";
			this.LaunchExeShortName.Size = new System.Drawing.Size(64, 22);
			this.LaunchExeShortName.TabIndex = 27;
			this.LaunchExeShortName.Text = "";
			this.LaunchExeShortName.Visible = false;
			// 
			// SupportFilePanel
			// 
			this.Controls.Add(this.LaunchExeShortName);
			this.Controls.Add(this.LicenseFileShortName);
			this.Controls.Add(this.RegistryFileComponent);
			this.Controls.Add(this.RegistryFileShortName);
			this.Controls.Add(this.IconFiles);
			this.Controls.Add(this.DeleteMergeModule);
			this.Controls.Add(this.BrowseMergeModuleList);
			this.Controls.Add(this.BrowseRegistryFile);
			this.Controls.Add(this.BrowseLicenseFile);
			this.Controls.Add(this.BrowseLaunchExe);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.LaunchExeParameters);
			this.Controls.Add(this.MergeModuleList);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.LaunchExe);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.LicenseFile);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.RegistryFile);
			this.Controls.Add(this.label1);
			this.Name = "SupportFilePanel";
			this.Size = new System.Drawing.Size(720, 360);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Resets every field, the hidden ones included, and empties both lists. Setting LaunchExe
		/// to empty also fires LaunchExe_TextChanged, which disables the parameters box.
		/// </summary>
		public void InitPanel()
		{
			RegistryFile.Text = "";
			RegistryFileShortName.Text = "";
			RegistryFileComponent.Text = "";
			LicenseFile.Text = "";
			LicenseFileShortName.Text = "";
			LaunchExe.Text = "";
			LaunchExeShortName.Text = "";
			LaunchExeParameters.Text = "";
			MergeModuleList.Items.Clear();
			IconFiles.Items.Clear();
		}


		/// <summary>
		/// NewPanel and ShowPanel have no work to do on this page.
		/// </summary>
		public void NewPanel()
		{
		}


		/// <summary>
		/// Casts Parent to PopulateMSIForm, so the cast throws if the panel sits in any other
		/// container. Each path is rebuilt from its LOCALPATH and NAME nodes, e.g. "C:\setup" and
		/// "app.reg" give "C:\setup\app.reg" on Windows.
		/// </summary>
		public void LoadPanel()
		{
			string szPath;
			string szFileName;
			int iNumEntries;
			int i;
			string qname;
			string szTemp;

			// Init the panel
			PopulateMSIForm pmsiForm = (PopulateMSIForm)Parent;

			// Fill in the registry file
			szTemp = pmsiForm.businessfacade.QueryXMLNode("/POPULATEMSI/SUPPORTFILES/REGFILE/NAME");
			// A missing NAME node leaves the fields untouched, so this relies on InitPanel having
			// cleared them first. The stored path is split into LOCALPATH and NAME and is rejoined
			// here with the path separator.
			if (szTemp.Length > 0)
			{
				RegistryFile.Text = pmsiForm.businessfacade.QueryXMLNode("/POPULATEMSI/SUPPORTFILES/REGFILE/LOCALPATH");
				RegistryFile.Text += Path.DirectorySeparatorChar;
				RegistryFile.Text += szTemp;
				RegistryFileShortName.Text = pmsiForm.businessfacade.QueryXMLNode("/POPULATEMSI/SUPPORTFILES/REGFILE/SHORTNAME");
				RegistryFileComponent.Text = pmsiForm.businessfacade.QueryXMLNode("/POPULATEMSI/SUPPORTFILES/REGFILE/COMPONENT");
			}

			// Fill in the license file
			szTemp = pmsiForm.businessfacade.QueryXMLNode("/POPULATEMSI/SUPPORTFILES/LICENSEFILE/NAME");
			if (szTemp.Length > 0)
			{
				LicenseFile.Text = pmsiForm.businessfacade.QueryXMLNode("/POPULATEMSI/SUPPORTFILES/LICENSEFILE/LOCALPATH");
				LicenseFile.Text += Path.DirectorySeparatorChar;
				LicenseFile.Text += szTemp;
				LicenseFileShortName.Text = pmsiForm.businessfacade.QueryXMLNode("/POPULATEMSI/SUPPORTFILES/LICENSEFILE/SHORTNAME");
			}

			// Fill in the launch file
			szTemp = pmsiForm.businessfacade.QueryXMLNode("/POPULATEMSI/SUPPORTFILES/LAUNCHEXE/NAME");
			if (szTemp.Length > 0)
			{
				LaunchExe.Text = pmsiForm.businessfacade.QueryXMLNode("/POPULATEMSI/SUPPORTFILES/LAUNCHEXE/LOCALPATH");
				LaunchExe.Text += Path.DirectorySeparatorChar;
				LaunchExe.Text += szTemp;
				LaunchExeShortName.Text = pmsiForm.businessfacade.QueryXMLNode("/POPULATEMSI/SUPPORTFILES/LAUNCHEXE/SHORTNAME");
				LaunchExeParameters.Text = pmsiForm.businessfacade.QueryXMLNode("/POPULATEMSI/SUPPORTFILES/LAUNCHEXE/PARAMETERS");
			}

			qname = "/POPULATEMSI/SUPPORTFILES/MERGEMODULE";
			iNumEntries = pmsiForm.businessfacade.QueryXMLNodeCount(qname);
			// Node positions in the query are 1-based, so loop index 0 asks for MERGEMODULE[1].
			// Unlike the single files, merge modules have no NAME check, so every counted entry is
			// added.
			for (i=0; i<iNumEntries; i++)
			{
				szTemp = string.Format("[{0}]", i + 1);

				szPath = pmsiForm.businessfacade.QueryXMLNode(qname + szTemp + "/LOCALPATH");
				szFileName = pmsiForm.businessfacade.QueryXMLNode(qname + szTemp + "/NAME");
				MergeModuleList.Items.Add(szPath + Path.DirectorySeparatorChar + szFileName);
			}
		}

		public void ShowPanel()
		{
		}

		public string GetHeaderText()
		{
			return "Support File Page";
		}

		public string GetDescriptionText()
		{
			return "Support files are needed by the installer during the install";
		}

		public string GetErrorText()
		{
			return errorText;
		}

		/// <summary>
		/// A blank path passes. Because of the short-circuit, checking stops at the first missing
		/// file, so only that file's message is kept in errorText.
		/// </summary>
		public bool ValidatePanel() 
		{
			if (!DoesFileExist(RegistryFile.Text) ||
					!DoesFileExist(LicenseFile.Text) ||
					!DoesFileExist(LaunchExe.Text))
			{
				return false;
			}

			// Short names are generated only when blank, so a name loaded by LoadPanel is kept.
			// The browse handlers clear it, which makes a newly chosen file get a fresh one. A
			// blank path still reaches GenerateShortName here.
			if (RegistryFileShortName.Text.Length == 0)
			{
				RegistryFileShortName.Text = Utils.GenerateShortName(RegistryFile.Text);
			}
			if (LicenseFileShortName.Text.Length == 0)
			{
				LicenseFileShortName.Text = Utils.GenerateShortName(LicenseFile.Text);
			}
			if (LaunchExeShortName.Text.Length == 0)
			{
				LaunchExeShortName.Text = Utils.GenerateShortName(LaunchExe.Text);
			}

			return true;
		}

		/// <summary>
		/// Returns true for an empty string without touching the file system. Otherwise it returns
		/// whether FileInfo finds a file at that path, and records the path in errorText when it
		/// does not.
		/// </summary>
		private bool DoesFileExist(string filePath) 
		{
			if (filePath.Length == 0)
			{
				return true;
			}
			FileInfo info = new FileInfo(filePath);
			if (!info.Exists)
			{
				errorText = "Invalid path specified:\n\n" + filePath;
			}
			return info.Exists;
		}

		private void BrowseRegistryFile_Click(object sender, System.EventArgs e)
		{
			string szFileName = ((PopulateMSIForm)Parent).ShowOpenFileDialog("Registry Files", "reg", ((PopulateMSIForm)Parent).businessfacade.GetUserConfigItem("RegistryFilePath"), "");
			if (szFileName.Length > 0)
			{
				// The chosen file becomes the starting location for the next dialog of this kind.
				// Its short name is cleared, so validation generates it for the new file.
				RegistryFile.Text = szFileName;
				RegistryFileShortName.Text = "";
				((PopulateMSIForm)Parent).businessfacade.SetUserConfigItem("RegistryFilePath", szFileName);
			}
		}

		private void BrowseLicenseFile_Click(object sender, System.EventArgs e)
		{
			string szFileName = ((PopulateMSIForm)Parent).ShowOpenFileDialog("License Files", "rtf", ((PopulateMSIForm)Parent).businessfacade.GetUserConfigItem("LicenseFilePath"), "");
			if (szFileName.Length > 0)
			{
				LicenseFile.Text = szFileName;
				LicenseFileShortName.Text = "";
				((PopulateMSIForm)Parent).businessfacade.SetUserConfigItem("LicenseFilePath", szFileName);
			}
		}

		private void BrowseLaunchExe_Click(object sender, System.EventArgs e)
		{
			string szFileName = ((PopulateMSIForm)Parent).ShowOpenFileDialog("EXE Files", "exe", ((PopulateMSIForm)Parent).businessfacade.GetUserConfigItem("LaunchExePath"), "");
			if (szFileName.Length > 0)
			{
				LaunchExe.Text = szFileName;
				LaunchExeShortName.Text = "";
				((PopulateMSIForm)Parent).businessfacade.SetUserConfigItem("LaunchExePath", szFileName);
			}
		}

		private void BrowseMergeModuleList_Click(object sender, System.EventArgs e)
		{
			// Items.Add does not check for duplicates, so the same module can be listed more than
			// once.
			string szFileName = ((PopulateMSIForm)Parent).ShowOpenFileDialog("Merge Modules", "msm", ((PopulateMSIForm)Parent).businessfacade.GetUserConfigItem("MergeModuleFilePath"), "");
			if (szFileName.Length > 0)
			{
				MergeModuleList.Items.Add(szFileName);
				((PopulateMSIForm)Parent).businessfacade.SetUserConfigItem("MergeModuleFilePath", szFileName);
			}
		}

		private void DeleteMergeModule_Click(object sender, System.EventArgs e)
		{
			// SelectedIndex is -1 when nothing is selected, so the click then does nothing.
			// Otherwise only the one selected entry is removed.
			if (MergeModuleList.SelectedIndex != -1)
			{
				MergeModuleList.Items.RemoveAt(MergeModuleList.SelectedIndex);
			}
		}

		/// <summary>
		/// Runs for every change to LaunchExe, including those made by InitPanel, LoadPanel and the
		/// browse button, so the parameters box is enabled exactly when an EXE path is present. It
		/// starts disabled in the designer code.
		/// </summary>
		private void LaunchExe_TextChanged(object sender, System.EventArgs e)
		{
			if (LaunchExe.Text.Length > 0)
			{
				LaunchExeParameters.Enabled = true;
			}
			else
			{
				LaunchExeParameters.Enabled = false;
			}
		}
	}
}
