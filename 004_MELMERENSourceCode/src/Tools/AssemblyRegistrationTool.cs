/*
 * Builds the command line for regasm.exe from an AssemblyRegistrationToolOptions object and runs
 * it through the shared tool base. Compile rejects null options and passes them to RunTool without
 * temp files. CmdArgsFromParameters casts them back and appends one switch per set option.
 */
using System;
using System.CodeDom.Compiler;
using System.Text;

namespace MELMEREN.SourceCode.Tools {
    public class AssemblyRegistrationTool : AbstractTool {

        protected override string CmdArgsFromParameters(TempFileCollection tempFiles, object options) {
            StringBuilder args = new StringBuilder();
            AssemblyRegistrationToolOptions arTool = (AssemblyRegistrationToolOptions)options;

            // The silent and no-logo switches always come first. Example: AssemblyFile a.dll with
            // Unregister set gives  /s /nologo "a.dll"  /unregister .
            args.Append(" /s /nologo ");

            // Null and empty paths are both skipped, so no empty quoted argument is emitted.
            if(arTool.AssemblyFile != null && (arTool.AssemblyFile.Length != 0)) {
                args.Append(QuoteArgument(arTool.AssemblyFile));
                args.Append(" ");
            }

            if(arTool.Unregister) {
                args.Append(" /unregister ");
            }

            if(arTool.Codebase != null && (arTool.Codebase.Length != 0)) {
                args.Append(" /codebase ");
                // Codebase only switches on /codebase, which takes no argument; the assembly is
                // named once, above.
            }

            if(arTool.TypeLibFile != null && (arTool.TypeLibFile.Length != 0)) {
                args.Append(" /tlb:");
                args.Append(QuoteArgument(arTool.TypeLibFile));
                args.Append(" ");
            }
            return args.ToString();
        }

        private static string QuoteArgument(string value) {
            if(value == null)
                return null;

            // Embedded double quotes are removed, not escaped, so the value stays one quoted
            // argument; a path that contained quotes is passed changed.
            return "\"" + value.Replace("\"", string.Empty) + "\"";
        }

        protected override CompilerError CreateErrorFromString(string errorLine) {
            // Every error line becomes an error with no file name and -1 for line and column,
            // keeping the whole line as its text.
            return new CompilerError(null, -1, -1, null, errorLine);
        }

        protected override string ToolName {
            get {
                return "regasm.exe";
            }
        }

        /// <summary>
        /// Runs the assembly registration tool with the given options.
        /// </summary>
        /// <param name="options">The <see cref="AssemblyRegistrationToolOptions"/> that
        /// say what to do.</param>
        /// <returns>The results of the tool run.</returns>
        public CompilerResults Compile(AssemblyRegistrationToolOptions options) {
            if(options == null) {
                throw new ArgumentNullException("options");
            }

            return RunTool(null, options);
        }
    }

    /// <summary>
    /// Plain settings holder; every field defaults to null or false, which leaves its switch out.
    /// </summary>
    public class AssemblyRegistrationToolOptions {
        private string codeBase;
        private string typeLibFile;
        private string assemblyFile;
        private bool unregister;

        public AssemblyRegistrationToolOptions() {}

        public string Codebase {
            get { return this.codeBase; }
            set { this.codeBase = value; }
        }

        public string TypeLibFile {
            get { return this.typeLibFile; }
            set { this.typeLibFile = value; }
        }

        public string AssemblyFile {
            get { return this.assemblyFile; }
            set { this.assemblyFile = value; }
        }

        public bool Unregister {
            get { return this.unregister; }
            set { this.unregister = value; }
        }
    }
}
