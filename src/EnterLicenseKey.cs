/*
 * Collects a license key in a modal dialog. OK and Cancel carry DialogResult values that close the
 * form, and pressing Enter triggers OK through AcceptButton. The typed text stays readable after
 * the dialog closes through the internal LicenseKey text box, which About reads after an OK
 * result.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;

namespace PopulateMSI
{
	/// <summary>
	/// Summary description for EnterLicenseKey.
	/// </summary>
	public class EnterLicenseKey : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		/// <summary>
		/// This is internal so that About can read the entered key after ShowDialog returns.
		/// </summary>
		internal System.Windows.Forms.TextBox LicenseKey;
		private System.Windows.Forms.Button OKBtn;
		private System.Windows.Forms.Button CancelBtn;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public EnterLicenseKey()
		{
			//
			// Required for Windows Form Designer support
			//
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(EnterLicenseKey));
			this.label1 = new System.Windows.Forms.Label();
			this.LicenseKey = new System.Windows.Forms.TextBox();
			this.OKBtn = new System.Windows.Forms.Button();
			this.CancelBtn = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(152, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "Enter License Key";
			// 
			// LicenseKey
			// 
			this.LicenseKey.Location = new System.Drawing.Point(16, 32);
			this.LicenseKey.Name = "LicenseKey";
			this.LicenseKey.Size = new System.Drawing.Size(312, 22);
			this.LicenseKey.TabIndex = 1;
			this.LicenseKey.Text = "";
			// 
			// OKBtn
			// 
			this.OKBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.OKBtn.Location = new System.Drawing.Point(86, 72);
			this.OKBtn.Name = "OKBtn";
			this.OKBtn.Size = new System.Drawing.Size(75, 32);
			this.OKBtn.TabIndex = 2;
			this.OKBtn.Text = "OK";
			// 
			// CancelBtn
			// 
			this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.CancelBtn.Location = new System.Drawing.Point(183, 72);
			this.CancelBtn.Name = "CancelBtn";
			this.CancelBtn.Size = new System.Drawing.Size(75, 32);
			this.CancelBtn.TabIndex = 3;
			this.CancelBtn.Text = "Cancel";
			// 
			// EnterLicenseKey
			// 
			this.AcceptButton = this.OKBtn;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.ClientSize = new System.Drawing.Size(344, 120);
			this.Controls.Add(this.CancelBtn);
			this.Controls.Add(this.OKBtn);
			this.Controls.Add(this.LicenseKey);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "EnterLicenseKey";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Enter License Key";
			this.Load += new System.EventHandler(this.EnterLicenseKey_Load);
			this.ResumeLayout(false);

		}
		#endregion

		private void EnterLicenseKey_Load(object sender, System.EventArgs e)
		{
			// On load, the designer caption is replaced with the application's product name.
			this.Text = System.Windows.Forms.Application.ProductName;
		}

	}
}
