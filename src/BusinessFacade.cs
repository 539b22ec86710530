using System;
using System.Collections;
using System.IO;
using System.Xml;

namespace PopulateMSI
{
	/// <summary>
	/// Holds the open install project: its header, the project XML the panels read and the build
	/// writes, and the per-user settings kept across runs.
	/// </summary>
	public class BusinessFacade
	{
		public HeaderItem header;

		private string projectFilePath;
		private XmlDocument xmldoc;

		public BusinessFacade()
		{
			Init();
		}

		#region Item classes
		public class HeaderItem
		{
			public string Name { get; set; } = "";
			public string Title { get; set; } = "";
			public string Version { get; set; } = "";
			public string PreviousVersion { get; set; } = "";
			public string Manufacturer { get; set; } = "";
			public string Keywords { get; set; } = "";
			public string Comments { get; set; } = "";
			public string PackageCode { get; set; } = "";
			public string ProductCode { get; set; } = "";
		}

		public class DirectoryItem
		{
			public string Name = "";
			public string ShortName = "";
			public string Path = "";
		}

		public class FileItem
		{
			public string Name = "";
			public string ShortName = "";
			public string Component = "";
			public string[] Shortcuts = new string[0];
			public string Description { get; set; } = "";
			public string IconFilePath { get; set; } = "";
			public string Version { get; set; } = "";
			public string AddToGacOrRegisterModule { get; set; } = "No";
		}

		public class ComponentItem
		{
			public string Name = "";
			public string Directory = "";
			public string Guid = "";
			public bool IsShortcutFeature;

			/// <summary>
			/// The feature page's list box shows and finds components by this text.
			/// </summary>
			public override string ToString()
			{
				return Name;
			}
		}

		public class FeatureItem
		{
			public string Name = "";
			public bool IsShortcutFeature;
			public ArrayList Components = new ArrayList();
			public string Title { get; set; } = "";
			public string Description { get; set; } = "";
			public string Required { get; set; } = "";
		}

		public class CustomDialogItem
		{
			public string Name = "";
			public string Component = "";
			public string Header { get; set; } = "";
			public string Description { get; set; } = "";
		}

		public class CustomDialogControlItem
		{
			public string Name = "";
			public string Label = "";
			public string ControlType { get; set; } = "";
		}

		public class CustomDialogControlDataItem
		{
			public string Display = "";
			public string Value { get; set; } = "";
		}
		#endregion

		#region Project
		public string ProjectFilePath
		{
			get { return projectFilePath; }
		}

		public void SetProjectFilePath(string path)
		{
			projectFilePath = path;
		}

		/// <summary>
		/// Starts a fresh project, so a later New finds nothing of a project opened before it.
		/// </summary>
		public void Init()
		{
			header = new HeaderItem();
			projectFilePath = "";
			InitXML();
		}

		public LicenseKey.LicenseKeyStruct CheckLicenseKey()
		{
			return LicenseKey.CheckLicenseKey(GetUserConfigItem("LicenseKey"));
		}
		#endregion

