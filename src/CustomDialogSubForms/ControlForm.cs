using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace PopulateMSI.CustomDialogSubForms
{
	/// <summary>
	/// Editor for a custom dialog control.
	/// </summary>
    public class ControlForm : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// controltype is bound to the selected control's type by CustomDialogPanel, which also
        /// fills its choices and shows label and labellabel only for the types that have a label.
        /// </summary>
        private System.Windows.Forms.Label label1;
        public System.Windows.Forms.ComboBox controltype;
        public System.Windows.Forms.Label labellabel;
        public System.Windows.Forms.TextBox label;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.ComponentModel.IContainer components;

        public ControlForm()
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
			this.controltype = new System.Windows.Forms.ComboBox();
			this.labellabel = new System.Windows.Forms.Label();
			this.label = new System.Windows.Forms.TextBox();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(0, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(176, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "Control Type";
			// 
			// controltype
			// 
			this.controltype.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.controltype.Location = new System.Drawing.Point(0, 16);
			this.controltype.Name = "controltype";
			this.controltype.Size = new System.Drawing.Size(312, 24);
			this.controltype.TabIndex = 1;
			this.toolTip1.SetToolTip(this.controltype, "The kind of windows control");
			// 
			// labellabel
			// 
			this.labellabel.Location = new System.Drawing.Point(0, 48);
			this.labellabel.Name = "labellabel";
			this.labellabel.Size = new System.Drawing.Size(176, 16);
			this.labellabel.TabIndex = 2;
			this.labellabel.Text = "Control Label";
			// 
			// label
			// 
			this.label.Location = new System.Drawing.Point(0, 64);
			this.label.Name = "label";
			this.label.Size = new System.Drawing.Size(312, 22);
			this.label.TabIndex = 3;
			this.label.Text = "";
			this.toolTip1.SetToolTip(this.label, "Any text entered will appear beside the control");
			// 
			// ControlForm
			// 
			this.Controls.Add(this.label);
			this.Controls.Add(this.labellabel);
			this.Controls.Add(this.controltype);
			this.Controls.Add(this.label1);
			this.Name = "ControlForm";
			this.Size = new System.Drawing.Size(392, 104);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
