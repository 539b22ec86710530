/*
 * Editor sub-form for one custom dialog: a header text box and a description text box, each under
 * a caption label, laid out by the designer code.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace PopulateMSI.CustomDialogSubForms
{
	/// <summary>
	/// Summary description for DialogForm.
	/// </summary>
    public class DialogForm : System.Windows.Forms.UserControl
    {
        private System.Windows.Forms.Label label4;
        /// <summary>
        /// Public so CustomDialogPanel can bind its Text to the selected dialog's Description; the
        /// designer text shows only until that binding supplies a value.
        /// </summary>
        public System.Windows.Forms.TextBox DialogDescription;
        private System.Windows.Forms.Label label2;
        /// <summary>
        /// Bound the same way, to the selected dialog's Header.
        /// </summary>
        public System.Windows.Forms.TextBox DialogHeader;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.ComponentModel.IContainer components;

        public DialogForm()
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
			this.label4 = new System.Windows.Forms.Label();
			this.DialogDescription = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.DialogHeader = new System.Windows.Forms.TextBox();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.SuspendLayout();
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(0, 0);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(176, 16);
			this.label4.TabIndex = 4;
			this.label4.Text = "Dialog Header";
			// 
			// DialogDescription
			// 
			this.DialogDescription.Location = new System.Drawing.Point(0, 64);
			this.DialogDescription.Name = "DialogDescription";
			this.DialogDescription.Size = new System.Drawing.Size(312, 22);
			this.DialogDescription.TabIndex = 7;
			this.DialogDescription.Text = "Any text entered will appear in the header section of the dialog";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(0, 48);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(176, 16);
			this.label2.TabIndex = 6;
			this.label2.Text = "Dialog Description";
			// 
			// DialogHeader
			// 
			this.DialogHeader.Location = new System.Drawing.Point(0, 16);
			this.DialogHeader.Name = "DialogHeader";
			this.DialogHeader.Size = new System.Drawing.Size(312, 22);
			this.DialogHeader.TabIndex = 5;
			this.DialogHeader.Text = "Any text entered will appear in the header section of the dialog";
			// 
			// DialogForm
			// 
			this.Controls.Add(this.DialogHeader);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.DialogDescription);
			this.Controls.Add(this.label2);
			this.Name = "DialogForm";
			this.Size = new System.Drawing.Size(392, 104);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
