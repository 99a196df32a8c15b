/*
 * Runs ildasm.exe on one method of one type in an assembly and keeps only that method's IL text.
 * The constructor fixes the assembly, type and method names, and Disassemble runs the tool. The
 * standard-output handler picks out the method's lines and stores them for OutputIL. No output
 * line is ever turned into an error.
 */
using System;
using System.CodeDom.Compiler;
using System.Text;

namespace MELMEREN.SourceCode.Tools {
    public class ILDisassemblerTool : AbstractTool {
        private string methodName;
        private string assemblyName;
        private string typeFullName;

        private string[] output;

        public ILDisassemblerTool(string typeFullName, string methodName, string assemblyName) {
            // All three names are required because each is written into the command line.
            if(methodName == null)
                throw new ArgumentNullException("methodName");

            if(assemblyName == null)
                throw new ArgumentNullException("assemblyName");

            if(typeFullName == null)
                throw new ArgumentNullException("typeFullName");

            this.methodName = methodName;
            this.typeFullName = typeFullName;
            this.assemblyName = assemblyName;
        }

        protected override string CmdArgsFromParameters(TempFileCollection tempFiles, object options) {
            StringBuilder args = new StringBuilder();

            // Example: assembly a.dll, type N.C and method M give "a.dll" /ITEM="N.C::M"  /NOBAR
            // /TEXT /UTF8 /RAWEH /NOCA, after quotes inside any name are stripped.
            args.Append("\"");
            args.Append(assemblyName.Replace("\"", string.Empty));
            args.Append("\" ");

            args.Append("/ITEM=\"");
            args.Append(typeFullName.Replace("\"", string.Empty));
            args.Append("::");
            args.Append(methodName.Replace("\"", string.Empty));
            args.Append("\" ");
            args.Append(" /NOBAR /TEXT /UTF8 /RAWEH /NOCA");

            return args.ToString();
        }

        protected override string ToolFullName {
            get {
                // The bare tool name is used in place of a full path.
                return ToolName;
            }
        }

        protected override string ToolName {
            get {
                return "ildasm.exe";
            }
        }

        protected override CompilerError CreateErrorFromString(string errorLine) {
            return null;
        }

        protected override void OnProcesssStandardOutput(string[] compilerOutputLines, CompilerResults results) {
            if(compilerOutputLines != null) {
                // The scan runs as a small state machine. State 0 waits for the first .namespace
                // line, 6 waits for the second, 1 waits for a four-space-indented method header,
                // and 3 waits for that method's end line; -1 stops the loop.
                int state = 0;
                int methodStart = 0;
                for(int i = 0; i < compilerOutputLines.Length && state != -1; i++) {
                    switch(state) {
                    case 0: //looking for class beginning
                        if(compilerOutputLines[i].StartsWith(".namespace"))
                            state = 6;
                        break;
                    case 6: //step over leading empty namespace
                        if(compilerOutputLines[i].StartsWith(".namespace"))
                            state = 1;
                        break;
                    case 1: // looking for method beginning
                        if(compilerOutputLines[i].StartsWith("    .method")) {
                            state = 3;
                            methodStart = i;
                        } else if(compilerOutputLines[i].StartsWith("  .custom"))
                            state = -1; // error
                        break;
                    case 3:
                        if(compilerOutputLines[i].StartsWith("    } // end of method")) {
                            state = -1;	// end
                            // The end line itself is left out. Example: a header at index 10 and
                            // an end at 25 copy indices 10 to 24, which is 15 lines.
                            output = new string[i - methodStart];
                            Array.Copy(compilerOutputLines, methodStart, output, 0, (i - methodStart));
                            return;
                        }
                        break;
                    }
                }
            }
        }

        public string[] OutputIL {
            get {
                // Null until a run finds the method; a run that misses it leaves the earlier
                // value.
                return output;
            }
        }

        public void Disassemble() {
            RunTool(new TempFileCollection(), null);
        }
    }
}
