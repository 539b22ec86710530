// Stand-in for the interop assembly of Windows Installer's merge engine, a COM server that only
// Windows has. It keeps what a merge needs and hands the work that can be done here to msitools:
// ExtractCAB writes the module's MergeModule.CABinet stream with `msiinfo extract`, and
// CloseDatabase(true) records each merge in the package's MergedModule table with `msibuild -i`.
// The module's own tables are not merged into the package.
using System;
using System.Collections;
using System.IO;

namespace MsmMergeTypeLib
{
	public class MsmMergeClass
	{
		private string database;
		private string module;
		private int language;
		private ArrayList merges = new ArrayList();

		public void OpenDatabase(string path)
		{
			if (!File.Exists(path))
			{
				throw new FileNotFoundException("Cannot open the installer package", path);
			}
			database = path;
			merges.Clear();
		}

		public void OpenModule(string path, int language)
		{
			if (!File.Exists(path))
			{
				throw new FileNotFoundException("Cannot open the merge module", path);
			}
			module = path;
			this.language = language;
		}

		public void Merge(string feature, string redirectDirectory)
		{
			merges.Add(String.Join("\t", new string[] {Path.GetFileName(module), language.ToString(), feature, redirectDirectory}));
		}

		public void ExtractCAB(string fileName)
		{
			using (FileStream cabinet = File.Create(fileName))
			{
				Tool.Run("msiinfo", "extract " + Tool.Quote(module) + " MergeModule.CABinet", cabinet);
			}
		}

		public void CloseModule()
		{
			module = null;
		}

		public void CloseDatabase(bool commit)
		{
			if (commit && merges.Count > 0)
			{
				string idt = Path.Combine(Path.GetTempPath(), "MergedModule.idt");
				File.WriteAllText(idt, "Module\tLanguage\tFeature\tDirectory\ns72\ti2\ts38\ts72\nMergedModule\tModule\n" + String.Join("\n", (string[]) merges.ToArray(typeof(string))) + "\n");
				Tool.Run("msibuild", Tool.Quote(database) + " -i " + Tool.Quote(idt), null);
				File.Delete(idt);
			}
			database = null;
		}
	}
}
