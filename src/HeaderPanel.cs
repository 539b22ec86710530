/*
 * Lets the user edit the product header of an install project through text boxes bound to the
 * facade's HeaderItem, reached through the parent PopulateMSIForm. InitPanel unbinds and empties
 * the boxes, NewPanel fills the header with defaults, and LoadPanel copies it from the
 * /POPULATEMSI/HEADER nodes of the loaded project XML. Both NewPanel and LoadPanel then rebind.
 * Typing writes straight into the header, and the getters read the box text, which the output page
 * uses to name its files.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace PopulateMSI
{
	/// <summary>
	/// Wizard page for the product's name, title, version, manufacturer, keywords, comments and
	/// the product and package codes. The boxes are bound to the business facade's header.
	/// </summary>
	public class HeaderPanel : System.Windows.Forms.UserControl, IPanelInterface
	{
		private System.Windows.Forms.Label label1;
		public System.Windows.Forms.TextBox ProjName;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox ProjTitle;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox ProjVersion;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox Manufacturer;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.TextBox Keywords;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.TextBox Comments;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.TextBox ProductCode;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.TextBox PackageCode;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Set by ValidatePanel and returned by GetErrorText; it stays null until ValidatePanel
		/// first runs.
		/// </summary>
		private string ErrorText;

		public HeaderPanel()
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
			this.ProjName = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.ProjTitle = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.ProjVersion = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.Manufacturer = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.Keywords = new System.Windows.Forms.TextBox();
			this.label6 = new System.Windows.Forms.Label();
			this.Comments = new System.Windows.Forms.TextBox();
			this.label7 = new System.Windows.Forms.Label();
			this.ProductCode = new System.Windows.Forms.TextBox();
			this.label8 = new System.Windows.Forms.Label();
			this.PackageCode = new System.Windows.Forms.TextBox();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(160, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "Project Name";
			// 
			// ProjName
			// 
			this.ProjName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.ProjName.Location = new System.Drawing.Point(8, 24);
			this.ProjName.Name = "ProjName";
			this.ProjName.Size = new System.Drawing.Size(784, 22);
			this.ProjName.TabIndex = 1;
			this.ProjName.Text = "";
			this.toolTip1.SetToolTip(this.ProjName, "The name of the product");
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 56);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(160, 16);
			this.label2.TabIndex = 2;
			this.label2.Text = "Title";
			// 
			// ProjTitle
			// 
			this.ProjTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.ProjTitle.Location = new System.Drawing.Point(8, 72);
			this.ProjTitle.Name = "ProjTitle";
			this.ProjTitle.Size = new System.Drawing.Size(784, 22);
			this.ProjTitle.TabIndex = 3;
			this.ProjTitle.Text = "";
			this.toolTip1.SetToolTip(this.ProjTitle, "The title of the installer package");
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 104);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(160, 16);
			this.label3.TabIndex = 4;
			this.label3.Text = "Version";
			// 
			// ProjVersion
			// 
			this.ProjVersion.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.ProjVersion.Location = new System.Drawing.Point(8, 120);
			this.ProjVersion.Name = "ProjVersion";
			this.ProjVersion.Size = new System.Drawing.Size(784, 22);
			this.ProjVersion.TabIndex = 5;
			this.ProjVersion.Text = "";
			this.toolTip1.SetToolTip(this.ProjVersion, "The version of the product, e.g. 1.0.0");
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(8, 152);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(160, 16);
			this.label4.TabIndex = 6;
			this.label4.Text = "Manufacturer";
			// 
			// Manufacturer
			// 
			this.Manufacturer.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.Manufacturer.Location = new System.Drawing.Point(8, 168);
			this.Manufacturer.Name = "Manufacturer";
			this.Manufacturer.Size = new System.Drawing.Size(784, 22);
			this.Manufacturer.TabIndex = 7;
			this.Manufacturer.Text = "";
			this.toolTip1.SetToolTip(this.Manufacturer, "The manufacturer of the product");
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(8, 200);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(160, 16);
			this.label5.TabIndex = 8;
			this.label5.Text = "Keywords";
			// 
			// Keywords
			// 
			this.Keywords.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.Keywords.Location = new System.Drawing.Point(8, 216);
			this.Keywords.Name = "Keywords";
			this.Keywords.Size = new System.Drawing.Size(784, 22);
			this.Keywords.TabIndex = 9;
			this.Keywords.Text = "";
			this.toolTip1.SetToolTip(this.Keywords, "Keywords of the installer package (Optional)");
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(8, 248);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(160, 16);
			this.label6.TabIndex = 10;
			this.label6.Text = "Comments";
			// 
			// Comments
			// 
			this.Comments.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.Comments.Location = new System.Drawing.Point(8, 264);
			this.Comments.Name = "Comments";
			this.Comments.Size = new System.Drawing.Size(784, 22);
			this.Comments.TabIndex = 11;
			this.Comments.Text = "";
			this.toolTip1.SetToolTip(this.Comments, "Comments of the installer package (Optional)");
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(8, 296);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(160, 16);
			this.label7.TabIndex = 12;
			this.label7.Text = "Product Code";
			// 
			// ProductCode
			// 
			this.ProductCode.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.ProductCode.Location = new System.Drawing.Point(8, 312);
			this.ProductCode.Name = "ProductCode";
			this.ProductCode.Size = new System.Drawing.Size(784, 22);
			this.ProductCode.TabIndex = 13;
			this.ProductCode.Text = "";
			this.toolTip1.SetToolTip(this.ProductCode, "The GUID that identifies the product");
			// 
			// label8
			// 
			this.label8.Location = new System.Drawing.Point(8, 344);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(160, 16);
			this.label8.TabIndex = 14;
			this.label8.Text = "Package Code";
			// 
			// PackageCode
			// 
			this.PackageCode.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.PackageCode.Location = new System.Drawing.Point(8, 360);
			this.PackageCode.Name = "PackageCode";
			this.PackageCode.Size = new System.Drawing.Size(784, 22);
			this.PackageCode.TabIndex = 15;
			this.PackageCode.Text = "";
			this.toolTip1.SetToolTip(this.PackageCode, "The GUID that identifies the installer package");
			// 
			// HeaderPanel
			// 
			this.Controls.Add(this.ProjName);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.ProjTitle);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.ProjVersion);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.Manufacturer);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.Keywords);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.Comments);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.ProductCode);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.PackageCode);
			this.Controls.Add(this.label8);
			this.Name = "HeaderPanel";
			this.Size = new System.Drawing.Size(800, 456);
			this.ResumeLayout(false);

		}
		#endregion

		#region IPanelInterface Implementation
		public void InitPanel()
		{
			BindControls(null);
		}

		/// <summary>
		/// Defaults for a new project: the source folder's name, version 1.0.0 and fresh codes.
		/// </summary>
		public void NewPanel()
		{
			// The cast needs the panel to sit directly on a PopulateMSIForm; with no parent or
			// another parent type this line throws.
			BusinessFacade businessfacade = ((PopulateMSIForm)Parent).businessfacade;
			BusinessFacade.HeaderItem header = businessfacade.header;

			// For a ProjectFilePath of "C:\src\MyApp" this gives "MyApp"; with a trailing
			// separator, "C:\src\MyApp\", Path.GetFileName returns "".
			header.Name = Path.GetFileName(businessfacade.ProjectFilePath);
			header.Title = header.Name;
			header.Version = "1.0.0";
			header.Manufacturer = header.Name;
			// Format "B" wraps the 32 hyphenated hex digits in braces, and ToUpper makes the hex
			// letters capitals; the two NewGuid calls give two distinct codes.
			header.ProductCode = System.Guid.NewGuid().ToString("B").ToUpper();
			header.PackageCode = System.Guid.NewGuid().ToString("B").ToUpper();

			// Binding comes after the fields are set because a binding reads the property when it
			// is added, and HeaderItem raises no change events that would update the boxes later.
			BindControls(header);
		}

		public void LoadPanel()
		{
			BusinessFacade businessfacade = ((PopulateMSIForm)Parent).businessfacade;
			BusinessFacade.HeaderItem header = businessfacade.header;

			// QueryXMLNode returns "" for a node the project lacks. PreviousVersion has no box on
			// this page, so it is only kept on the header.
			header.Name = businessfacade.QueryXMLNode("/POPULATEMSI/HEADER/NAME");
			header.Title = businessfacade.QueryXMLNode("/POPULATEMSI/HEADER/TITLE");
			header.Version = businessfacade.QueryXMLNode("/POPULATEMSI/HEADER/VERSION");
			header.PreviousVersion = businessfacade.QueryXMLNode("/POPULATEMSI/HEADER/PREVIOUSVERSION");
			header.Manufacturer = businessfacade.QueryXMLNode("/POPULATEMSI/HEADER/MANUFACTURER");
			header.Keywords = businessfacade.QueryXMLNode("/POPULATEMSI/HEADER/KEYWORDS");
			header.Comments = businessfacade.QueryXMLNode("/POPULATEMSI/HEADER/COMMENTS");
			header.PackageCode = businessfacade.QueryXMLNode("/POPULATEMSI/HEADER/PACKAGECODE");
			header.ProductCode = businessfacade.QueryXMLNode("/POPULATEMSI/HEADER/PRODUCTCODE");

			BindControls(header);
		}

		public void ShowPanel()
		{
		}

		public string GetHeaderText()
		{
			return "Header Page";
		}

		public string GetDescriptionText()
		{
			return "Specify the product and package information of the install";
		}

		public string GetErrorText()
		{
			return ErrorText;
		}

		public bool ValidatePanel()
		{
			ErrorText = "";
			// This reads the box rather than the header, so it also works while no header is
			// bound.
			if (GetProjectName().Length == 0)
			{
				ErrorText = "Please enter a project name.";
				return false;
			}
			return true;
		}
		#endregion

		public string GetProjectName()
		{
			return ProjName.Text;
		}

		public string GetProjectVersion()
		{
			return ProjVersion.Text;
		}

		public string GetManufacturer()
		{
			return Manufacturer.Text;
		}

		/// <summary>
		/// Old bindings are cleared first so that edits no longer go to a previous project's
		/// header. A null header leaves the boxes unbound and empty.
		/// </summary>
		private void BindControls(BusinessFacade.HeaderItem header)
		{
			// Clearing is also needed because adding a second Text binding to a box that already
			// has one throws an ArgumentException.
			ProjName.DataBindings.Clear();
			ProjTitle.DataBindings.Clear();
			ProjVersion.DataBindings.Clear();
			Manufacturer.DataBindings.Clear();
			Keywords.DataBindings.Clear();
			Comments.DataBindings.Clear();
			ProductCode.DataBindings.Clear();
			PackageCode.DataBindings.Clear();
			if (header != null)
			{
				// OnPropertyChanged copies each edit into the header as it is typed, not only when
				// the box loses focus.
				ProjName.DataBindings.Add("Text", header, "Name", false, DataSourceUpdateMode.OnPropertyChanged);
				ProjTitle.DataBindings.Add("Text", header, "Title", false, DataSourceUpdateMode.OnPropertyChanged);
				ProjVersion.DataBindings.Add("Text", header, "Version", false, DataSourceUpdateMode.OnPropertyChanged);
				Manufacturer.DataBindings.Add("Text", header, "Manufacturer", false, DataSourceUpdateMode.OnPropertyChanged);
				Keywords.DataBindings.Add("Text", header, "Keywords", false, DataSourceUpdateMode.OnPropertyChanged);
				Comments.DataBindings.Add("Text", header, "Comments", false, DataSourceUpdateMode.OnPropertyChanged);
				ProductCode.DataBindings.Add("Text", header, "ProductCode", false, DataSourceUpdateMode.OnPropertyChanged);
				PackageCode.DataBindings.Add("Text", header, "PackageCode", false, DataSourceUpdateMode.OnPropertyChanged);
			}
			else
			{
				// Only direct children are visited, which is where every text box of this page is
				// added.
				foreach (Control control in Controls)
				{
					if (control is TextBox)
					{
						control.Text = "";
					}
				}
			}
		}
	}
}
