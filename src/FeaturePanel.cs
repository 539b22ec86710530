using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml.XPath;
using System.Resources;
using System.Reflection;
using System.IO;

namespace PopulateMSI
{

	public class FeaturePanel : UserControl, IPanelInterface
	{

		private Label label1;
		private GroupBox groupBox1;

		private Label label4;
		private Label label3;
		private Label label2;
		private Label label5;

		public TreeView FeatureTree;
		private System.ComponentModel.IContainer components;

		public ListBox FeatureComponents;
		private TextBox FeatureDescription;
		private TextBox FeatureTitle;
		private ComboBox FeatureRequired;
		private BindingSource featureitemsource = new BindingSource();
		private Button AddFeature;
		private Button AddSubFeature;
		private Button DeleteFeature;
		private System.Windows.Forms.ToolTip toolTip1;

		private System.Windows.Forms.ImageList imagelist = new System.Windows.Forms.ImageList();
		private string ErrorText;

		public FeaturePanel()
		{
			InitializeComponent();

			System.Reflection.Assembly myAssembly = System.Reflection.Assembly.GetExecutingAssembly();

			// Initialize the TreeView control.
			System.Drawing.Bitmap FeatureImage;
			FeatureImage = new Bitmap(myAssembly.GetManifestResourceStream(
										"PopulateMSI.Presentation.Images.FeatureImage.bmp"));

			// The top-left pixel colour is used as the transparent colour, so the bitmap's
			// background corner sets what is masked out of the tree icon.
			imagelist.Images.Add(FeatureImage, FeatureImage.GetPixel(0,0));
			FeatureTree.ImageList = imagelist;
			FeatureTree.HideSelection = false;            
			FeatureTree.LabelEdit = true;           
			FeatureTree.Focus();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}


		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.label1 = new System.Windows.Forms.Label();
			this.FeatureTree = new System.Windows.Forms.TreeView();
			this.AddFeature = new System.Windows.Forms.Button();
			this.AddSubFeature = new System.Windows.Forms.Button();
			this.DeleteFeature = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.FeatureComponents = new System.Windows.Forms.ListBox();
			this.label5 = new System.Windows.Forms.Label();
			this.FeatureDescription = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.FeatureTitle = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.FeatureRequired = new System.Windows.Forms.ComboBox();
			this.label3 = new System.Windows.Forms.Label();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(100, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "Features";
			// 
			// FeatureTree
			// 
			this.FeatureTree.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left)));
			this.FeatureTree.ImageIndex = -1;
			this.FeatureTree.Location = new System.Drawing.Point(8, 24);
			this.FeatureTree.Name = "FeatureTree";
			this.FeatureTree.SelectedImageIndex = -1;
			this.FeatureTree.Size = new System.Drawing.Size(328, 368);
			this.FeatureTree.TabIndex = 1;
			this.toolTip1.SetToolTip(this.FeatureTree, "The features and subfeatures of your application");
			this.FeatureTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.FeatureTree_AfterSelect);
			this.FeatureTree.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.FeatureTree_BeforeSelect);
			// 
			// AddFeature
			// 
			this.AddFeature.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.AddFeature.Location = new System.Drawing.Point(8, 400);
			this.AddFeature.Name = "AddFeature";
			this.AddFeature.Size = new System.Drawing.Size(104, 32);
			this.AddFeature.TabIndex = 2;
			this.AddFeature.Text = "Add Feature";
			this.AddFeature.Click += new System.EventHandler(this.AddFeature_Click);
			// 
			// AddSubFeature
			// 
			this.AddSubFeature.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.AddSubFeature.Location = new System.Drawing.Point(120, 400);
			this.AddSubFeature.Name = "AddSubFeature";
			this.AddSubFeature.Size = new System.Drawing.Size(120, 32);
			this.AddSubFeature.TabIndex = 3;
			this.AddSubFeature.Text = "Add Sub Feature";
			this.AddSubFeature.Click += new System.EventHandler(this.AddSubFeature_Click);
			// 
			// DeleteFeature
			// 
			this.DeleteFeature.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.DeleteFeature.Location = new System.Drawing.Point(248, 400);
			this.DeleteFeature.Name = "DeleteFeature";
			this.DeleteFeature.Size = new System.Drawing.Size(112, 32);
			this.DeleteFeature.TabIndex = 4;
			this.DeleteFeature.Text = "Delete Feature";
			this.DeleteFeature.Click += new System.EventHandler(this.DeleteFeature_Click);
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox1.Controls.Add(this.FeatureComponents);
			this.groupBox1.Controls.Add(this.label5);
			this.groupBox1.Controls.Add(this.FeatureDescription);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.FeatureTitle);
			this.groupBox1.Controls.Add(this.label4);
			this.groupBox1.Controls.Add(this.FeatureRequired);
			this.groupBox1.Controls.Add(this.label3);
			this.groupBox1.Location = new System.Drawing.Point(344, 16);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(368, 376);
			this.groupBox1.TabIndex = 18;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Attributes";
			// 
			// FeatureComponents
			// 
			this.FeatureComponents.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.FeatureComponents.ItemHeight = 16;
			this.FeatureComponents.Location = new System.Drawing.Point(8, 184);
			this.FeatureComponents.Name = "FeatureComponents";
			this.FeatureComponents.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.FeatureComponents.Size = new System.Drawing.Size(352, 180);
			this.FeatureComponents.Sorted = true;
			this.FeatureComponents.TabIndex = 9;
			this.toolTip1.SetToolTip(this.FeatureComponents, "These are the various components that make up your application");
			this.FeatureComponents.Leave += new System.EventHandler(this.FeatureComponents_Leave);
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(8, 168);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(184, 16);
			this.label5.TabIndex = 8;
			this.label5.Text = "Components";
			// 
			// FeatureDescription
			// 
			this.FeatureDescription.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.FeatureDescription.Location = new System.Drawing.Point(8, 88);
			this.FeatureDescription.Name = "FeatureDescription";
			this.FeatureDescription.Size = new System.Drawing.Size(352, 22);
			this.FeatureDescription.TabIndex = 7;
			this.FeatureDescription.Text = "";
			this.toolTip1.SetToolTip(this.FeatureDescription, "Will appear as the description of the feature in the Custom Setup Dialog");
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 72);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(144, 16);
			this.label2.TabIndex = 6;
			this.label2.Text = "Description";
			// 
			// FeatureTitle
			// 
			this.FeatureTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.FeatureTitle.Location = new System.Drawing.Point(8, 40);
			this.FeatureTitle.Name = "FeatureTitle";
			this.FeatureTitle.Size = new System.Drawing.Size(352, 22);
			this.FeatureTitle.TabIndex = 5;
			this.FeatureTitle.Text = "";
			this.toolTip1.SetToolTip(this.FeatureTitle, "Will appear as the name of the feature in the Custom Setup Dialog");
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(8, 24);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(96, 16);
			this.label4.TabIndex = 4;
			this.label4.Text = "Title";
			// 
			// FeatureRequired
			// 
			this.FeatureRequired.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.FeatureRequired.Items.AddRange(new object[] {
																 "No",
																 "Yes"});
			this.FeatureRequired.Location = new System.Drawing.Point(8, 136);
			this.FeatureRequired.Name = "FeatureRequired";
			this.FeatureRequired.Size = new System.Drawing.Size(352, 24);
			this.FeatureRequired.TabIndex = 3;
			this.toolTip1.SetToolTip(this.FeatureRequired, "Specifies that the component is part of the minimum install set");
			this.FeatureRequired.SelectedIndexChanged += new System.EventHandler(this.FeatureRequired_SelectedIndexChanged);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 120);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(208, 16);
			this.label3.TabIndex = 2;
			this.label3.Text = "Feature Required";
			// 
			// FeaturePanel
			// 
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.DeleteFeature);
			this.Controls.Add(this.AddSubFeature);
			this.Controls.Add(this.AddFeature);
			this.Controls.Add(this.FeatureTree);
			this.Controls.Add(this.label1);
			this.Name = "FeaturePanel";
			this.Size = new System.Drawing.Size(800, 456);
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#region Custom Code

		public void InitPanel()
		{
			// Clear out the controls
			FeatureTree.Nodes.Clear();
			FeatureComponents.Items.Clear();
		}


		public void NewPanel()
		{
			// Do nothing
		}

		public void LoadPanel()
		{
			LoadComponents();
			// Features are loaded after components, because SetFeatureComponents looks each linked
			// component up in FeatureComponents and skips any name not already listed.
			LoadFeatures("/POPULATEMSI/INSTALL", null);
			if (FeatureTree.Nodes.Count > 0)
			{
				FeatureTree.SelectedNode = FeatureTree.Nodes[0];
				FeatureTree.Nodes[0].Expand();
			}
		}

		public void ShowPanel()
		{
			// Initialize Components on Show because maybe directory and file editing
			// has been done and therefore needs to be associated. If directory or
			// file being done after this page there are no associated components
		
			InitComponents(((PopulateMSIForm)this.Parent).directorypanel.DirectoryTree.Nodes[0]);

			// The default feature is created only when nothing was loaded, so a feature tree
			// loaded from a project is left as it is.
			if (FeatureTree.Nodes.Count == 0)
				InitFeatures();		
		}


		public string GetHeaderText()
		{
			return "Feature Page";
		}

		public string GetDescriptionText()
		{
			return "You can group your application's functionality into components and assign them to features";
		}

		public string GetErrorText()
		{
			return ErrorText;
		}

		public bool ValidatePanel()
		{
			// Validate that all Components Have a Feature
			ArrayList associatedcomponentlist = new ArrayList();
			ErrorText = "";
			// Components are compared by Name against the lists stored in the node Tags of every
			// top-level feature, including all subfeatures.
			foreach(TreeNode node in FeatureTree.Nodes)
				GetAssociatedComponentList(node, associatedcomponentlist);
			foreach(BusinessFacade.ComponentItem componentitem in FeatureComponents.Items)
			{
				if(associatedcomponentlist.IndexOf(componentitem.Name) == -1)
				{
					// The heading is added only once, before the first component without a
					// feature.
					if(ErrorText.Length == 0)
						ErrorText = "The following components are not associated with any feature: \n\n";
			
					ErrorText += componentitem.Name + "\n";
				}
			}

			if(ErrorText.Length > 0)
				return false;

			return true;
		}

		//Load Features
		public void LoadFeatures(string XPath, TreeNode ParentNode)
		{
			TreeNode ChildNode;
			PopulateMSIForm populatemsiform = (PopulateMSIForm)this.Parent;

			// Each level of recursion appends "/FEATURE[n]". For example, the second subfeature of
			// the first top-level feature is read from
			// "/POPULATEMSI/INSTALL/FEATURE[1]/FEATURE[2]".
			XPath += "/FEATURE";

			int nodecount = populatemsiform.businessfacade.QueryXMLNodeCount(XPath);
			for(int i=0;i<nodecount;i++)
			{
				// Child Nodes are 1 base and this is zero based
				string NodeIndex = String.Format("[{0}]", (i+1));
				// Shortcut features are kept out of the tree, and so are any subfeatures beneath
				// them, since recursion never reaches those.
				if(populatemsiform.businessfacade.QueryXMLNode(XPath + NodeIndex + "/SHORTCUTFEATURE") == "Yes")
					continue;
			
				// Now get the Details of the Feature
				BusinessFacade.FeatureItem featureitem = new BusinessFacade.FeatureItem();
				featureitem.Name = populatemsiform.businessfacade.QueryXMLNode(XPath + NodeIndex + "/NAME");
				featureitem.Title = populatemsiform.businessfacade.QueryXMLNode(XPath + NodeIndex + "/TITLE");
				featureitem.Description = populatemsiform.businessfacade.QueryXMLNode(XPath + NodeIndex + "/DESCRIPTION");
				featureitem.Required = populatemsiform.businessfacade.QueryXMLNode(XPath + NodeIndex + "/MINIMUMINSTALL");
				// A missing or empty MINIMUMINSTALL value is treated as a required feature.
				if(featureitem.Required.Length == 0)
					featureitem.Required = "Yes";
			
				// Now add to the Tree
				ChildNode = new TreeNode();
				ChildNode.Text = featureitem.Name;
				// Index 0 is the single feature bitmap added to imagelist in the constructor.
				ChildNode.ImageIndex = 0;
				ChildNode.SelectedImageIndex = 0;
				ChildNode.Tag = featureitem;

				if(ParentNode == null)
					FeatureTree.Nodes.Add(ChildNode);
				else
					ParentNode.Nodes.Add(ChildNode);

				// Components are attached before recursing, so every node already has its Tag and
				// component list when its children are added under it.
				SetFeatureComponents(XPath + NodeIndex, ChildNode);
				LoadFeatures(XPath + NodeIndex, ChildNode);
			}
		}

		private void LoadComponents()
		{
			PopulateMSIForm populatemsiform = (PopulateMSIForm)this.Parent;

			string XPath = "/POPULATEMSI/INSTALL/COMPONENT";
			int nodecount = populatemsiform.businessfacade.QueryXMLNodeCount(XPath);

			for(int i=0;i<nodecount;i++)
			{
				// Child Nodes are 1 base and this is zero based
				string NodeIndex = String.Format("[{0}]", (i+1));

				// Check to see if it is a Shortcut of a Directory
				if(populatemsiform.businessfacade.QueryXMLNode(XPath + NodeIndex + "/SHORTCUTFEATURE") == "Yes")
					continue;

				// Now get the Details of the Component and store it in an Item
				BusinessFacade.ComponentItem componentitem = new BusinessFacade.ComponentItem();
				componentitem.Name = populatemsiform.businessfacade.QueryXMLNode(XPath + NodeIndex + "/NAME");
				componentitem.Directory = populatemsiform.businessfacade.QueryXMLNode(XPath + NodeIndex + "/DIRECTORY");
				componentitem.Guid = populatemsiform.businessfacade.QueryXMLNode(XPath + NodeIndex + "/GUID");

				FeatureComponents.Items.Add(componentitem);
			}
		}

		// Add the Feature Component for a particular Feature
		private void SetFeatureComponents(string XPath, TreeNode ParentNode)
		{
			string name, xpath, nodeindex, component;
			int nodecount, index;
			PopulateMSIForm populatemsiform = (PopulateMSIForm)this.Parent;

			// Get the feature name
			name = populatemsiform.businessfacade.QueryXMLNode(XPath + "/NAME");
			// Links are looked up by feature name, so two features with the same NAME would share
			// the same component set.
			xpath = "/POPULATEMSI/INSTALL/FEATURECOMPONENT[FEATURE=\"" + name + "\"]";

			// Add up the components associated with this feature
			nodecount = populatemsiform.businessfacade.QueryXMLNodeCount(xpath);
			BusinessFacade.FeatureItem featureitem = (BusinessFacade.FeatureItem)ParentNode.Tag;
			featureitem.Components.Clear();
			for(int i=0; i<nodecount; i++) 
			{
				nodeindex = String.Format("[{0}]", (i+1));
				component = populatemsiform.businessfacade.QueryXMLNode(xpath + nodeindex + "/COMPONENT");
				// FindStringExact returns the first item whose whole text is the given string,
				// ignoring case, or -1 if none is. Names that are not found are dropped without
				// notice.
				if((index = FeatureComponents.FindStringExact(component))!= -1)
				{
					featureitem.Components.Add((BusinessFacade.ComponentItem)FeatureComponents.Items[index]);
				}
			}
		}

		private void InitFeatures()
		{
			PopulateMSIForm populatemsiform = (PopulateMSIForm)this.Parent;
			BusinessFacade.FeatureItem featureitem = new BusinessFacade.FeatureItem();
			TreeNode node;

			featureitem.Name = populatemsiform.directorypanel.DirectoryTree.Nodes[0].Text;
			featureitem.Title = featureitem.Name + " Title";
			featureitem.Description = featureitem.Name + " Description";
			featureitem.Required = "Yes";
			// The default root feature owns every component, so ValidatePanel passes until the
			// user moves components elsewhere.
			featureitem.Components.AddRange(FeatureComponents.Items);

			node = new TreeNode();
			node.Text = featureitem.Name;
			node.Tag = featureitem;

			FeatureTree.Nodes.Add(node);
			FeatureTree.Nodes[0].Expand();
			FeatureTree.SelectedNode = FeatureTree.Nodes[0];			
		}

		// Checks the Directory Nodes and Loads the Components into the 
		// child nodes
		public void InitComponents(TreeNode ParentNode)
		{
			// First Process Child Nodes
			foreach (TreeNode childnode in ParentNode.Nodes)
			{
				// Only Directory Items
				if(childnode.Tag as BusinessFacade.DirectoryItem != null)
				{
					AddDirectoryComponent(childnode);
					InitComponents(childnode);
				}
			}

			// Now process the ParentNode
			AddDirectoryComponent(ParentNode);
		}

		// Add a Component Associated with the Directory Node IF it has files
		// OR it has no directories and no files
		private void AddDirectoryComponent(TreeNode node)
		{
			// Only add the Node if it is checked
			if(node.Tag as BusinessFacade.DirectoryItem != null && node.Checked == true)
			{
				PopulateMSIForm populatemsiform = this.Parent as PopulateMSIForm;
				BusinessFacade.DirectoryItem directoryitem = node.Tag as BusinessFacade.DirectoryItem;
				string componentname = Utils.BuildComponentNameFromPath(directoryitem.Path + Path.DirectorySeparatorChar + directoryitem.Name);

				// Conditions for association of components are 
				//	1. Have Files
				//	2. Do not have Files and Do not have Directories
				// Exclude Above these in all other cases
				if(HasFiles(node) || (!HasDirectories(node) && !HasFiles(node)))
				{
					// The exact-match check stops a second component with the same name from being
					// added when the page is shown again.
					if(!(populatemsiform.featurepanel.FeatureComponents.FindStringExact(componentname) >= 0))
					{
						BusinessFacade.ComponentItem componentitem = new BusinessFacade.ComponentItem();
						componentitem.Name = componentname;
						componentitem.Directory = componentname;
						// The "B" format wraps the GUID in braces with hyphens, and ToUpper then
						// makes the hex digits uppercase.
						componentitem.Guid = System.Guid.NewGuid().ToString("B").ToUpper();
						populatemsiform.featurepanel.FeatureComponents.Items.Add(componentitem);
					}
				}
			}
		}

		// Returns TRUE if a Directory Node has one or more Child Nodes that are 
		// of type Directory Node
		public bool HasDirectories(TreeNode ParentNode)
		{
			foreach (TreeNode node in ParentNode.Nodes)
			{
				if(node.Tag as BusinessFacade.DirectoryItem != null)
					return true;
			}
			return false;
		}
		// Returns TRUE if a Directory Node has one or more Child Nodes that are 
		// of type File Node
		public bool HasFiles(TreeNode ParentNode)
		{
			foreach (TreeNode node in ParentNode.Nodes)
			{
				if(node.Tag as BusinessFacade.FileItem != null)
					return true;
			}
			return false;
		}

		private void BindControls(BusinessFacade.FeatureItem featureitem)
		{
			// First clear out Bindings
			FeatureTitle.DataBindings.Clear();
			// A cleared binding still writes its control's value on validation, into
			// featureitemsource's current item, so edits go only to the newly selected feature
			// item.
			FeatureDescription.DataBindings.Clear();
			FeatureRequired.DataBindings.Clear();

			// Now redo the Bindings
			if(featureitem != null)
			{
				featureitemsource.DataSource = featureitem;
				FeatureTitle.DataBindings.Add("Text", featureitemsource, "Title");
				FeatureDescription.DataBindings.Add("Text", featureitemsource, "Description");
				FeatureRequired.DataBindings.Add("SelectedItem", featureitemsource, "Required");
				// Each assignment adds one more selected row, so after this loop every component
				// of the feature is highlighted.
				foreach (BusinessFacade.ComponentItem item in featureitem.Components)
					FeatureComponents.SelectedItem = item;
			}
		}

		private void AddNewFeature(TreeNode ParentNode)
		{
			// Create a new Data Source Item
			BusinessFacade.FeatureItem featureitem = new BusinessFacade.FeatureItem();
			// Initialize the Data Source Item
			featureitem.Title = "Title";
			featureitem.Description = "Description";
			featureitem.Required = "No";
			
			// Now create a Node in the Tree
			TreeNode ChildNode = new TreeNode();
			ChildNode.Text = "New Feature";
			ChildNode.ImageIndex = 0;
			ChildNode.SelectedImageIndex = 0;
			ChildNode.Tag = featureitem;

			if(ParentNode == null)
				FeatureTree.Nodes.Add(ChildNode);
			else
				ParentNode.Nodes.Add(ChildNode);

			FeatureTree.SelectedNode = ChildNode;

			// Enable Label Editing Only for add
			ChildNode.BeginEdit();
		}

		#endregion

		private void FeatureTree_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			// Switch the Controls over to the Tag for the Tree Node
			BusinessFacade.FeatureItem featureitem = (BusinessFacade.FeatureItem)e.Node.Tag;

			FeatureTitle.Clear();
			FeatureDescription.Clear();
			FeatureRequired.SelectedItem = "No";

			// Clear Out the Component Selection
			FeatureComponents.ClearSelected();
			
			BindControls(featureitem);

			// Enable and Disable the controls depends on what is selected
			if(FeatureTree.SelectedNode == FeatureTree.Nodes[0])
				DeleteFeature.Enabled = false;
			else 
				DeleteFeature.Enabled = true;
		}
		#region Event Handlers
		
		private void FeatureRequired_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Show selected Tree To Reflect Changes in Combo Boxes
			FeatureTree.Focus();
		}

		private void AddFeature_Click(object sender, EventArgs e)
		{
			AddNewFeature(null);
		}

		private void AddSubFeature_Click(object sender, EventArgs e)
		{
			// When no node is selected, SelectedNode is null and the new feature is added at the
			// top level.
			AddNewFeature(FeatureTree.SelectedNode);	
		}

		private void DeleteFeature_Click(object sender, EventArgs e)
		{
			FeatureTree.SelectedNode.Remove();
		}

		/// <summary>
		/// Stores the selection in the selected feature as leaving its node does, so Next and a
		/// save see it without another node being selected.
		/// </summary>
		private void FeatureComponents_Leave(object sender, EventArgs e)
		{
			FeatureTree_BeforeSelect(sender, null);
		}

		/// <summary>
		/// This runs before AfterSelect, while SelectedNode is still the node being left. It saves
		/// that node's list selection into its Tag before BindControls replaces the selection.
		/// Reversing this order would lose the user's choices.
		/// </summary>
		private void FeatureTree_BeforeSelect(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
		{
			// Store the Components Selecting in the Parent Node
			if(FeatureTree.SelectedNode != null && FeatureTree.SelectedNode.Tag != null)
			{
				BusinessFacade.FeatureItem featureitem = (BusinessFacade.FeatureItem)FeatureTree.SelectedNode.Tag;
				featureitem.Components.Clear();
				// The feature's component list is replaced, not merged, so it always matches
				// exactly what was selected when the user left the node.
				featureitem.Components.AddRange(FeatureComponents.SelectedItems);
			}
		}

		public void GetAssociatedComponentList(TreeNode node, ArrayList associatedcomponentlist)
		{
			BusinessFacade.FeatureItem featureitem = node.Tag as BusinessFacade.FeatureItem;
			// Every node reached here must carry a feature item Tag, otherwise the foreach loop
			// throws.
			foreach(BusinessFacade.ComponentItem componentitem in featureitem.Components)
			{
				if(associatedcomponentlist.IndexOf(componentitem.Name) == -1)
					associatedcomponentlist.Add(componentitem.Name);
			}

			foreach(TreeNode childnode in node.Nodes)
			{
				GetAssociatedComponentList(childnode, associatedcomponentlist);
			}
		}

		#endregion
	}
}
