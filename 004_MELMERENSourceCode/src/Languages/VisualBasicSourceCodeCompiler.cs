using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

namespace MELMEREN.SourceCode.Languages
{
    internal sealed class VisualBasicSourceCodeCompiler : AbstractSourceCodeCompiler
    {
        protected override string CmdArgsFromParameters(TempFileCollection tempFiles, SourceCodeCompilerOptions options)
        {
            StringCollection compilerParameters = new StringCollection();
            string responseFileName;

            // A switch given only null or empty values comes back from FormatCompilerOption as an
            // empty string and ends up as a blank line in the response file.
            compilerParameters.Add(base.FormatCompilerOption("utf8output"));
            compilerParameters.Add(base.FormatCompilerOption("nologo"));

            compilerParameters.Add(base.FormatCompilerOption("out", options.OutputAssembly));
            compilerParameters.Add(base.FormatCompilerOption("platform", options.Platform));
            // Target is appended directly rather than through FormatCompilerOption, so it is
            // written unquoted and even when empty.
            compilerParameters.Add(" /target:" + options.Target);
            // Numbers are formatted with the invariant culture, so the switch text does not depend
            // on the current locale.
            compilerParameters.Add(base.FormatCompilerOption("baseaddress", options.BaseAddress.ToString(CultureInfo.InvariantCulture)));
            compilerParameters.Add(base.FormatCompilerOption("filealign", options.FileAlignment.ToString(CultureInfo.InvariantCulture)));

            if (options.DebugSymbols)
            {
                compilerParameters.Add(base.FormatCompilerOption("debug"));
            }

            compilerParameters.Add(base.FormatCompilerOption("recurse", options.FindSourceFilesInSubdirectories));
            compilerParameters.Add(base.FormatCompilerOption("pdb", options.DebugSymbolFileName));
            compilerParameters.Add(base.FormatCompilerOption("langversion", options.LanguageVersion));
            compilerParameters.Add(base.FormatCompilerOption("win32manifest", options.ImportCustomWin32Manifest));

            if (options.NoWin32Manifest)
            {
                compilerParameters.Add(base.FormatCompilerOption("nowin32manifest"));
            }
            // Exactly one of optimize+ and optimize- is always written.
            if (options.Optimize)
            {
                compilerParameters.Add(base.FormatCompilerOption("optimize+"));
            }
            else
            {
                compilerParameters.Add(base.FormatCompilerOption("optimize-"));
            }

            if (options.DoNotUseMscorlib)
            {
                compilerParameters.Add(base.FormatCompilerOption("nostdlib"));
            }

            compilerParameters.Add(base.FormatCompilerOption("doc", options.DocumentationFile));
            compilerParameters.Add(base.FormatCompilerOption("define", options.DefineConstants));
            compilerParameters.Add(base.FormatCompilerOption("win32icon", options.Win32Ico));

            compilerParameters.Add(base.FormatCompilerOption("main", options.Main));
            compilerParameters.Add(base.FormatCompilerOption("nowarn", options.SuppressSpecificWarnings));
            if (options.TreatWarningsAsErrors)
            {
                compilerParameters.Add(base.FormatCompilerOption("warnaserror"));
            }

            compilerParameters.Add(base.FormatCompilerOption("main", options.Main));

            // Each resource becomes /resource:"path","alias"; an empty alias is dropped by
            // JoinStringArray, leaving just the quoted path.
            foreach (SourceCodeCompilerOptions.ResourceEntry entry in options.GetResourceFiles)
            {
                compilerParameters.Add(base.FormatCompilerOption("resource", entry.FullName, entry.Alias));
            }
            foreach (string s in options.GetReferenceFiles)
            {
                compilerParameters.Add(base.FormatCompilerOption("reference", s));
            }

            // Free-form CompilerOptions are copied verbatim on their own line, after all generated
            // switches and before the source files.
            compilerParameters.Add(" ");
            compilerParameters.Add(options.CompilerOptions);

            // Source files are written as bare quoted names, since a null option yields no switch
            // prefix.
            foreach (string s in options.GetSourceFiles)
            {
                compilerParameters.Add(base.FormatCompilerOption(null, s));
            }

            // The file is added to tempFiles with keepFile false, so it is deleted along with the
            // collection's other temporary files rather than here.
            responseFileName = Path.GetTempFileName();
            tempFiles.AddFile(responseFileName, false);
            using (StreamWriter text = File.CreateText(responseFileName))
            {
                foreach (string line in compilerParameters)
                {
                    text.WriteLine(line);
                }
            }

            // vbc reads the switches from the @-prefixed response file; /noconfig stops it from
            // also reading its default response file.
            return string.Format(CultureInfo.InvariantCulture, "\"@{0}\" /noconfig", responseFileName);
        }

        protected override string CompilerName
        {
            get
            {
                return "vbc.exe";
            }
        }

        private static Regex outputReg;

        protected override CompilerError CreateErrorFromString(string errorLine)
        {
            // The regex is built on first use and cached in a static field shared by all
            // instances.
            if (outputReg == null)
            {
                outputReg =
                    new Regex(@"^([^(]*)\(?([0-9]*)\)? ?:? ?(error|warning) ([A-Z]+[0-9]+): (.*)");
            }
            Match match = outputReg.Match(errorLine);
            if (match.Success)
            {
                CompilerError error = new CompilerError();
                error.FileName = match.Groups[1].Value;
                string s = match.Groups[2].Value;
                // Line keeps its default value when the output gave no number.
                if (s != null && s.Length > 0)
                {
                    error.Line = int.Parse(s, CultureInfo.InvariantCulture);
                }
                // Only the warning keyword sets IsWarning; error lines keep the default.
                if (String.Compare(match.Groups[3].Value, "warning", true, CultureInfo.InvariantCulture) == 0)
                {
                    error.IsWarning = true;
                }
                error.ErrorNumber = match.Groups[4].Value;
                error.ErrorText = match.Groups[5].Value;
                return error;
            }
            return null;
        }
    }
}
