/*
 * Wraps a reflected method and, on first request, turns its body into a list of instruction
 * entries by running an external disassembler tool and parsing the text it prints. GetILCode
 * caches the parsed array under a lock, so later calls reuse it instead of running the tool again.
 * CallDisassembler builds the method selector string the tool expects, using FormatType to write
 * the return and parameter types in IL assembler syntax. It then keeps only the instruction lines
 * of the output and splits each one at fixed columns into offset, opcode and operand.
 */
using System;
using System.Collections.Generic;
using MELMEREN.Localization;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.Languages;
using MELMEREN.SourceCode.Tools;

namespace MELMEREN.SourceCode.ReflectedData
{
    /// <summary>
    ///		Represents an IL code.
    /// </summary>
    public class ILCode: LanguageEntity, ICode
    {
        /// <summary>
        /// Represent an element in IL code.
        /// </summary>
        public class InstructionEntry
        {
            /// <summary>
            /// Opcode text, operand text (null when the line has none) and the byte offset read
            /// from the IL_ label; all three are set once, in the constructor.
            /// </summary>
            public readonly string InstructionName;
            public readonly string Argument;
            public readonly long Offset;

            public InstructionEntry(string instructionName, string argument, long offset)
            {
                InstructionName = instructionName;
                Argument = argument;
                Offset = offset;
            }
        }

        /// <summary>
        /// Method whose body is disassembled; the constructor rejects null, so it is always set.
        /// </summary>
        private System.Reflection.MethodInfo info;
        /// <summary>
        /// Parsed instructions; null until the first GetILCode call that completes.
        /// </summary>
        private InstructionEntry[] code;

        /// <summary>
        /// IL code adds no attributes of its own, so nothing is copied here.
        /// </summary>
        protected override void DemandAttributes(object attributes)
        {}

        internal ILCode(LanguageEntity entity, System.Reflection.MethodInfo info): base(entity)
        {
            if (info == null)
                throw new ArgumentNullException("info");
            this.info = info;
        }

        /// <summary>
        ///		Creates a new Code generator from the current instance.
        /// </summary>
        /// <returns>A code generator for the current instance.</returns>
        public ICodeGenerator CreateCodeGenerator()
        {
            return null;
        }

        /// <summary>
        ///		Gets a boolean value indicating if the current code is empty.
        /// </summary>
        public bool IsEmpty { get{ return false; } }

        public InstructionEntry[] GetILCode()
        {
            InstructionEntry[] result;
            // The lock on this instance stops concurrent first callers from each running the
            // external tool, and every caller gets the same cached array; if CallDisassembler
            // throws, code stays null and the next call tries again.
            lock (this)
            {
                if (code == null)
                    code = CallDisassembler();
                result = code;
            }
            return result;
        }

