// Stands in for the CLR debugging services' root object (ICorDebug of mscordbi), which Mono on
// Linux does not host: it starts the debuggee as a Mono child process.
using System;
using System.Diagnostics;
using System.IO;

namespace MELMEREN.CorDebugApi
{
	/// <summary>
	/// The debugging services: starts programs under the stand-in debugger.
	/// </summary>
	[CLSCompliant(false)]
	public sealed class CorDebug : ICorDebug
	{
		private ICorDebugManagedCallback callback;

		public void Initialize()
		{
		}

		public void SetManagedHandler(ICorDebugManagedCallback callback)
		{
			if (callback == null) throw new ArgumentNullException("callback");
			this.callback = callback;
		}

		/// <summary>
		/// Starts <paramref name="applicationName"/> under Mono with <paramref name="commandLine"/>'s
		/// arguments (its first word, the program, is left out). The security, environment,
		/// startup and flag arguments are ignored.
		/// </summary>
		public ICorDebugProcess CreateProcess(string applicationName, string commandLine, IntPtr processAttributes, IntPtr threadAttributes, bool inheritHandles, uint creationFlags, IntPtr environment, string currentDirectory, IntPtr startupInfo, IntPtr processInformation, uint debuggingFlags)
		{
			if (this.callback == null) throw new InvalidOperationException("SetManagedHandler was not called.");
			if (string.IsNullOrEmpty(applicationName)) throw new ArgumentNullException("applicationName");

			string arguments = "\"" + applicationName + "\"";
			string rest = CommandLineArguments(commandLine);
			if (rest.Length > 0) arguments += " " + rest;

			ProcessStartInfo startInfo = new ProcessStartInfo("mono", arguments);
			startInfo.UseShellExecute = false;
			startInfo.RedirectStandardOutput = true;
			startInfo.RedirectStandardError = true;
			startInfo.WorkingDirectory = string.IsNullOrEmpty(currentDirectory) ?
				Path.GetDirectoryName(Path.GetFullPath(applicationName)) : currentDirectory;

			CorDebugProcess process = new CorDebugProcess(this.callback, Path.GetFullPath(applicationName));
			process.Start(startInfo);
			return process;
		}

		public void Terminate()
		{
			this.callback = null;
		}

		/// <summary>
		/// Drops the program (the first word, quoted or not) from a command line.
		/// </summary>
		private static string CommandLineArguments(string commandLine)
		{
			if (commandLine == null) return string.Empty;
			string line = commandLine.TrimStart();
			int end;
			if (line.StartsWith("\""))
			{
				end = line.IndexOf('"', 1);
				end = end < 0 ? line.Length : end + 1;
			}
			else
			{
				end = line.IndexOf(' ');
				if (end < 0) end = line.Length;
			}
			return line.Substring(end).Trim();
		}
	}
}
