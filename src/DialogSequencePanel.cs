/*
 * A wizard page of check boxes choosing which installer dialogs appear; most boxes are disabled so
 * their state is fixed, and only the setup type box is both visible and editable. LoadPanel ticks
 * boxes from dialog names read through the parent form's business facade, while ShowPanel sets the
 * license box from the support file panel's license file text. Both methods cast Parent to
 * PopulateMSIForm, so the page must sit directly on that form. ValidatePanel always passes.
 */
namespace PopulateMSI {
  using System;
  using System.ComponentModel;
  using System.Drawing;
  using System.Windows.Forms;

  
  public class DialogSequencePanel : System.Windows.Forms.UserControl, IPanelInterface
  {
    private System.ComponentModel.Container components = null;
    public System.Windows.Forms.CheckBox WelcomeDialog;
    public System.Windows.Forms.CheckBox LicenseAgreementDialog;
    public System.Windows.Forms.CheckBox CustomDialogs;
    public System.Windows.Forms.CheckBox SetupTypeDialog;
    public System.Windows.Forms.CheckBox VerifyReadyDialog;
    public System.Windows.Forms.CheckBox ExitDialog;

    private string ErrorText;

    public DialogSequencePanel()
    {
      InitializeComponent();
    }

    protected override void Dispose( bool disposing )
    {
      if( disposing ) {
        if(components != null)
          components.Dispose();
      }
      base.Dispose( disposing );
    }

    private void InitializeComponent()
    {
      this.WelcomeDialog = new System.Windows.Forms.CheckBox();
      this.LicenseAgreementDialog = new System.Windows.Forms.CheckBox();
      this.CustomDialogs = new System.Windows.Forms.CheckBox();
      this.SetupTypeDialog = new System.Windows.Forms.CheckBox();
      this.VerifyReadyDialog = new System.Windows.Forms.CheckBox();
      this.ExitDialog = new System.Windows.Forms.CheckBox();
      this.SuspendLayout();
      // 
      // WelcomeDialog
      // 
      this.WelcomeDialog.Checked = true;
      this.WelcomeDialog.CheckState = System.Windows.Forms.CheckState.Checked;
      this.WelcomeDialog.Enabled = false;
      this.WelcomeDialog.Location = new System.Drawing.Point(8, 8);
      this.WelcomeDialog.Name = "WelcomeDialog";
      this.WelcomeDialog.Size = new System.Drawing.Size(256, 24);
      this.WelcomeDialog.TabIndex = 0;
      this.WelcomeDialog.Text = "Welcome Dialog";
      // 
      // LicenseAgreementDialog
      // 
      this.LicenseAgreementDialog.Enabled = false;
      this.LicenseAgreementDialog.Location = new System.Drawing.Point(8, 40);
      this.LicenseAgreementDialog.Name = "LicenseAgreementDialog";
      this.LicenseAgreementDialog.Size = new System.Drawing.Size(256, 24);
      this.LicenseAgreementDialog.TabIndex = 1;
      this.LicenseAgreementDialog.Text = "License Agreement Dialog";
      // 
      // CustomDialogs
      // 
      this.CustomDialogs.Location = new System.Drawing.Point(8, 232);
      this.CustomDialogs.Name = "CustomDialogs";
      this.CustomDialogs.Size = new System.Drawing.Size(256, 24);
      this.CustomDialogs.TabIndex = 2;
      this.CustomDialogs.Text = "Custom Dialogs";
      this.CustomDialogs.Visible = false;
      // 
      // SetupTypeDialog
      // 
      this.SetupTypeDialog.Checked = true;
      this.SetupTypeDialog.CheckState = System.Windows.Forms.CheckState.Checked;
      this.SetupTypeDialog.Location = new System.Drawing.Point(8, 72);
      this.SetupTypeDialog.Name = "SetupTypeDialog";
      this.SetupTypeDialog.Size = new System.Drawing.Size(256, 24);
      this.SetupTypeDialog.TabIndex = 3;
      this.SetupTypeDialog.Text = "Setup Type Dialog";
      // 
      // VerifyReadyDialog
      // 
      this.VerifyReadyDialog.Checked = true;
      this.VerifyReadyDialog.CheckState = System.Windows.Forms.CheckState.Checked;
      this.VerifyReadyDialog.Enabled = false;
      this.VerifyReadyDialog.Location = new System.Drawing.Point(8, 104);
      this.VerifyReadyDialog.Name = "VerifyReadyDialog";
      this.VerifyReadyDialog.Size = new System.Drawing.Size(256, 24);
      this.VerifyReadyDialog.TabIndex = 4;
      this.VerifyReadyDialog.Text = "Verify Ready Dialog";
      // 
      // ExitDialog
      // 
      this.ExitDialog.Checked = true;
      this.ExitDialog.CheckState = System.Windows.Forms.CheckState.Checked;
      this.ExitDialog.Enabled = false;
      this.ExitDialog.Location = new System.Drawing.Point(8, 136);
      this.ExitDialog.Name = "ExitDialog";
      this.ExitDialog.Size = new System.Drawing.Size(256, 24);
      this.ExitDialog.TabIndex = 5;
      this.ExitDialog.Text = "Exit Dialog";
      // 
      // DialogSequencePanel
      // 
      this.Controls.Add(this.ExitDialog);
      this.Controls.Add(this.VerifyReadyDialog);
      this.Controls.Add(this.SetupTypeDialog);
      this.Controls.Add(this.CustomDialogs);
      this.Controls.Add(this.LicenseAgreementDialog);
      this.Controls.Add(this.WelcomeDialog);
      this.Name = "DialogSequencePanel";
      this.Size = new System.Drawing.Size(720, 368);
      this.ResumeLayout(false);

    }


