// Stands in for System.Speech: System.Speech.Synthesis.SpeechSynthesizer. The text is spoken by
// the espeak-ng program when it is installed (searched on PATH); without it nothing is said.
using System;
using System.Diagnostics;
using System.IO;

namespace System.Speech.Synthesis
{
	/// <summary>Speaks text through espeak-ng.</summary>
	public sealed class SpeechSynthesizer : IDisposable
	{
		const string Program = "espeak-ng";

		/// <summary>Speaks the text and returns when it has been said (at once when espeak-ng is not installed).</summary>
		public void Speak(string textToSpeak)
		{
			if (textToSpeak == null)
				throw new ArgumentNullException("textToSpeak");
			string program = FindProgram();
			if (program == null || textToSpeak.Length == 0)
				return;
			ProcessStartInfo start = new ProcessStartInfo(program, "--stdin");
			start.UseShellExecute = false;
			start.RedirectStandardInput = true;
			start.CreateNoWindow = true;
			using (Process process = Process.Start(start))
			{
				process.StandardInput.Write(textToSpeak);
				process.StandardInput.Close();
				process.WaitForExit();
			}
		}

		/// <summary>The full path of espeak-ng on PATH, or null.</summary>
		static string FindProgram()
		{
			string path = Environment.GetEnvironmentVariable("PATH");
			if (path == null)
				return null;
			foreach (string directory in path.Split(Path.PathSeparator))
			{
				if (directory.Length == 0)
					continue;
				string candidate = Path.Combine(directory, Program);
				if (File.Exists(candidate))
					return candidate;
			}
			return null;
		}

		public void Dispose()
		{
		}
	}
}
