namespace PopulateMSI
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using System.Resources;
	using System.Reflection;
	using System.Security;
	using System.Security.Permissions;
	using System.Configuration;
	using Microsoft.Win32;

	/// <summary>
	/// Used to Display the About Box Form.
	/// </summary>

	public class About : System.Windows.Forms.Form
	{
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label ProdName;
		private System.Windows.Forms.Label ProdVersion;
		private System.Windows.Forms.Label CopyrightNotice;
		private System.Windows.Forms.Label LicenseKey;
		private System.Windows.Forms.Button BuyLicense;
		private System.Windows.Forms.Button EnterLicense;
		private System.Windows.Forms.Button Run;
		private System.Windows.Forms.LinkLabel CoURL;
		private System.ComponentModel.Container components;
		private System.Windows.Forms.Button CloseBtn;
		/// <summary>
		/// Subscribers receive the key text exactly as typed in the EnterLicenseKey dialog, with no
		/// checking done here.
		/// </summary>
		public delegate void LicenseKeyChangedDelegate( string NewLicenseKey );
		LicenseKeyChangedDelegate LicenseKeyChangedHandler;
		public event LicenseKeyChangedDelegate LicenseKeyChangedEvent
		{
			// Synchronized makes add and remove lock on this form, so subscriptions made from
			// different threads do not overwrite each other's handlers.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				LicenseKeyChangedHandler += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				LicenseKeyChangedHandler -= value;
			}
		}

		/// <summary>
		/// Set only in the constructor and read only by About_Load to decide which buttons appear
		/// and what the license label says.
		/// </summary>
		bool _bValid;
		bool _bEvalLicense;
		int _DaysRemaining;
		private System.Windows.Forms.Button GetEvaluationLicense;

		public About(PopulateMSI.LicenseKey.LicenseKeyStruct lks)
		{
			components = null;
			InitializeComponent();
			_bValid = lks.Valid;
			_bEvalLicense = lks.IsEvalLicKey;
			_DaysRemaining = lks.EvalDaysRemaining;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(About));
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.ProdName = new System.Windows.Forms.Label();
			this.ProdVersion = new System.Windows.Forms.Label();
			this.CopyrightNotice = new System.Windows.Forms.Label();
			this.LicenseKey = new System.Windows.Forms.Label();
			this.BuyLicense = new System.Windows.Forms.Button();
			this.EnterLicense = new System.Windows.Forms.Button();
			this.Run = new System.Windows.Forms.Button();
			this.CoURL = new System.Windows.Forms.LinkLabel();
			this.CloseBtn = new System.Windows.Forms.Button();
			this.GetEvaluationLicense = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(16, 24);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(32, 32);
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			// 
			// ProdName
			// 
			this.ProdName.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.ProdName.Location = new System.Drawing.Point(72, 32);
			this.ProdName.Name = "ProdName";
			this.ProdName.Size = new System.Drawing.Size(288, 16);
			this.ProdName.TabIndex = 1;
			this.ProdName.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// ProdVersion
			// 
			this.ProdVersion.Location = new System.Drawing.Point(72, 56);
			this.ProdVersion.Name = "ProdVersion";
			this.ProdVersion.Size = new System.Drawing.Size(288, 16);
			this.ProdVersion.TabIndex = 2;
			this.ProdVersion.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// CopyrightNotice
			// 
			this.CopyrightNotice.Location = new System.Drawing.Point(72, 80);
			this.CopyrightNotice.Name = "CopyrightNotice";
			this.CopyrightNotice.Size = new System.Drawing.Size(288, 16);
			this.CopyrightNotice.TabIndex = 3;
			this.CopyrightNotice.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// LicenseKey
			// 
			this.LicenseKey.ForeColor = System.Drawing.Color.Red;
			this.LicenseKey.Location = new System.Drawing.Point(0, 136);
			this.LicenseKey.Name = "LicenseKey";
			this.LicenseKey.Size = new System.Drawing.Size(424, 16);
			this.LicenseKey.TabIndex = 6;
			this.LicenseKey.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// BuyLicense
			// 
			this.BuyLicense.Location = new System.Drawing.Point(16, 176);
			this.BuyLicense.Name = "BuyLicense";
			this.BuyLicense.Size = new System.Drawing.Size(120, 32);
			this.BuyLicense.TabIndex = 7;
			this.BuyLicense.Text = "&Buy License...";
			this.BuyLicense.Click += new System.EventHandler(this.BuyLicense_Click);
			// 
			// EnterLicense
			// 
			this.EnterLicense.DialogResult = System.Windows.Forms.DialogResult.Retry;
			this.EnterLicense.Location = new System.Drawing.Point(152, 176);
			this.EnterLicense.Name = "EnterLicense";
			this.EnterLicense.Size = new System.Drawing.Size(120, 32);
			this.EnterLicense.TabIndex = 8;
			this.EnterLicense.Text = "&Enter License...";
			this.EnterLicense.Click += new System.EventHandler(this.EnterLicense_Click);
			// 
			// Run
			// 
			this.Run.Location = new System.Drawing.Point(280, 176);
			this.Run.Name = "Run";
			this.Run.Size = new System.Drawing.Size(120, 32);
			this.Run.TabIndex = 9;
			this.Run.Text = "&Run";
			this.Run.Click += new System.EventHandler(this.Run_Click);
			// 
			// CoURL
			// 
			this.CoURL.Location = new System.Drawing.Point(72, 104);
			this.CoURL.Name = "CoURL";
			this.CoURL.Size = new System.Drawing.Size(288, 16);
			this.CoURL.TabIndex = 10;
			this.CoURL.TabStop = true;
			this.CoURL.Text = "CoURL";
			this.CoURL.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.CoURL.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.CoURL_LinkClicked);
			// 
			// CloseBtn
			// 
			this.CloseBtn.Location = new System.Drawing.Point(152, 176);
			this.CloseBtn.Name = "CloseBtn";
			this.CloseBtn.Size = new System.Drawing.Size(120, 32);
			this.CloseBtn.TabIndex = 11;
			this.CloseBtn.Text = "&Close";
			this.CloseBtn.Click += new System.EventHandler(this.CloseBtn_Click);
			// 
			// GetEvaluationLicense
			// 
			this.GetEvaluationLicense.Location = new System.Drawing.Point(117, 216);
			this.GetEvaluationLicense.Name = "GetEvaluationLicense";
			this.GetEvaluationLicense.Size = new System.Drawing.Size(184, 32);
			this.GetEvaluationLicense.TabIndex = 12;
			this.GetEvaluationLicense.Text = "&Get Evalulation License...";
			this.GetEvaluationLicense.Click += new System.EventHandler(this.GetEvaluationLicense_Click);
			// 
			// About
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.ClientSize = new System.Drawing.Size(418, 258);
			this.Controls.Add(this.GetEvaluationLicense);
			this.Controls.Add(this.CloseBtn);
			this.Controls.Add(this.CoURL);
			this.Controls.Add(this.Run);
			this.Controls.Add(this.EnterLicense);
			this.Controls.Add(this.BuyLicense);
			this.Controls.Add(this.LicenseKey);
			this.Controls.Add(this.CopyrightNotice);
			this.Controls.Add(this.ProdVersion);
			this.Controls.Add(this.ProdName);
			this.Controls.Add(this.pictureBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "About";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "About";
			this.Load += new System.EventHandler(this.About_Load);
			this.Closed += new System.EventHandler(this.About_Closed);
			this.VisibleChanged += new System.EventHandler(this.About_VisibleChanged);
			this.ResumeLayout(false);

		}

		private void About_Closed(object sender, System.EventArgs e)
		{

		}

		private void About_VisibleChanged(object sender, System.EventArgs e)
		{

		}

		private void About_Load(object sender, System.EventArgs e)
		{
			// Retrieve assobly object tied to currently excuting code.
			Assembly curAssem = System.Reflection.Assembly.GetExecutingAssembly();
			// Retieve any assembly level attributes defined for the assembly.

			object[] attArray = curAssem.GetCustomAttributes(false);// returns open array of any assembly attributes

			// Set the Version number.
			this.ProdVersion.Text = "version " + curAssem.GetName().Version.ToString();

			// Display assembly attributes if any exist.
			foreach(object o in attArray)
			{
				if (o is AssemblyProductAttribute)
				{
					this.ProdName.Text = ((AssemblyProductAttribute)o).Product;
					// The caption becomes "About" followed by a space and the product name.
					this.Text = this.Text + " " + this.ProdName.Text;
				}
				if (o is AssemblyCopyrightAttribute)
				{
					this.CopyrightNotice.Text = ((AssemblyCopyrightAttribute)o).Copyright;
				}
				if (o is AssemblyDescriptionAttribute)
				{
					this.CoURL.Text = ((AssemblyDescriptionAttribute)o).Description;
				}
			}
			// Only a valid license that is not an evaluation key gets the plain Close button. An
			// invalid key or any evaluation key shows the day count and the Buy, Enter and Run
			// buttons. CloseBtn and EnterLicense share one position, so only one of them is shown.
			if (_bValid && !_bEvalLicense)
			{
				this.BuyLicense.Visible = false;
				this.EnterLicense.Visible = false;
				this.Run.Visible = false;
				this.CloseBtn.Visible = true;
			}
			else
			{
				this.LicenseKey.Text = "*** " + _DaysRemaining.ToString() + " DAY(S) REMAINING FOR EVALUATION ***";

				this.BuyLicense.Visible = true;
				this.EnterLicense.Visible = true;
				this.Run.Visible = true;
				this.CloseBtn.Visible = false;
				// With zero days left, the Run button is relabelled Close, but its click handler
				// closes the form in both cases.
				if (_DaysRemaining == 0)
				{
					this.Run.Text = "&Close";
				}
				else
				{
					this.Run.Text = "&Run";
				}
			}
		}

		private void CoURL_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			Utils.LaunchBrower(((System.Windows.Forms.LinkLabel)sender).Text);
		}

		private void BuyLicense_Click(object sender, System.EventArgs e)
		{
			// The URL is looked up in this order: the BuyURL value under the configured path in
			// HKLM, then the same path in HKCU, then the BuyLicenseURL setting. Both registry
			// lookups are skipped when RegNowBuyURLPath is not configured.
			string RegNowBuyURLPath = ConfigurationSettings.AppSettings["RegNowBuyURLPath"];
			string RegNowBuyURLKey = ConfigurationSettings.AppSettings["RegNowBuyURLKey"];
			string BuyURL = "";
			RegistryKey rk = null;
			if (RegNowBuyURLPath != null)
			{
				rk = Registry.LocalMachine.OpenSubKey(RegNowBuyURLPath);
			}
			if (rk != null)
			{
				BuyURL = rk.GetValue("BuyURL","") as string;
			}
			if (BuyURL.Length == 0 && RegNowBuyURLPath != null)
			{
				rk = Registry.CurrentUser.OpenSubKey(RegNowBuyURLPath);
				if (rk != null)
				{
					BuyURL = rk.GetValue("BuyURL","") as string;
				}
			}
			if (BuyURL.Length == 0)
			{
				BuyURL = ConfigurationSettings.AppSettings["BuyLicenseURL"];
			}
			Utils.LaunchBrower( BuyURL );
		}

		/// <summary>
		/// The event is raised only when the dialog returns OK and at least one handler is
		/// subscribed. Because this button's DialogResult is Retry, clicking it also closes this
		/// form with that result when the form is shown through ShowDialog.
		/// </summary>
		private void EnterLicense_Click(object sender, System.EventArgs e)
		{
			EnterLicenseKey frm = new EnterLicenseKey();
			if (frm.ShowDialog() == DialogResult.OK)
			{
				if (LicenseKeyChangedHandler != null)
				{
					LicenseKeyChangedHandler( frm.LicenseKey.Text );
				}
			}
		}

		/// <summary>
		/// Run and CloseBtn both just close the form.
		/// </summary>
		private void Run_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void CloseBtn_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void GetEvaluationLicense_Click(object sender, System.EventArgs e)
		{
			Utils.LaunchBrower( ConfigurationSettings.AppSettings["GetEvaluationLicenseURL"] );
		}
	}
}
