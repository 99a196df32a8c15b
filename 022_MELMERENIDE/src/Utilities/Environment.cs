using System;
using MELMEREN.Localization;
using MELMEREN.Parser;

namespace MELMEREN.IDE.Utilities {
	/// <summary>
	/// Enhances the System.Environment for the IDE, i. e. provides
	/// stack tracing.
	/// </summary>
	public abstract class Environment {
		/// <summary>
		/// The constructor is private and the class is abstract, so the class holds static helpers
		/// only and cannot be created or subclassed from outside.
		/// </summary>
		private Environment() {
		}
		/// <summary>
		/// System.Diagnostics.StackTrace does not provide everything the way Microsoft .NET does it:
		/// Missing 
		/// - "in {0}:line {1}" support for source files
		/// - Parameters in each StackFrame - they are always on a different line
		/// - " at" instead of "at"
		/// </summary>
		public static string GetStackTrace() {
			return GetStackTrace(null);
		}
		/// <summary>
		/// System.Diagnostics.StackTrace does not provide everything the way Microsoft .NET does it:
		/// Missing 
		/// - "in {0}:line {1}" support for source files
		/// - Parameters in each StackFrame - they are always on a different line
		/// - " at" instead of "at"
		/// </summary>
		[System.Security.Permissions.ReflectionPermission(System.Security.Permissions.SecurityAction.Assert)]
        public static string GetStackTrace(Exception e)
        {
			System.Diagnostics.StackTrace stackTrace;
			if (e == null) {
				// With no exception, the trace is of the current call, so the first frame is
				// GetStackTrace itself. Passing true captures file and line data when a PDB is
				// available.
				stackTrace = new System.Diagnostics.StackTrace(true);
			} else {

				stackTrace = new System.Diagnostics.StackTrace(e, true);
			}
            string crlf = System.Environment.NewLine;

            System.Text.StringBuilder sb = new System.Text.StringBuilder(255);

            for (int i = 0; i < stackTrace.FrameCount; i++)
            {
                System.Diagnostics.StackFrame sf = stackTrace.GetFrame(i);

                // at
                sb.Append("   at ");

                // [object generic] type::name
                System.Reflection.MethodBase mi = sf.GetMethod();
                // DeclaringType is null for global or dynamic methods, so only the method name is
                // written in that case.
                Type t = mi.DeclaringType;
                if (t != null)
                {
					string ns = t.Namespace;
					if (ns != null) {
						sb.Append(ns);
						// sb is never null here, so the dot is always appended after a non-null
						// namespace.
						if (sb != null) {
							sb.Append(".");
						}
					}
                    sb.Append(t.Name);
                    sb.Append(".");
                }

                sb.Append(mi.Name);
                sb.Append("(");

                // move arglist

                System.Reflection.ParameterInfo[] pArr = mi.GetParameters();
                for (int j = 0; j < pArr.Length; j++)
                {
                    string pArg = "<UnknownType>";
                    if (pArr[j].ParameterType != null)
                        pArg = pArr[j].ParameterType.Name;

                    // The parameter type is written as its short name without its namespace. For
                    // example, (String name, Int32 count).
                    sb.Append((j != 0 ? ", " : "") + pArg + " " + pArr[j].Name);
                }

                sb.Append(")");

                // An IL offset of -1 means no offset is known, so no file or line lookup is
                // attempted.
                if (sf.GetILOffset() != -1)
                {
                    // source info is in the PDB
                    string fileName = null;

                    try
                    {
                        fileName = sf.GetFileName();
                    }
                    catch (System.Security.SecurityException)
                    {
                        // Ignore this...we can't read the file name due to CAS
                        // but don't want to not report the full stack trace (without
                        // file name info).
                    }

                    if (fileName != null) {
	                    // If the PDB has no line information, GetFileLineNumber returns 0, which
	                    // gives ":line 0".
	                    sb.Append(" in " + fileName + ":line " + sf.GetFileLineNumber());
                    }
                }
                // newline between frames only
                if (i != stackTrace.FrameCount - 1)
                    sb.Append(crlf);
            }

            return sb.ToString();
        }
	}
}
