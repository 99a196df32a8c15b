/*
 * Builds the command line for the C# compiler and turns its output lines into CompilerError
 * objects, filling two hooks of the base compiler class. CmdArgsFromParameters collects switches
 * from the options and writes them one per line into a temporary response file registered with the
 * caller's TempFileCollection. It returns only a reference to that file. CreateErrorFromString
 * parses one output line with a regular expression and returns null for lines that do not match.
 */
using System;
using System.IO;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Collections.Specialized;
using System.CodeDom.Compiler;
namespace MELMEREN.SourceCode.Languages
{
	/// <summary>
	/// Supports compilation of C# source code.
	/// </summary>
	internal sealed class CSharpSourceCodeCompiler : AbstractSourceCodeCompiler
	{
		/// <summary>
		/// Created on the first CreateErrorFromString call and then shared by every instance.
		/// </summary>
		private static Regex outputReg;
		protected override string CmdArgsFromParameters(TempFileCollection tempFiles, SourceCodeCompilerOptions options)
		{
			#region Options
			StringCollection switches = new  StringCollection();
			switches.Add(FormatCompilerOption("utf8output"));
			switches.Add(FormatCompilerOption("nologo"));
		
			switches.Add(FormatCompilerOption("out",  options.OutputAssembly));
			switches.Add(FormatCompilerOption("platform",  options.Platform));
			switches.Add(FormatCompilerOption("recurse",  options.FindSourceFilesInSubdirectories));
			switches.Add(FormatCompilerOption("pdb",  options.DebugSymbolFileName));
			switches.Add(FormatCompilerOption("langversion", options.LanguageVersion));
			switches.Add(FormatCompilerOption("win32manifest",  options.ImportCustomWin32Manifest));
			if (options.NoWin32Manifest)
			{
				switches.Add(FormatCompilerOption("nowin32manifest"));
			}
			// Built by hand rather than through FormatCompilerOption, so " /target:" is written
			// even when options.Target is empty.
			switches.Add(" /target:" + options.Target);
			switches.Add(FormatCompilerOption("baseaddress", options.BaseAddress.ToString(CultureInfo.InvariantCulture)));
			switches.Add(FormatCompilerOption("filealign", options.FileAlignment.ToString(CultureInfo.InvariantCulture)));
			if (options.DebugSymbols)
			{
				switches.Add(FormatCompilerOption("debug"));
			}
			if (options.CheckForOverflowUnderflow)
			{
				switches.Add(FormatCompilerOption("checked"));
			}
			if (options.AllowUnsafeBlocks)
			{
				switches.Add(FormatCompilerOption("unsafe"));
			}
			// Exactly one of optimize+ or optimize- is always written.
			if (options.Optimize)
			{
				switches.Add(FormatCompilerOption("optimize+"));
			}
			else
			{
				switches.Add(FormatCompilerOption("optimize-"));
			}
			if (options.DoNotUseMscorlib)
			{
				switches.Add(FormatCompilerOption("nostdlib"));
			}
			switches.Add(FormatCompilerOption("doc", options.DocumentationFile));
			switches.Add(FormatCompilerOption("define", options.DefineConstants));
			switches.Add(FormatCompilerOption("win32icon", options.Win32Ico));
			switches.Add(FormatCompilerOption("main", options.Main));
			switches.Add(FormatCompilerOption("warn", options.WarningLevel.ToString(CultureInfo.InvariantCulture)));
			switches.Add(FormatCompilerOption("nowarn", options.SuppressSpecificWarnings));
			if (options.TreatWarningsAsErrors)
			{
				switches.Add(FormatCompilerOption("warnaserror"));
			}
			switches.Add(FormatCompilerOption("main", options.Main));
			foreach (SourceCodeCompilerOptions.ResourceEntry resource in options.GetResourceFiles)
			{
				switches.Add(FormatCompilerOption("resource", resource.FullName, resource.Alias));
			}
			foreach (string reference in options.GetReferenceFiles)
			{
				switches.Add(FormatCompilerOption("reference", reference));
			}
			switches.Add(" ");
			
			// Added verbatim; a null or empty value is dropped when the file is written.
			switches.Add(options.CompilerOptions);
			#endregion

			#region Source files
			foreach (string source in options.GetSourceFiles)
			{
				switches.Add(FormatCompilerOption(null, source));
			}
			#endregion

			#region Response file creation
			// With keepFile false, the collection may delete the response file when it cleans up
			// its temporary files.
			string responseFileName= Path.GetTempFileName();
			tempFiles.AddFile(responseFileName,  false);
			StreamWriter outputWriter= File.CreateText(responseFileName);

			try
			{
				foreach (String line in switches)
				{
					// Null and empty entries are skipped, so they leave no blank lines in the
					// response file.
					if (!String.IsNullOrEmpty(line))
						outputWriter.WriteLine(line);
				}
			}
			finally
			{
				outputWriter.Dispose();
			}
			return string.Format(CultureInfo.InvariantCulture, "\"@{0}\" /noconfig", responseFileName);
			#endregion
		}

		protected override string CompilerName
		{
			get {
				// Under Mono the C# compiler is mcs, which takes csc's options.
				return Type.GetType("Mono.Runtime") != null ? "mcs.exe" : "csc.exe";
			}
		}

		protected override CompilerError CreateErrorFromString(string errorLine)
		{
			if ((outputReg== null))
			{
				// For "a.cs(12,5): error CS0103: text", group 2 is "a.cs", 4 is "12", 5 is "5", 6
				// is "error", 7 is "CS0103" and 8 is "text"; "error CS2001: text" leaves group 3
				// unmatched.
				outputReg= new  Regex(@"(^([^(]+)(\(([0-9]+),([0-9]+)\))?: )?(error|warning|fatal error) ([A-Z]+[0-9]+): (.*)");
			}

			Match m= outputReg.Match(errorLine);

			if ((m.Success))
			{
				CompilerError cError= new CompilerError();

				// File name, line and column are set only when the "(line,column)" part matched;
				// otherwise they keep CompilerError's defaults.
				if ((m.Groups[3].Success))
				{
					cError.FileName= m.Groups[2].Value;
					cError.Line= Convert.ToInt32(m.Groups[4].Value, CultureInfo.InvariantCulture);
					cError.Column= Convert.ToInt32(m.Groups[5].Value, CultureInfo.InvariantCulture);

				}

				// The comparison ignores case; "error" and "fatal error" both leave IsWarning
				// false.
				if (String.Compare(m.Groups[6].Value, "warning",  true, CultureInfo.InvariantCulture) == 0)
				{
					cError.IsWarning= true;
				}

				cError.ErrorNumber= m.Groups[7].Value;
				cError.ErrorText= m.Groups[8].Value;

				return cError;
			}

			return null;
		}
	}
}
