/*
 * Edits a project's custom dialogs as a three-level tree of dialogs, their controls and the list
 * items of a control, with each node carrying its business item in Tag. LoadPanel fills the tree
 * from the owning PopulateMSIForm's XML using positional XPath queries. The Add buttons create
 * items with default values and start label editing at once. Selecting a node binds one of three
 * editor sub-forms to that node's item through its BindingSource; the sub-forms are laid over the
 * hidden PlaceHolder in the Attributes box. Node renames and the control editor's label box are
 * copied into the items by hand. The Load handler must place the sub-forms before any node is
 * selected.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;

namespace PopulateMSI
{
	/// <summary>
	/// User control for adding custom dialog items and controls.
	/// </summary>
	public class CustomDialogPanel : System.Windows.Forms.UserControl, IPanelInterface
	{
        /// <summary>
        /// Image indexes follow the order in which the constructor adds bitmaps, which matches both
        /// CustomDialogTreeImages and the positions in customdialogitems.
        /// </summary>
        private System.Windows.Forms.ImageList imagelist = new ImageList();
        private System.Windows.Forms.Label label1;
        public System.Windows.Forms.TreeView CustomDialogTree;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// The three editor sub-forms are created once and reused. The Load handler parents them to
        /// ControlFormContainer, and the Bind methods show at most one of them at a time.
        /// </summary>
        private CustomDialogSubForms.DialogForm subdialogform = new CustomDialogSubForms.DialogForm();
        private CustomDialogSubForms.ControlForm subcontrolform = new CustomDialogSubForms.ControlForm();
        private CustomDialogSubForms.DataForm subdataform = new CustomDialogSubForms.DataForm();
        /// <summary>
        /// There is one BindingSource per editor. Its DataSource is set to the selected item, so
        /// the editor's bindings read and write that item.
        /// </summary>
        private BindingSource dialogitemsource = new BindingSource();
        private BindingSource controlitemsource = new BindingSource();
        private BindingSource dataitemsource = new BindingSource();

        /// <summary>
        /// A type's position here is also its tree image index, so GetDialogControlImage maps
        /// "CheckBox" to 2, which is CheckBoxImage. AfterSelect also tests types by position (2, 3,
        /// 5, 6), so reordering this array changes both.
        /// </summary>
        private string[] customdialogitems =  new string[] {"Dialog","BlankLine","CheckBox","ComboBox","Edit","RadioButtonGroup","Text"};
        /// <summary>
        /// These are the types offered in the control editor's type list: the same as
        /// customdialogitems but without "Dialog".
        /// </summary>
        private string[] controlnames = new string[] { "BlankLine","CheckBox","ComboBox","Edit","RadioButtonGroup","Text" };

        /// <summary>
        /// A hidden, disabled panel that only supplies the position, size and anchoring the editor
        /// sub-forms copy.
        /// </summary>
        private System.Windows.Forms.Panel PlaceHolder;
        private System.Windows.Forms.GroupBox ControlFormContainer;
        /// <summary>
        /// The editor sub-form now shown. It is null until the Load handler runs, and each Bind
        /// method calls Hide on it.
        /// </summary>
        private System.Windows.Forms.UserControl currentcontrolform;
        private System.Windows.Forms.Button AddDialog;
        private System.Windows.Forms.Button AddControl;
        private System.Windows.Forms.Button AddData;
        private System.Windows.Forms.Button RemoveItem;
        private System.Windows.Forms.ToolTip toolTip1;

        /// <summary>
        /// Null until ValidatePanel first sets it.
        /// </summary>
        private string ErrorText;
        /// <summary>
        /// Values are image list indexes, so their order must match the order of the bitmaps added
        /// in the constructor.
        /// </summary>
        private enum CustomDialogTreeImages
        {
            DialogImage,
            BlankLineImage,
            CheckBoxImage,
            ComboBoxImage,
            TextBoxImage,
            RadioButtonImage,
            TextImage,
        }

		/// <summary> 
		/// Default Constructor
		/// </summary>
		public CustomDialogPanel()
		{
			// This call is required for the Windows.Forms Designer.
			InitializeComponent();

            Bitmap image;
            // The bitmaps are embedded resources read by manifest name, and the order of the Add
            // calls fixes each image's index.
            Assembly myAssembly = Assembly.GetExecutingAssembly();
            image = new System.Drawing.Bitmap(myAssembly.GetManifestResourceStream("PopulateMSI.Presentation.Images.DialogImage.bmp"));
            // For each image, the colour of its top-left pixel is made transparent.
            this.imagelist.Images.Add(image, image.GetPixel(0,0));
            image = new System.Drawing.Bitmap(myAssembly.GetManifestResourceStream("PopulateMSI.Presentation.Images.BlankLine.bmp"));
            this.imagelist.Images.Add(image, image.GetPixel(0, 0));
            image = new System.Drawing.Bitmap(myAssembly.GetManifestResourceStream("PopulateMSI.Presentation.Images.CheckBoxImage.bmp"));
            this.imagelist.Images.Add(image, image.GetPixel(0, 0));
            image = new System.Drawing.Bitmap(myAssembly.GetManifestResourceStream("PopulateMSI.Presentation.Images.ComboBoxImage.bmp"));
            this.imagelist.Images.Add(image, image.GetPixel(0, 0));
            image = new System.Drawing.Bitmap(myAssembly.GetManifestResourceStream("PopulateMSI.Presentation.Images.TextBoxImage.bmp"));
            this.imagelist.Images.Add(image, image.GetPixel(0, 0));
            image = new System.Drawing.Bitmap(myAssembly.GetManifestResourceStream("PopulateMSI.Presentation.Images.RadioButtonImage.bmp"));
            this.imagelist.Images.Add(image, image.GetPixel(0, 0));
            image = new System.Drawing.Bitmap(myAssembly.GetManifestResourceStream("PopulateMSI.Presentation.Images.TextImage.bmp"));
            this.imagelist.Images.Add(image, image.GetPixel(0, 0));

            CustomDialogTree.ImageList = this.imagelist;
            // Lets the user rename nodes in place; AfterLabelEdit stores the new text in the
            // node's item.
            CustomDialogTree.LabelEdit = true;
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

		#region Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
        this.components = new System.ComponentModel.Container();
        this.label1 = new System.Windows.Forms.Label();
        this.CustomDialogTree = new System.Windows.Forms.TreeView();
        this.AddDialog = new System.Windows.Forms.Button();
        this.AddControl = new System.Windows.Forms.Button();
        this.AddData = new System.Windows.Forms.Button();
        this.RemoveItem = new System.Windows.Forms.Button();
        this.ControlFormContainer = new System.Windows.Forms.GroupBox();
        this.PlaceHolder = new System.Windows.Forms.Panel();
        this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
        this.ControlFormContainer.SuspendLayout();
        this.SuspendLayout();
        // 
        // label1
        // 
        this.label1.Location = new System.Drawing.Point(8, 8);
        this.label1.Name = "label1";
        this.label1.Size = new System.Drawing.Size(136, 16);
        this.label1.TabIndex = 0;
        this.label1.Text = "Custom Dialogs";
        // 
        // CustomDialogTree
        // 
        this.CustomDialogTree.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
        this.CustomDialogTree.ImageIndex = -1;
        this.CustomDialogTree.Location = new System.Drawing.Point(8, 24);
        this.CustomDialogTree.Name = "CustomDialogTree";
        this.CustomDialogTree.SelectedImageIndex = -1;
        this.CustomDialogTree.Size = new System.Drawing.Size(344, 376);
        this.CustomDialogTree.TabIndex = 1;
        this.toolTip1.SetToolTip(this.CustomDialogTree, "These are the custom dialog pages that will appear in the install");
        this.CustomDialogTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.CustomDialogTree_AfterSelect);
        this.CustomDialogTree.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.CustomDialogTree_BeforeSelect);
        this.CustomDialogTree.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.CustomDialogTree_AfterLabelEdit);
        // 
        // AddDialog
        // 
        this.AddDialog.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
        this.AddDialog.Location = new System.Drawing.Point(8, 408);
        this.AddDialog.Name = "AddDialog";
        this.AddDialog.Size = new System.Drawing.Size(96, 32);
        this.AddDialog.TabIndex = 2;
        this.AddDialog.Text = "&Add Dialog";
        this.AddDialog.Click += new System.EventHandler(this.AddDialog_Click);
        // 
        // AddControl
        // 
        this.AddControl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
        this.AddControl.Location = new System.Drawing.Point(112, 408);
        this.AddControl.Name = "AddControl";
        this.AddControl.Size = new System.Drawing.Size(96, 32);
        this.AddControl.TabIndex = 3;
        this.AddControl.Text = "Add &Control";
        this.AddControl.Click += new System.EventHandler(this.AddControl_Click);
        // 
        // AddData
        // 
        this.AddData.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
        this.AddData.Location = new System.Drawing.Point(216, 408);
        this.AddData.Name = "AddData";
        this.AddData.Size = new System.Drawing.Size(96, 32);
        this.AddData.TabIndex = 4;
        this.AddData.Text = "Add &Data";
        this.AddData.Click += new System.EventHandler(this.AddData_Click);
        // 
        // RemoveItem
        // 
        this.RemoveItem.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
        this.RemoveItem.Location = new System.Drawing.Point(320, 408);
        this.RemoveItem.Name = "RemoveItem";
        this.RemoveItem.Size = new System.Drawing.Size(120, 32);
        this.RemoveItem.TabIndex = 5;
        this.RemoveItem.Text = "&Remove Item";
        this.RemoveItem.Click += new System.EventHandler(this.RemoveItem_Click);
        // 
        // ControlFormContainer
        // 
        this.ControlFormContainer.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right);
        this.ControlFormContainer.Controls.Add(this.PlaceHolder);
        this.ControlFormContainer.Location = new System.Drawing.Point(360, 16);
        this.ControlFormContainer.Name = "ControlFormContainer";
        this.ControlFormContainer.Size = new System.Drawing.Size(440, 384);
        this.ControlFormContainer.TabIndex = 19;
        this.ControlFormContainer.TabStop = false;
        this.ControlFormContainer.Text = "Attributes";
        // 
        // PlaceHolder
        // 
        this.PlaceHolder.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right);
        this.PlaceHolder.Enabled = false;
        this.PlaceHolder.Location = new System.Drawing.Point(8, 16);
        this.PlaceHolder.Name = "PlaceHolder";
        this.PlaceHolder.Size = new System.Drawing.Size(424, 360);
        this.PlaceHolder.TabIndex = 10;
        this.PlaceHolder.Visible = false;
        // 
        // CustomDialogPanel
        // 
        this.Controls.Add(this.ControlFormContainer);
        this.Controls.Add(this.RemoveItem);
        this.Controls.Add(this.AddData);
        this.Controls.Add(this.AddControl);
        this.Controls.Add(this.AddDialog);
        this.Controls.Add(this.CustomDialogTree);
        this.Controls.Add(this.label1);
        this.Name = "CustomDialogPanel";
        this.Size = new System.Drawing.Size(808, 448);
        this.Load += new System.EventHandler(this.CustomDialogPanel_Load);
        this.ControlFormContainer.ResumeLayout(false);
        this.ResumeLayout(false);

		}
		#endregion

		#region IPanelInterface Members

        public void InitPanel()
        {
            // Removes every node. LoadCustomDialogs only appends, so loading twice without this
            // would duplicate the tree.
            CustomDialogTree.Nodes.Clear();
        }

        public void NewPanel()
        {
        }

		/// <summary>
		/// Load UI from the project XML
		/// </summary>
		public void LoadPanel()
		{
            LoadCustomDialogs();

            // With no dialogs, nothing is selected and no editor is bound.
            if (this.CustomDialogTree.Nodes.Count > 0)
            {
                this.CustomDialogTree.Nodes[0].Expand();

                // this is needed to fire the after select event.
                this.CustomDialogTree.SelectedNode = CustomDialogTree.Nodes[0];
                // Keeps the selected node highlighted while focus is elsewhere.
                this.CustomDialogTree.HideSelection = false;
                this.CustomDialogTree.Focus();
            }
		}

		/// <summary>
		/// ShowPanel callback
		/// </summary>
		public void ShowPanel()
		{
		}
		
		/// <summary>
		/// Requests the panel's header text.
		/// </summary>
		/// <returns>String containing the panel's header</returns>		
		public string GetHeaderText()
		{
			return "Custom Dialog Page";
		}

		/// <summary>
		/// Requests the panel's description text.
		/// </summary>
		/// <returns>String containing the panel's description</returns>				
		public string GetDescriptionText()
		{
			return "Design custom dialogs using standard windows controls";
		}

		/// <summary>
		/// Retrieves the error text from the panel
		/// </summary>
		/// <returns>A string containing the panel's error text.</returns>		
		public string GetErrorText()
		{
            // Empty after ValidatePanel has run, and null if it has not been called yet.
            return ErrorText;
		}

		/// <summary>
		/// Called to verify the panel is in a valid state
		/// </summary>
		/// <returns>true if the panel is valid, false if not.</returns>		
		public bool ValidatePanel()
		{
            // This panel reports no errors, so validation always passes.
            ErrorText = "";
			return true;
		}

		#endregion

        #region Private method

        /// <summary>
        /// All three Bind methods hide whichever editor is current and clear old bindings before
        /// binding through the editor's BindingSource, whose DataSource is the selected item: a
        /// cleared binding still writes its control's value on validation, into that source's
        /// current item, so no edit reaches a previously selected item. With a null item the
        /// editor stays hidden.
        /// </summary>
        private void BindCustomDialogItemControls(BusinessFacade.CustomDialogItem item)
        {
            currentcontrolform.Hide();
            subdialogform.DialogHeader.DataBindings.Clear();
            subdialogform.DialogDescription.DataBindings.Clear();

            if (item != null)
            {
                dialogitemsource.DataSource = item;
                // These are two-way Text bindings: by default, typing in the header box writes
                // Header when the box validates.
                subdialogform.DialogHeader.DataBindings.Add("Text", dialogitemsource, "Header");
                subdialogform.DialogDescription.DataBindings.Add("Text", dialogitemsource, "Description");

                Show(subdialogform);
            }
        }

        private void BindCustomDialogControlItemControls(BusinessFacade.CustomDialogControlItem item)
        {
            currentcontrolform.Hide();
            subcontrolform.controltype.DataBindings.Clear();
            // The label text is copied in, not bound; BeforeSelect copies edits in the box back to
            // item.Label.
            subcontrolform.label.Text = "";
            
            if (item != null)
            {
                controlitemsource.DataSource = item;
                // Binding SelectedItem writes the chosen type string into the item's ControlType.
                subcontrolform.controltype.DataBindings.Add("SelectedItem", controlitemsource, "ControlType");
                subcontrolform.label.Text = item.Label;
                
                Show(subcontrolform);
            }
        }

        private void BindCustomDialogControlDataItemControls(BusinessFacade.CustomDialogControlDataItem item)
        {
            currentcontrolform.Hide();
            subdataform.Value.DataBindings.Clear();

            if (item != null)
            {
                dataitemsource.DataSource = item;
                // Only the list item's Value is bound; its Display is edited by renaming the node.
                subdataform.Value.DataBindings.Add("Text", dataitemsource, "Value");

                Show(subdataform);
            }
        }
      
        #endregion

        #region LoadMethods

        public void LoadCustomDialogs()
        {
            // casting base parent to PopulateMSIForm tells us which object owns this object.
            PopulateMSIForm form = (PopulateMSIForm)base.Parent;

            string XMLBaseXPath = "/POPULATEMSI/UI/DIALOG";
            int numdialogs;
            string XMLindex;
            numdialogs = form.businessfacade.QueryXMLNodeCount(XMLBaseXPath);
            for (int i = 0; i < numdialogs; i++)
            {
                // XPath positions are 1-based, so i = 0 gives "[1]". For example, the second
                // dialog's name is read from /POPULATEMSI/UI/DIALOG[2]/NAME.
                XMLindex = string.Format("[{0}]",i+1);

                BusinessFacade.CustomDialogItem item = new BusinessFacade.CustomDialogItem();
                item.Name = form.businessfacade.QueryXMLNode(XMLBaseXPath + XMLindex + "/NAME");
                item.Header = form.businessfacade.QueryXMLNode(XMLBaseXPath + XMLindex + "/HEADER");
                item.Description = form.businessfacade.QueryXMLNode(XMLBaseXPath + XMLindex + "/DESCRIPTION");
                item.Component = form.businessfacade.QueryXMLNode(XMLBaseXPath + XMLindex + "/COMPONENT");

                TreeNode treenode = new TreeNode();
                treenode.ImageIndex = (int)CustomDialogTreeImages.DialogImage;
                treenode.SelectedImageIndex = (int)CustomDialogTreeImages.DialogImage;
                // The node shows the dialog's Name, which renaming the node changes.
                treenode.Text = item.Name;
                treenode.Tag = item;
                CustomDialogTree.Nodes.Add(treenode);

                // Controls are read under this dialog's own indexed path, for example
                // /POPULATEMSI/UI/DIALOG[1]/CONTROL.
                this.LoadCustomDialogControls(XMLBaseXPath + XMLindex, treenode);
            }
        }

        private void LoadCustomDialogControls(string XPath, TreeNode ParentNode)
        {
            // casting base parent to PopulateMSIForm tells us which object owns this object.
            PopulateMSIForm form = (PopulateMSIForm)base.Parent;

            // XPath is the parent dialog's indexed path, so CONTROL[j] counts only that dialog's
            // controls.
            XPath = XPath + "/CONTROL";

            int numcontrols;
            string XMLindex;
            numcontrols = form.businessfacade.QueryXMLNodeCount(XPath);
            for (int i = 0; i < numcontrols; i++)
            {
                XMLindex = string.Format("[{0}]",i+1);

                BusinessFacade.CustomDialogControlItem item = new BusinessFacade.CustomDialogControlItem();
                item.Name = form.businessfacade.QueryXMLNode(XPath + XMLindex + "/NAME");
                item.ControlType = form.businessfacade.QueryXMLNode(XPath + XMLindex + "/TYPE");
                // The TEXT element supplies the control's Label, which is also used as the node
                // text.
                item.Label = form.businessfacade.QueryXMLNode(XPath + XMLindex + "/TEXT");
                
                TreeNode treenode = new TreeNode();
                // The image index comes from GetDialogControlImage; a TYPE not listed in
                // customdialogitems gives -1.
                treenode.ImageIndex = this.GetDialogControlImage(item.ControlType);
                treenode.SelectedImageIndex = treenode.ImageIndex;
                treenode.Text = item.Label;
                treenode.Tag = item;
                ParentNode.Nodes.Add(treenode);

                // List items are read for every control whatever its type; only AfterSelect limits
                // adding new ones to combo boxes.
                this.LoadCustomDialogControlData(XPath + XMLindex, treenode);
            }
        }

        public string[] GetControlTypes()
        {
            // Returns a copy, so callers who change the array leave controlnames as it is.
            return (string[])this.controlnames.Clone();
        }

        /// <summary>
        /// A linear, case-sensitive search of customdialogitems. It returns the matching position,
        /// which is also the image index ("Edit" gives 4, TextBoxImage), or -1 when no entry
        /// matches, null included.
        /// </summary>
        public int GetDialogControlImage(string ControlType)
        {
            int tidx;
            for (tidx = 0; tidx < this.customdialogitems.Length; tidx++)
            {
                if(this.customdialogitems[tidx]==ControlType)
                    return tidx;
            }
            return -1;
        }

        private void LoadCustomDialogControlData(string XPath, TreeNode ParentNode)
        {
            // casting base parent to PopulateMSIForm tells us which object owns this object.
            PopulateMSIForm form = (PopulateMSIForm)base.Parent;

            XPath = XPath + "/LISTITEM";

            // Counts the LISTITEM elements under this control's indexed path, for example
            // DIALOG[1]/CONTROL[2]/LISTITEM.
            long numitems = form.businessfacade.QueryXMLNodeCount(XPath);
            string XMLindex;
            for (int i = 0; i < numitems; i++)
            {
                XMLindex = string.Format("[{0}]",i+1);

                BusinessFacade.CustomDialogControlDataItem item = new BusinessFacade.CustomDialogControlDataItem();
                // Value is the field the data editor binds; Display becomes the node text.
                item.Value = form.businessfacade.QueryXMLNode(XPath + XMLindex + "/VALUE");
                item.Display = form.businessfacade.QueryXMLNode(XPath + XMLindex + "/DISPLAY");

                TreeNode treenode = new TreeNode();
                // Every list item uses the Text image, whatever its parent control's type.
                treenode.ImageIndex = (int)CustomDialogTreeImages.TextImage;
                treenode.SelectedImageIndex = (int)CustomDialogTreeImages.TextImage;
                treenode.Text = item.Display;
                treenode.Tag = item;
                ParentNode.Nodes.Add(treenode);
            }
        }

        #endregion

        #region Add Item method

        private void AddNewDialogItem()
        {
            BusinessFacade.CustomDialogItem item = new BusinessFacade.CustomDialogItem();
            // The number comes from the count of top-level nodes, so with two dialogs the new one
            // is named "New Dialog3".
            item.Name = "New Dialog" + (CustomDialogTree.Nodes.Count + 1);

            // just set these to default values
            item.Header = "Enter dialog header text here";
            // Placeholder text that the user overwrites in the dialog editor.
            item.Description = "Enter dialog description text here";

            TreeNode treenode = new TreeNode();
            treenode.ImageIndex = (int)CustomDialogTreeImages.DialogImage;
            treenode.SelectedImageIndex = (int)CustomDialogTreeImages.DialogImage;
            treenode.Text = item.Name;
            treenode.Tag = item;
            CustomDialogTree.Nodes.Add(treenode);
            // Starts in-place renaming. The node is not selected, so the editor keeps showing the
            // previous selection.
            treenode.BeginEdit();
        }

        private void AddNewDialogControlItem()
        {
            // The button starts enabled and stays so when the last node is removed, so it can be
            // clicked with no node selected; nothing is added then.
            if (CustomDialogTree.SelectedNode == null)
                return;
            BusinessFacade.CustomDialogControlItem item = new BusinessFacade.CustomDialogControlItem();
            // The number comes from the selected node's child count, so a dialog with one control
            // gets "New Control2".
            item.Name = "New Control" + (CustomDialogTree.SelectedNode.Nodes.Count + 1);
            // New controls default to Text, which gives image index 6; with this type, AfterSelect
            // shows the label box.
            item.ControlType = "Text";
            item.Label = "Enter control text here";

            TreeNode treenode = new TreeNode();
            treenode.ImageIndex = this.GetDialogControlImage(item.ControlType);
            treenode.SelectedImageIndex = treenode.ImageIndex;
            treenode.Text = item.Label;
            treenode.Tag = item;
            // Expanding the parent keeps the new child visible for selection and renaming.
            CustomDialogTree.SelectedNode.Expand();
            CustomDialogTree.SelectedNode.Nodes.Add(treenode);
            // Selecting the new node raises BeforeSelect for the old node, then AfterSelect, which
            // binds the control editor to the new item.
            CustomDialogTree.SelectedNode = treenode;
            // Renaming here sets the item's Label through AfterLabelEdit.
            treenode.BeginEdit();
        }

        private void AddNewDialogControlDataItem()
        {
            // As in AddNewDialogControlItem, the button can be clicked with no node selected.
            if (CustomDialogTree.SelectedNode == null)
                return;
            BusinessFacade.CustomDialogControlDataItem item = new BusinessFacade.CustomDialogControlDataItem();
            // Default values: Value is then edited in the data editor, and Display by renaming the
            // node.
            item.Value = "Value";
            item.Display = "Display";

            TreeNode treenode = new TreeNode();
            treenode.ImageIndex = (int)CustomDialogTreeImages.TextImage;
            treenode.SelectedImageIndex = (int)CustomDialogTreeImages.TextImage;
            // As when loading, a list item's node shows its Display text.
            treenode.Text = item.Display;
            treenode.Tag = item;
            CustomDialogTree.SelectedNode.Expand();
            CustomDialogTree.SelectedNode.Nodes.Add(treenode);
            // Selecting the new node raises AfterSelect, which shows the data editor and disables
            // both Add buttons.
            CustomDialogTree.SelectedNode = treenode;
            treenode.BeginEdit();
        }

        #endregion

        #region CustomDialogTree events

        private void CustomDialogTree_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            // The Tag's type decides which editor is bound. The Add buttons are enabled only where
            // a child of the right kind can go: controls under dialogs, and list items under combo
            // boxes.
            if (e.Node.Tag is BusinessFacade.CustomDialogItem)
            {
                BusinessFacade.CustomDialogItem item = (BusinessFacade.CustomDialogItem)e.Node.Tag;
                this.BindCustomDialogItemControls(item);

                AddControl.Enabled = true;
                AddData.Enabled = false;
            }
            if (e.Node.Tag is BusinessFacade.CustomDialogControlItem)
            {
                BusinessFacade.CustomDialogControlItem item = (BusinessFacade.CustomDialogControlItem)e.Node.Tag;
                this.BindCustomDialogControlItemControls(item);

                // A control cannot hold controls. Index 3 below is "ComboBox", the only type that
                // takes list items.
                AddControl.Enabled = false;
                // only enable if we need to AddData control type
                if (item.ControlType == this.customdialogitems[3])
                    AddData.Enabled = true;
                else
                    AddData.Enabled = false;

                // Indexes 2, 5 and 6 are CheckBox, RadioButtonGroup and Text. Only these types
                // show the label box; BlankLine, ComboBox and Edit hide it.
                if (item.ControlType == this.customdialogitems[2] || item.ControlType == this.customdialogitems[5] || item.ControlType == this.customdialogitems[6])
                {
                    this.subcontrolform.labellabel.Visible = true;
                    this.subcontrolform.label.Visible = true;
                }
                else
                {
                    this.subcontrolform.labellabel.Visible = false;
                    this.subcontrolform.label.Visible = false;
                }
            }
            if (e.Node.Tag is BusinessFacade.CustomDialogControlDataItem)
            {
                BusinessFacade.CustomDialogControlDataItem item = (BusinessFacade.CustomDialogControlDataItem)e.Node.Tag;
                this.BindCustomDialogControlDataItemControls(item);

                // List items have no children of either kind.
                AddControl.Enabled = false;
                AddData.Enabled = false;
            }
        }

        #endregion

        #region AddControl button events

        /// <summary>
        /// Until this handler runs, currentcontrolform is null, and selecting any node would fail
        /// in the Bind methods.
        /// </summary>
        private void CustomDialogPanel_Load(object sender, System.EventArgs e)
        {
            // first Initialize DialogForm control

            subdialogform.Location = PlaceHolder.Location;
            // Each sub-form takes PlaceHolder's bounds and anchoring, so it fills that area of the
            // Attributes box and resizes with it.
            subdialogform.Size = PlaceHolder.Size;
            subdialogform.Anchor = PlaceHolder.Anchor;
            // Setting Parent adds the sub-form to the group box's controls.
            subdialogform.Parent = ControlFormContainer;
            subdialogform.Visible = false;

            // Next Initialize ControlForm control

            subcontrolform.Location = PlaceHolder.Location;
            subcontrolform.Size = PlaceHolder.Size;
            subcontrolform.Anchor = PlaceHolder.Anchor;
            subcontrolform.Parent = ControlFormContainer;
            subcontrolform.Visible = false;

            // Set the Control Types
            subcontrolform.controltype.Items.AddRange(this.GetControlTypes());

            // Next Initialize DataForm control

            subdataform.Location = PlaceHolder.Location;
            subdataform.Size = PlaceHolder.Size;
            subdataform.Anchor = PlaceHolder.Anchor;
            subdataform.Parent = ControlFormContainer;
            subdataform.Visible = false;

            // Makes the dialog editor the current one, so the first Bind call has a form to hide.
            this.Show(subdialogform);
        }

        private void Show(UserControl usercontrol)
        {
            // Recorded so that the next Bind method hides this sub-form before showing another.
            this.currentcontrolform = usercontrol;
            this.currentcontrolform.Show();
        }

        private void AddDialog_Click(object sender, System.EventArgs e)
        {
            this.AddNewDialogItem();
        }

        private void AddControl_Click(object sender, System.EventArgs e)
        {
            this.AddNewDialogControlItem();
        }

        private void AddData_Click(object sender, System.EventArgs e)
        {
            this.AddNewDialogControlDataItem();
        }

        private void RemoveItem_Click(object sender, System.EventArgs e)
        {
            // Removes the node together with all its children, for example a dialog with its
            // controls and their list items. With nothing selected, the click does nothing.
            if (CustomDialogTree.SelectedNode != null)
                CustomDialogTree.SelectedNode.Remove();
        }

        private void CustomDialogTree_AfterLabelEdit(object sender, System.Windows.Forms.NodeLabelEditEventArgs e)
        {
            // The new label is what each item's node shows: a dialog's Name, a control's Label
            // (also shown in the editor) or a list item's Display. It is null when the edit is
            // cancelled or left unchanged.
            if (e.Label == null)
                return;
            if (e.Node.Tag is BusinessFacade.CustomDialogItem)
                ((BusinessFacade.CustomDialogItem)e.Node.Tag).Name = e.Label;
            if (e.Node.Tag is BusinessFacade.CustomDialogControlItem)
            {
                ((BusinessFacade.CustomDialogControlItem)e.Node.Tag).Label = e.Label;
                // Keeps the editor's label box in step with the rename. Otherwise BeforeSelect
                // would copy the old text back over it when the node is left.
                subcontrolform.label.Text = e.Label;
            }
            if (e.Node.Tag is BusinessFacade.CustomDialogControlDataItem)
                ((BusinessFacade.CustomDialogControlDataItem)e.Node.Tag).Display = e.Label;
        }

        private void CustomDialogTree_BeforeSelect(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
        {
            // SelectedNode is still the node being left; a control keeps the label typed in the
            // editor.
            if (CustomDialogTree.SelectedNode != null && CustomDialogTree.SelectedNode.Tag is BusinessFacade.CustomDialogControlItem)
            {
                // The node text is updated too, so the tree shows the label typed in the editor.
                CustomDialogTree.SelectedNode.Text = subcontrolform.label.Text;
                ((BusinessFacade.CustomDialogControlItem)CustomDialogTree.SelectedNode.Tag).Label = subcontrolform.label.Text;
            }
        }

        #endregion
    }
}