        private string FormatType(System.Type type, System.Reflection.Assembly assembly)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            string tp = type.FullName;
            // Primitive types are matched by a FullName prefix and replaced with their IL keyword,
            // and any suffix is kept: System.Int32[] becomes int32[] and System.Int32& becomes
            // int32&. Each Substring start equals the length of its prefix, e.g. 12 for
            // System.Int32.
            if (tp.StartsWith("System.Int32"))
            {
                sb.Append("int32");
                sb.Append(tp.Substring(12));
            }
            else if (tp.StartsWith("System.IntPtr"))
            {
                sb.Append("native int");
                sb.Append(tp.Substring(13));
            }
            else if (tp.StartsWith("System.Int64"))
            {
                sb.Append("int64");
                sb.Append(tp.Substring(12));
            }
            else if (tp.StartsWith("System.Byte"))
            {
                sb.Append("unsigned int8");
                sb.Append(tp.Substring(11));
            }
            else if (tp.StartsWith("System.Int16"))
            {
                sb.Append("int16");
                sb.Append(tp.Substring(12));
            }
            else if (tp.StartsWith("System.UInt32"))
            {
                sb.Append("unsigned int32");
                sb.Append(tp.Substring(13));
            }
            else if (tp.StartsWith("System.UInt64"))
            {
                sb.Append("unsigned int64");
                sb.Append(tp.Substring(13));
            }
            else if (tp.StartsWith("System.UInt16"))
            {
                sb.Append("unsigned int16");
                sb.Append(tp.Substring(13));
            }
            else if (tp.StartsWith("System.Object"))
            {
                sb.Append("object");
                sb.Append(tp.Substring(13));
            }
            else if (tp.StartsWith("System.String"))
            {
                sb.Append("string");
                sb.Append(tp.Substring(13));
            }
            else if (tp.StartsWith("System.Boolean"))
            {
                sb.Append("bool");
                sb.Append(tp.Substring(14));
            }
            else if (tp.StartsWith("System.Single"))
            {
                sb.Append("float32");
                sb.Append(tp.Substring(13));
            }
            else if (tp.StartsWith("System.Double"))
            {
                sb.Append("float64");
                sb.Append(tp.Substring(13));
            }
            else if (tp.StartsWith("System.Void"))
            {
                sb.Append("void");
                sb.Append(tp.Substring(11));
            }
            else if (tp.StartsWith("System.Char"))
            {
                sb.Append("char");
                sb.Append(tp.Substring(11));
            }
            else
            {
                // Other types are written the IL assembler way: array, by-ref and pointer wrappers
                // are peeled off only to choose between class and valuetype, and the full name,
                // suffix included, is written afterwards.
                System.Type elementType = type;
                while (elementType.IsArray || elementType.IsByRef || elementType.IsPointer)
                    elementType = elementType.GetElementType();
                if (elementType.IsClass || elementType.IsInterface)
                    sb.Append("class ");
                if (elementType.IsValueType)
                    sb.Append("valuetype ");
                // Types from another assembly get the bracketed assembly name, and nested type
                // separators + become /, so a struct B nested in A from an assembly named Lib
                // prints as valuetype [Lib]A/B.
                if (assembly != type.Assembly)
                {
                    sb.Append("[");
                    sb.Append(type.Assembly.GetName().Name);
                    sb.Append("]");
                }
                sb.Append(type.FullName.Replace("+", "/"));
            }
            return sb.ToString();
        }

        private InstructionEntry[] CallDisassembler()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // Builds the selector as name(instance? returnType(param,...)); for example an
            // instance method int Add(int, int) gives Add(instance int32(int32,int32)).
            sb.Append(info.Name);
            sb.Append("(");
            if (!(info.IsStatic))
                sb.Append("instance ");
            sb.Append(FormatType(info.ReturnType, info.DeclaringType.Assembly));
            sb.Append("(");
            int i = 0;
            foreach (System.Reflection.ParameterInfo param in info.GetParameters())
            {
                if (i != 0)
                    sb.Append(",");
                sb.Append(FormatType(param.ParameterType, info.DeclaringType.Assembly));
                i++;
            }
            sb.Append(")");
            sb.Append(")");

            string name = sb.ToString();

            // The declaring type uses the same / nesting form, and the assembly is passed by its
            // file path.
            string typeName = info.DeclaringType.FullName.Replace("+", "/");
            string assemblyName = info.DeclaringType.Module.Assembly.Location;
            ILDisassemblerTool tool = new ILDisassemblerTool(typeName, name, assemblyName);
            tool.Disassemble();
            List<InstructionEntry> result = new List<InstructionEntry>(4);
            // When the tool produces no output, the result is an empty array rather than null.
            if (tool.OutputIL != null)
            {
                foreach (string line in tool.OutputIL)
                {
                    // Only instruction lines are kept, recognized by six spaces followed by IL_;
                    // header, brace and directive lines are skipped.
                    if (line.StartsWith("      IL_"))
                    {
                        int pos = line.IndexOf(" ", 16);
                        string inst, arg = null;
                        long off = 0;
                        // Fixed columns: the four hex digits at 9 to 12 are the offset, the opcode
                        // starts at column 16, and the first space at or after 16 ends it. For "
                        // IL_002a:  call       void A::B()" this gives offset 42, instruction call
                        // and argument void A::B().
                        string s = line.Substring(9, 4);
                        off = long.Parse(s, System.Globalization.NumberStyles.HexNumber);

                        // With no space, as in ldarg.0, the rest of the line is the instruction
                        // and the argument stays null.
                        if (pos == -1)
                            inst = line.Substring(16);
                        else
                        {
                            inst = line.Substring(16, pos - 16);
                            arg = line.Substring(pos).Trim();
                        }

                        result.Add(new InstructionEntry(inst, arg, off));
                    }
                }
            }
            return result.ToArray();
        }
    }
}