		#region User settings
		private static string UserConfigFilePath()
		{
			return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "PopulateMSI"), "user.config");
		}

		private static XmlDocument LoadUserConfig()
		{
			XmlDocument config = new XmlDocument();
			try
			{
				config.Load(UserConfigFilePath());
			}
			catch
			{
				config.AppendChild(config.CreateElement("USERCONFIG"));
			}
			return config;
		}

		/// <summary>
		/// Returns "" for a setting that was never stored.
		/// </summary>
		public string GetUserConfigItem(string name)
		{
			return Text(LoadUserConfig().DocumentElement[name]);
		}

		public void SetUserConfigItem(string name, string value)
		{
			XmlDocument config = LoadUserConfig();
			XmlNode node = config.DocumentElement[name];
			if (node == null)
			{
				node = config.DocumentElement.AppendChild(config.CreateElement(name));
			}
			node.InnerText = value;
			Directory.CreateDirectory(Path.GetDirectoryName(UserConfigFilePath()));
			config.Save(UserConfigFilePath());
		}
		#endregion

		#region Project XML
		public bool LoadInstall(string path)
		{
			try
			{
				xmldoc.Load(path);
				return true;
			}
			catch
			{
				return false;
			}
		}

		public int QueryXMLNodeCount(string xpath)
		{
			return xmldoc.SelectNodes(xpath).Count;
		}

		/// <summary>
		/// The text of the first node the XPath selects, or "" when there is none.
		/// </summary>
		public string QueryXMLNode(string xpath)
		{
			return Text(xmldoc.SelectSingleNode(xpath));
		}

		public void InitXML()
		{
			xmldoc = new XmlDocument();
		}

		/// <summary>
		/// Appends a new element to parentelement, or makes it the document element when
		/// parentelement is null.
		/// </summary>
		public XmlElement AddXMLNode(XmlElement parentelement, string NodeName, string NodeText)
		{
			XmlElement element = xmldoc.CreateElement(NodeName);
			element.InnerText = NodeText;
			if (parentelement == null)
			{
				xmldoc.AppendChild(element);
			}
			else
			{
				parentelement.AppendChild(element);
			}
			return element;
		}

		public void SaveInstall(string path)
		{
			xmldoc.Save(path);
		}

		/// <summary>
		/// Follows a path relative to the install source folder, e.g. "\app\bin", down the
		/// DIRECTORY elements of the project, starting with the root folder's name. Returns the
		/// element, or null when the project does not hold that folder.
		/// </summary>
		private XmlElement FindDirectoryElement(string[] names, int count)
		{
			XmlNode parent = xmldoc.SelectSingleNode("/POPULATEMSI/INSTALL");
			for (int i = 0; i < count; i++)
			{
				parent = FindChildElement(parent, "DIRECTORY", names[i]);
			}
			return (XmlElement) parent;
		}

		private static XmlElement FindChildElement(XmlNode parent, string tag, string name)
		{
			if (parent != null)
			{
				foreach (XmlNode child in parent.SelectNodes(tag))
				{
					if (child["NAME"] != null && child["NAME"].InnerText == name)
					{
						return (XmlElement) child;
					}
				}
			}
			return null;
		}

		private static string[] SplitRelativePath(string relativePath)
		{
			return relativePath.Split(new char[] {Path.DirectorySeparatorChar}, StringSplitOptions.RemoveEmptyEntries);
		}

		private static string ChildText(XmlElement element, string tag)
		{
			return Text(element[tag]);
		}

		private static string Text(XmlNode node)
		{
			return (node == null) ? "" : node.InnerText;
		}

		public bool FindDirectory(string relativePath, DirectoryItem diritem)
		{
			string[] names = SplitRelativePath(relativePath);
			XmlElement DIRECTORY = FindDirectoryElement(names, names.Length);
			if (names.Length == 0 || DIRECTORY == null)
			{
				return false;
			}
			diritem.Name = ChildText(DIRECTORY, "NAME");
			diritem.ShortName = ChildText(DIRECTORY, "SHORTNAME");
			return true;
		}

		public bool FindFile(string sourceFolder, string relativePath, FileItem fileitem)
		{
			string[] names = SplitRelativePath(relativePath);
			if (names.Length < 2)
			{
				return false;
			}
			XmlElement FILE = FindChildElement(FindDirectoryElement(names, names.Length - 1), "FILE", names[names.Length - 1]);
			if (FILE == null)
			{
				return false;
			}

			fileitem.Name = ChildText(FILE, "NAME");
			fileitem.ShortName = ChildText(FILE, "SHORTNAME");
			fileitem.Description = ChildText(FILE, "DESCRIPTION");
			fileitem.Version = ChildText(FILE, "VERSION");
			fileitem.Component = ChildText(FILE, "COMPONENT");
			if (FILE["REGMODULE"] != null)
			{
				fileitem.AddToGacOrRegisterModule = FILE["REGMODULE"].InnerText;
			}

			XmlNodeList shortcuts = FILE.SelectNodes("SHORTCUT");
			fileitem.Shortcuts = new string[shortcuts.Count];
			for (int i = 0; i < shortcuts.Count; i++)
			{
				fileitem.Shortcuts[i] = shortcuts[i].InnerText;
			}

			// The file keeps only the icon's name; its folder is in the support files' ICON list.
			string icon = ChildText(FILE, "ICON");
			XmlElement ICON = (icon.Length == 0) ? null : FindChildElement(xmldoc.SelectSingleNode("/POPULATEMSI/SUPPORTFILES"), "ICON", icon);
			if (ICON != null)
			{
				fileitem.IconFilePath = ChildText(ICON, "LOCALPATH") + Path.DirectorySeparatorChar + icon;
			}
			return true;
		}
		#endregion
	}
}
