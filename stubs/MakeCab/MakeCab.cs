// Stand-in for MakeCab.exe, Windows' cabinet maker, which the Build runs from the PATH. It packs
// the files that a .ddf lists, one quoted path a line, into the cabinet that its
// CabinetNameTemplate and DiskDirectoryTemplate lines name, with Debian's gcab.
//   MakeCab.exe /f "x.ddf"
using System;
using System.IO;
using System.Text;

public class MakeCab
{
	public static int Main(string[] args)
	{
		if (args.Length != 2 || args[0].ToLower() != "/f")
		{
			Console.Error.WriteLine("usage: MakeCab.exe /f \"x.ddf\"");
			return 1;
		}

		string cabinet = "";
		string folder = "";
		StringBuilder files = new StringBuilder();
		foreach (string line in File.ReadAllLines(args[1]))
		{
			string text = line.Trim();
			if (text.StartsWith(".Set CabinetNameTemplate=", StringComparison.OrdinalIgnoreCase))
			{
				cabinet = text.Substring(text.IndexOf('=') + 1);
			}
			else if (text.StartsWith(".Set DiskDirectoryTemplate=", StringComparison.OrdinalIgnoreCase))
			{
				folder = text.Substring(text.IndexOf('=') + 1);
			}
			else if (text.Length > 0 && text[0] != '.')
			{
				files.Append(" " + Tool.Quote(text.Trim('"')));
			}
		}

		try
		{
			Tool.Run("gcab", "-c -n " + Tool.Quote(Path.Combine(folder, cabinet)) + files, null);
			return 0;
		}
		catch (Exception e)
		{
			Console.Error.WriteLine(e.Message);
			return 1;
		}
	}
}
