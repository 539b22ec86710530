// Stand-in for PopulateMSIGen.exe, the generator that the Build runs to turn the project XML into
// an installer package; it cannot be had here. It writes a real, minimal package through
// msitools' msibuild: the summary information and a Property table with ProductName,
// ProductVersion, Manufacturer and ProductCode. It copies each FILE of the project into the temp
// folder under a unique name and lists the copies in NAME.ddf for MakeCab. With /CAB it adds the
// cabinet to the package as a stream.
//   PopulateMSIGen.exe /XML "project.xml" [/CAB "x.cab"]
using System;
using System.IO;
using System.Xml;

public class PopulateMSIGen
{
	public static int Main(string[] args)
	{
		string xml = null;
		string cab = null;
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			if (args[i].ToUpper() == "/XML")
			{
				xml = args[i + 1];
			}
			else if (args[i].ToUpper() == "/CAB")
			{
				cab = args[i + 1];
			}
		}
		if (xml == null)
		{
			Console.Error.WriteLine("usage: PopulateMSIGen.exe /XML \"project.xml\" [/CAB \"x.cab\"]");
			return 1;
		}

		try
		{
			XmlDocument project = new XmlDocument();
			project.Load(xml);
			XmlNode HEADER = project.SelectSingleNode("/POPULATEMSI/HEADER");
			string folder = Path.GetDirectoryName(Path.GetFullPath(xml));
			string name = HEADER["NAME"].InnerText;
			string msi = Path.Combine(folder, name + ".msi");

			if (cab != null)
			{
				Tool.Run("msibuild", Tool.Quote(msi) + " -a " + Tool.Quote(Path.GetFileName(cab)) + " " + Tool.Quote(cab), null);
				return 0;
			}

			File.Delete(msi);
			Tool.Run("msibuild", Tool.Quote(msi) + " -s " + Tool.Quote(HEADER["TITLE"].InnerText) + " " + Tool.Quote(HEADER["MANUFACTURER"].InnerText) + " \"Intel;1033\" " + Tool.Quote(HEADER["PACKAGECODE"].InnerText), null);

			string idt = Path.Combine(Path.GetTempPath(), "Property.idt");
			File.WriteAllText(idt, "Property\tValue\ns72\tl0\nProperty\tProperty\n"
				+ "ProductName\t" + name + "\n"
				+ "ProductVersion\t" + HEADER["VERSION"].InnerText + "\n"
				+ "Manufacturer\t" + HEADER["MANUFACTURER"].InnerText + "\n"
				+ "ProductCode\t" + HEADER["PRODUCTCODE"].InnerText + "\n");
			Tool.Run("msibuild", Tool.Quote(msi) + " -i " + Tool.Quote(idt), null);
			File.Delete(idt);

			using (StreamWriter ddf = new StreamWriter(Path.Combine(folder, name + ".ddf")))
			{
				ddf.WriteLine(".Set CabinetNameTemplate=" + name + ".cab");
				ddf.WriteLine(".Set DiskDirectoryTemplate=" + folder);
				foreach (XmlNode DIRECTORY in project.SelectNodes("/POPULATEMSI/INSTALL/DIRECTORY"))
				{
					StageFiles(DIRECTORY, DIRECTORY["LOCALPATH"].InnerText, ddf);
				}
			}
			return 0;
		}
		catch (Exception e)
		{
			Console.Error.WriteLine(e.Message);
			return 1;
		}
	}

	/// <summary>
	/// Copies the files of the DIRECTORY element and of the folders under it, which sits in
	/// parentPath on disk.
	/// </summary>
	private static void StageFiles(XmlNode DIRECTORY, string parentPath, StreamWriter ddf)
	{
		string path = Path.Combine(parentPath, DIRECTORY["NAME"].InnerText);
		foreach (XmlNode FILE in DIRECTORY.SelectNodes("FILE"))
		{
			string staged = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + "_" + FILE["NAME"].InnerText);
			File.Copy(Path.Combine(path, FILE["NAME"].InnerText), staged);
			ddf.WriteLine(Tool.Quote(staged));
		}
		foreach (XmlNode SUBDIRECTORY in DIRECTORY.SelectNodes("DIRECTORY"))
		{
			StageFiles(SUBDIRECTORY, path, ddf);
		}
	}
}
