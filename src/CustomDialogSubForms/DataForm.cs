using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace PopulateMSI.CustomDialogSubForms
{
	/// <summary>
	/// Editor for one list item of a custom dialog control.
	/// </summary>
    public class DataForm : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Value is public so CustomDialogPanel can bind its Text to the selected list item.
        /// </summary>
        private System.Windows.Forms.Label label1;
        public System.Windows.Forms.TextBox Value;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.ComponentModel.IContainer components;

        public DataForm()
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
			this.Value = new System.Windows.Forms.TextBox();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(0, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(176, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "Value";
			// 
			// Value
			// 
			this.Value.Location = new System.Drawing.Point(0, 16);
			this.Value.Name = "Value";
			this.Value.Size = new System.Drawing.Size(312, 22);
			this.Value.TabIndex = 1;
			this.Value.Text = "";
			this.toolTip1.SetToolTip(this.Value, "The value the installer stores when this item is chosen");
			// 
			// DataForm
			// 
			this.Controls.Add(this.Value);
			this.Controls.Add(this.label1);
			this.Name = "DataForm";
			this.Size = new System.Drawing.Size(392, 104);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
