using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using PopulateMSI.CabinetFile;

namespace PopulateMSI
{
	/// <summary>
	/// Helpers shared by the panels and the build.
	/// </summary>
	public class Utils
	{
		private const uint SPFILENOTIFY_FILEINCABINET = 0x00000011;

		/// <summary>
		/// The FILE_IN_CABINET_INFO that SetupIterateCabinet hands the callback for each file.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		private struct FILE_IN_CABINET_INFO
		{
			public IntPtr NameInCabinet;
			public uint FileSize;
			public uint Win32Error;
			public ushort DosDate;
			public ushort DosTime;
			public ushort DosAttribs;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
			public string FullTargetName;
		}

		[DllImport("setupapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
		private static extern bool SetupIterateCabinet(string CabinetFile, uint Reserved, PSP_FILE_CALLBACK MsgHandler, uint Context);

		/// <summary>
		/// Hands the address to the system's browser.
		/// </summary>
		public static void LaunchBrower(string url)
		{
			Process.Start(url);
		}

		/// <summary>
		/// A component name for the folder: its name made a valid installer identifier, and a hash
		/// of the whole path, so the same folder always gives the same name and two folders of the
		/// same name in different places give different ones.
		/// </summary>
		public static string BuildComponentNameFromPath(string folder)
		{
			string name = Regex.Replace(folder.Substring(folder.LastIndexOf(Path.DirectorySeparatorChar) + 1), "[^A-Za-z0-9_.]", "_");
			if (name.Length == 0 || !(Char.IsLetter(name[0]) || name[0] == '_'))
			{
				name = "_" + name;
			}
			if (name.Length > 39)
			{
				name = name.Substring(0, 39);
			}

			byte[] hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(folder));
			return name + "." + BitConverter.ToString(hash).Replace("-", "");
		}

		/// <summary>
		/// The 8.3 short name of the last part of the path: upper case, and a name that does not
		/// fit 8.3 is cut to six characters and "~1" with an extension of three.
		/// </summary>
		public static string GenerateShortName(string path)
		{
			string name = path.Substring(path.LastIndexOf(Path.DirectorySeparatorChar) + 1).ToUpper();
			string extension = "";
			int period = name.LastIndexOf('.');
			if (period != -1)
			{
				extension = name.Substring(period + 1);
				name = name.Substring(0, period);
			}

			string invalid = "[^A-Z0-9_^$~!#%&{}@`'()-]";
			string shortname = Regex.Replace(name, invalid, "");
			string shortextension = Regex.Replace(extension, invalid, "");

			if (shortname.Length > 8 || shortextension.Length > 3 || shortname != name || shortextension != extension)
			{
				shortname = shortname.Substring(0, Math.Min(6, shortname.Length)) + "~1";
				shortextension = shortextension.Substring(0, Math.Min(3, shortextension.Length));
			}

			return (shortextension.Length > 0) ? shortname + "." + shortextension : shortname;
		}

		/// <summary>
		/// Extracts every file of the cabinet into folder and returns the extracted files' full
		/// paths.
		/// </summary>
		public static string[] GetFilesInCabinet(string cabinet, string folder)
		{
			ArrayList files = new ArrayList();

			PSP_FILE_CALLBACK callback = delegate(uint context, uint notification, IntPtr param1, IntPtr param2)
			{
				if (notification != SPFILENOTIFY_FILEINCABINET)
				{
					return 0;
				}
				FILE_IN_CABINET_INFO info = (FILE_IN_CABINET_INFO) Marshal.PtrToStructure(param1, typeof(FILE_IN_CABINET_INFO));
				info.FullTargetName = folder + Path.DirectorySeparatorChar + Marshal.PtrToStringAuto(info.NameInCabinet);
				Marshal.StructureToPtr(info, param1, false);
				files.Add(info.FullTargetName);
				return (uint) FILEOP.FILEOP_DOIT;
			};

			if (!SetupIterateCabinet(cabinet, 0, callback, 0))
			{
				throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
			}

			return (string[]) files.ToArray(typeof(string));
		}
	}
}
