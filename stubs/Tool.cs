// Shared by the stand-ins of stubs/: runs one of Debian's gcab and msitools programs.
using System;
using System.Diagnostics;
using System.IO;

internal class Tool
{
	/// <summary>
	/// Runs the program and waits for it; its standard output goes to output when that is not
	/// null. A program that fails throws.
	/// </summary>
	public static void Run(string program, string arguments, Stream output)
	{
		ProcessStartInfo info = new ProcessStartInfo(program, arguments);
		info.UseShellExecute = false;
		info.RedirectStandardOutput = output != null;
		using (Process process = Process.Start(info))
		{
			if (output != null)
			{
				process.StandardOutput.BaseStream.CopyTo(output);
			}
			process.WaitForExit();
			if (process.ExitCode != 0)
			{
				throw new InvalidOperationException(program + " " + arguments + " failed");
			}
		}
	}

	public static string Quote(string path)
	{
		return "\"" + path + "\"";
	}
}
