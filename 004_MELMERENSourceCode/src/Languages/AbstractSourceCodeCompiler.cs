/*
 * Runs a language's command-line compiler through AbstractTool and packages the outcome as
 * CompilerResults. Compile supplies a temporary output path when none is given, then calls
 * RunTool. RunTool asks the subclass for arguments through CmdArgsFromParameters and turns output
 * lines into errors through CreateErrorFromString. Compile then either reports the assembly path
 * or loads the assembly's bytes into memory. FormatCompilerOption and JoinStringArray build the
 * quoted switch fragments that subclasses assemble.
 */
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.IO;
using System.Reflection;
using System.Text;

using MELMEREN.SourceCode.Tools;

namespace MELMEREN.SourceCode.Languages
{
    public abstract class AbstractSourceCodeCompiler : AbstractTool, ISourceCodeCompiler
    {
        protected override string ToolName
        {
            get
            {
                // ToolName feeds AbstractTool's ToolFullName, so the subclass's compiler name
                // decides which executable RunTool starts.
                return this.CompilerName;
            }
        }


        public CompilerResults Compile(SourceCodeCompilerOptions options)
        {
            CompilerResults results;
            bool outputIsInMemory = false;

            if (options == null)
            {
                throw new ArgumentNullException(nameof(options));
            }

            // With no output path the compiler writes to a temporary file; outputIsInMemory
            // records this so the file can be deleted and the option restored afterwards.
            if (options.OutputAssembly == null)
            {
                outputIsInMemory = true;
                options.OutputAssembly = Path.GetTempFileName();
            }

            // Run compiler.
            results = RunTool(options.TempFiles, options);
            results.TempFiles = options.TempFiles;
            results.Evidence = options.Evidence;

            // On errors, or when in-memory output was not requested, only the path is reported,
            // and a temporary output file is left on disk.
            if (results.Errors.HasErrors || !options.GenerateInMemory)
            {
                results.CompiledAssembly = null;
                results.PathToAssembly = options.OutputAssembly;
            }
            else if (options.OutputAssembly != null)
            {
                byte[] buffer;
                // The assembly is loaded from a byte copy with options.Evidence rather than from
                // the path, which leaves the file free to be deleted below.
                using (FileStream fs = File.OpenRead(options.OutputAssembly))
                {
                    buffer = new byte[fs.Length];

                    fs.Read(buffer, 0, buffer.Length);
                    results.CompiledAssembly = Assembly.Load(buffer, null, options.Evidence);

                    fs.Close();
                    buffer = null;
                    // Runs five rounds of garbage collection and pending finalizers after the
                    // stream is closed and before the temporary file is deleted.
                    for (int i = 0; i < 5; ++i)
                    {
                        GC.Collect();
                        GC.WaitForPendingFinalizers();
                    }
                }

                if (outputIsInMemory)
                {
                    File.Delete(options.OutputAssembly);
                }
            }

            // Resets OutputAssembly to null even when compilation failed; in that case
            // PathToAssembly still holds the temporary path.
            if (outputIsInMemory && options.GenerateInMemory)
            {
                options.OutputAssembly = null;
            }

            return results;
        }

        protected override string CmdArgsFromParameters(TempFileCollection tempFiles, object options)
        {
            // Casts with 'as', so options of any other type reach the typed overload as null.
            return this.CmdArgsFromParameters(tempFiles, options as SourceCodeCompilerOptions);
        }

        protected abstract string CmdArgsFromParameters(TempFileCollection tempFiles, SourceCodeCompilerOptions options);
        protected abstract string CompilerName
        {
            get;
        }

        /// <summary>
        /// Examples: ("out", "a.dll") gives /out:"a.dll" followed by a space; ("debug") with no
        /// values gives /debug; a null option with "x.vb" gives a quoted "x.vb" with no colon,
        /// because opt is then a single space.
        /// </summary>
        protected virtual string FormatCompilerOption(string option, params string[] pars)
        {
            string par = null;
            string opt = null;

            if (option != null && option.Length != 0)
            {
                opt = " /" + option;
            }
            else
            {
                opt = " ";
            }

            if (pars != null && pars.Length != 0)
            {
                // Several values become one quoted, comma-separated list, e.g. file.resources and
                // alias give "file.resources","alias". If every value is null or empty, the method
                // returns an empty string and the option is dropped.
                par = JoinStringArray(pars, "\",\"");
                if (par != null && par.Length != 0)
                {
                    if (opt.Length != 1)
                        opt += ":";

                    return opt + "\"" + par + "\" ";
                }
                else
                {
                    return String.Empty;
                }

            }
            else
            {
                return opt;
            }
        }

        /// <summary>
        /// Joins the non-null, non-empty strings with the separator between them; skipped entries
        /// leave no extra separator, and an array with none gives an empty string.
        /// </summary>
        protected static string JoinStringArray(string[] sa, string separator)
        {
            StringBuilder sb = new StringBuilder();
            bool first = false;

            foreach (string s in sa)
            {
                if (s != null && s.Length != 0)
                {
                    if (!first)
                        first = true;
                    else
                        sb.Append(separator);

                    sb.Append(s);
                }
            }

            return sb.ToString();
        }
    }
}
