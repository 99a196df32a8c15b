using System;
using System.CodeDom.Compiler;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

namespace MELMEREN.SourceCode.Languages
{
	internal sealed class JSharpSourceCodeCompiler : AbstractSourceCodeCompiler
	{
        private static Regex outputReg;

        protected override string CmdArgsFromParameters(TempFileCollection tempFiles, SourceCodeCompilerOptions options) 
        {
            StringCollection compilerOptions = new StringCollection();

            compilerOptions.Add(FormatCompilerOption("utf8output"));
            compilerOptions.Add(FormatCompilerOption("nologo"));
            compilerOptions.Add(FormatCompilerOption("out", options.OutputAssembly));
            compilerOptions.Add(FormatCompilerOption("platform", options.Platform));
            // Added as a raw string with a leading space rather than through FormatCompilerOption.
            compilerOptions.Add(" /target:" + options.Target);
            compilerOptions.Add(FormatCompilerOption("baseaddress", 
                options.BaseAddress.ToString(CultureInfo.InvariantCulture)));
            compilerOptions.Add(FormatCompilerOption("recurse", options.FindSourceFilesInSubdirectories));
            compilerOptions.Add(FormatCompilerOption("pdb", options.DebugSymbolFileName));
            compilerOptions.Add(FormatCompilerOption("langversion", options.LanguageVersion));
            compilerOptions.Add(FormatCompilerOption("win32manifest", options.ImportCustomWin32Manifest));
            if (options.NoWin32Manifest) {
                compilerOptions.Add(FormatCompilerOption("nowin32manifest"));
            }
            if (options.DebugSymbols) {
                compilerOptions.Add(FormatCompilerOption("debug"));
            }
            if (options.Optimize) {
                compilerOptions.Add(FormatCompilerOption("optimize+"));
            }
            else {
                compilerOptions.Add(FormatCompilerOption("optimize-"));
            }
            compilerOptions.Add(FormatCompilerOption("doc", options.DocumentationFile));
            compilerOptions.Add(FormatCompilerOption("define", options.DefineConstants));
            compilerOptions.Add(FormatCompilerOption("main", options.Main));
            compilerOptions.Add(FormatCompilerOption("warn", 
                options.WarningLevel.ToString(CultureInfo.InvariantCulture)));
            compilerOptions.Add(FormatCompilerOption("nowarn", options.SuppressSpecificWarnings));
            if (options.TreatWarningsAsErrors) {
                compilerOptions.Add(FormatCompilerOption("warnaserror"));
            }
            compilerOptions.Add(FormatCompilerOption("main", options.Main));
            foreach (SourceCodeCompilerOptions.ResourceEntry entry in options.GetResourceFiles) {
                compilerOptions.Add(FormatCompilerOption(
                    "resource", entry.FullName, entry.Alias));
            }
            foreach (string file in options.GetReferenceFiles) {
                compilerOptions.Add(FormatCompilerOption(
                    "reference", file));
            }
            compilerOptions.Add(" ");
            // The free-form CompilerOptions text goes after all generated options and before the
            // source files.
            compilerOptions.Add(options.CompilerOptions);
            foreach (string file in options.GetSourceFiles) {
                // Source file paths are passed with a null option name.
                compilerOptions.Add(FormatCompilerOption(null, file));
            }
            string fileName = Path.GetTempFileName();
            // Passing false lets the file be deleted when the collection deletes its files.
            tempFiles.AddFile(fileName, false);
            using (StreamWriter fileData = File.CreateText(fileName)) {
                foreach (string entry in compilerOptions) {
                    fileData.WriteLine(entry);
                }
            }

            // A temp path T yields the argument "@T" in quotes, followed by a space.
            return String.Format(CultureInfo.InvariantCulture, "\"@{0}\" ", fileName);
        }

        protected override string CompilerName 
        {
            get 
            {
                return "vjc.exe";
            }
        }

        protected override CompilerError CreateErrorFromString(string errorLine) 
        {
            if (outputReg == null) 
            {
                // Group 1 is the optional 'file(line,column): ' prefix, with the file in group 2
                // and the line and column in groups 4 and 5. Group 6 is the severity, group 7 an
                // upper-case code followed by digits and group 8 the message text.
                outputReg = new Regex(@"(^([^(]+)(\(([0-9]+),([0-9]+)\))?: )?(error|warning|fatal error) ([A-Z]+[0-9]+): (.*)");
            }
            
            Match match = outputReg.Match(errorLine);
            if (match.Success) 
            {
                CompilerError error = new CompilerError();
                if (match.Groups[3].Success) 
                {
                    error.FileName = match.Groups[2].Value;
                    error.Line = int.Parse(match.Groups[4].Value, CultureInfo.InvariantCulture);
                    error.Column = int.Parse(match.Groups[5].Value, CultureInfo.InvariantCulture);
                }
                // The comparison is case-insensitive; both 'error' and 'fatal error' leave
                // IsWarning false.
                if (String.Compare(match.Groups[6].Value, "warning", true, CultureInfo.InvariantCulture) == 0) 
                {
                    error.IsWarning = true;
                }
                error.ErrorNumber = match.Groups[7].Value;
                error.ErrorText = match.Groups[8].Value;
                return error;
            }
            // Lines the expression does not match give null.
            return null;
        }

	}
}