    public void InitPanel()
    {
      CustomDialogs.Checked = false;
    }

    public void NewPanel()
    {
    }

    public void LoadPanel()
    {
      PopulateMSIForm parent = (PopulateMSIForm)this.Parent;
      {
        // XPath positions start at 1, so loop index i reads NAME[i+1]; with two nodes it reads
        // NAME[1] and NAME[2].
        int xmlNodes = parent.businessfacade.QueryXMLNodeCount(@"/POPULATEMSI/UI/DIALOGSEQUENCE/NAME");

        string XPATH_NODE;
        string node;

        // Iterate through the nodes one at a time
        for(int node_index=0;node_index < xmlNodes;node_index++)
        {
          XPATH_NODE=
            string.Format(@"/POPULATEMSI/UI/DIALOGSEQUENCE/NAME[{0}]", node_index + 1);
          node=   // return node contents
            parent.businessfacade.QueryXMLNode( XPATH_NODE);

          // Only these two names change state; other names are ignored and nothing is ever
          // unticked here, so the designer defaults stay.
          switch(node)
          {
            case "LicenseAgreementDlg":
              LicenseAgreementDialog.Checked = true;
              break;
            case "SetupTypeDlg":
              SetupTypeDialog.Checked = true;
              break;
          }
        }
      }
    }

    public void ShowPanel()
    {

      PopulateMSIForm parent = (PopulateMSIForm)this.Parent;

      // The box is set both ways, so after this runs the license box depends only on whether a
      // license file is entered, not on what LoadPanel read.
      if ( parent.supportfilepanel.LicenseFile.Text.Length > 0 )
      {
        LicenseAgreementDialog.Checked = true;
      }
      else
      {
        LicenseAgreementDialog.Checked = false;
      }
    }

    public string GetHeaderText()
    {
      return("Dialog Sequence Page");
    }

    public string GetDescriptionText()
    {
      return("Specify the dialogs which are to appear in the install");
    }

    public string GetErrorText()
    {
      return(ErrorText);
    }

    public bool ValidatePanel()
    {
      // Cleared so GetErrorText returns an empty string rather than null or an earlier message.
      ErrorText = "";
      return(true);
    }
  }
}
