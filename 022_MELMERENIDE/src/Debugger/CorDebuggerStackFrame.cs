/*
 * Wraps one debugger frame for the IDE's stack view. Most members first reject use after disposal,
 * then return an empty or neutral value when the underlying frame has itself been disposed, and
 * otherwise read method, source position and offset data from that frame. The argument,
 * this-instance and locals collections are built lazily on first access and then cached. Refresh
 * forces the locals to be rebuilt, reusing variable wrappers whose values are still present.
 * Caller and callee frames are obtained from the owning thread, and Dispose drops the frame and
 * disposes the cached collections.
 */
using System;
using System.IO;
using System.Drawing;
using System.Diagnostics.SymbolStore;
using System.Globalization;

using MELMEREN.Debugging;
using MELMEREN.CodeCompletion;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.Languages;
using MELMEREN.SourceCode.Project;
using static MELMEREN.SourceCode.UserData.DataObject;

namespace MELMEREN.IDE.Debugger
{
	internal sealed class CorDebuggerStackFrame: StackFrame
	{	
		/// <summary>
		/// Set to null by Dispose, so every member that touches it relies on the disposed check
		/// coming first.
		/// </summary>
		private DebugFrame debugFrame;
		
		/// <summary>
		/// Owning thread, used for Thread and to find neighbouring frames.
		/// </summary>
		private CorDebuggerThread corDebuggerThread;

		public override string MethodName
		{
			get
			{
				if (disposed)
					throw new ObjectDisposedException("this");

				if (debugFrame.IsDisposed)
					return "";				
				// Includes generic member arguments and is formatted by the current language, so
				// the same frame can print differently after a language switch.
				return LanguageManager.CurrentLanguage.FormatName(debugFrame.IPPos.Method.GetName(debugFrame.GenericMemberArguments));
			}
		}

		/// <summary>
		/// Module path after each solution project has mapped it in turn; ModuleName and Module
		/// both read it.
		/// </summary>
		private string module;

		/// <summary>
		/// Each cache stays null until its property is first read, and Dispose disposes whichever
		/// ones were built.
		/// </summary>
		private ValueExpressionCollection arguments;
		private ValueExpressionCollection locals;
		private ValueExpressionCollection currentInstance; 

		internal DebugFrame DebugFrame
		{
			get
			{
				if (disposed)
					throw new ObjectDisposedException("this");

				return debugFrame;
			}
		}
		
		/// <summary>
		/// Private, so frames are created through CreateStackFrame, which also checks the debugger
		/// argument.
		/// </summary>
		private CorDebuggerStackFrame(CorDebugger debugger, CorDebuggerThread corDebuggerThread, DebugFrame debugFrame)
			: base (debugger)
		{
			if (debugFrame == null)
				throw new ArgumentNullException("debugFrame");
			if (corDebuggerThread == null)
				throw new ArgumentNullException("corDebuggerThread");

			this.corDebuggerThread = corDebuggerThread;
			this.debugFrame = debugFrame;

			// Starts from the module name, and each project's InternalSecureOutputFile result
			// feeds the next project, so the last project in the list applies its mapping on top
			// of the earlier ones.
			module = debugFrame.IPPos.Method.Module.Name;
			foreach (Project project in debugger.IdeBackground.Solution.Projects)
			{
				module = project.InternalSecureOutputFile(module);
			}
		}

		public override IValueExpressionCollection ExecuteExpression(string statement)
		{
			if (disposed)
				throw new ObjectDisposedException("this");
			throw new NotImplementedException();
		}

		public override string ToString()
		{
			if (disposed)
				throw new ObjectDisposedException("this");
			// With module "App.exe", method "Ns.C.M", editor location X=5, Y=12 and offset 24,
			// this gives "App.exe!Ns.C.M (12,5) +24 bytes " (line before column, and a trailing
			// space in the debug-info forms).
			if (ModuleName != null && ModuleName.Length > 0)
			{
				if (HasDebugInfo)
					return string.Format(CultureInfo.InvariantCulture, "{0}!{1} ({2},{3}) +{4} bytes ", ModuleName, MethodFullName, this.EditorLocationStart.Y, this.EditorLocationStart.X, this.ILOffset);
				else
					return string.Format(CultureInfo.InvariantCulture, "{0}!{1} +{2} bytes", ModuleName, MethodFullName, this.ILOffset);
			}
			else
			{
				if (HasDebugInfo)
					return string.Format(CultureInfo.InvariantCulture, "{0} ({1},{2}) +{3} bytes ", MethodFullName, this.EditorLocationStart.Y, this.EditorLocationStart.X, this.ILOffset);
				else
					return string.Format(CultureInfo.InvariantCulture, "{0} +{1} bytes", MethodFullName, this.ILOffset);
			}
		}

		internal static StackFrame CreateStackFrame(CorDebugger debugger, CorDebuggerThread corDebuggerThread, DebugFrame debugFrame)
		{
			// A missing frame, or one reporting IsNull, raises NullReferenceException rather than
			// ArgumentNullException.
			if (debugFrame == null || debugFrame.IsNull)
				throw new NullReferenceException("debugFrame");

			if (debugger == null)
				throw new ArgumentNullException("debugger");
			if (corDebuggerThread == null)
				throw new ArgumentNullException("corDebuggerThread");

			return new CorDebuggerStackFrame(debugger, corDebuggerThread, debugFrame);
		}

		public override string MethodFullName
		{
			get
			{
				if (disposed)
					throw new ObjectDisposedException("this");
				if (debugFrame.IsDisposed)
					return "";				
				GeneralName className = debugFrame.IPPos.Method.Class.GetTypeName(debugFrame.GenericTypeArguments);
				GeneralName methodName = debugFrame.IPPos.Method.GetName(debugFrame.GenericMemberArguments);
				// Joins the class name, resolved with the generic type arguments, and the method
				// name, resolved with the generic member arguments, with a dot.
				return LanguageManager.CurrentLanguage.FormatName(className) + "." + LanguageManager.CurrentLanguage.FormatName(methodName);
			}
		}

		public override string ModuleName
		{
			get
			{
				if (disposed)
					throw new ObjectDisposedException("this");
				// Only the file-name part of the mapped module path.
				return Path.GetFileName(module);
			}
		}

		public override string Module
		{
			get
			{
				if (disposed)
					throw new ObjectDisposedException("this");
				return module;
			}
		}

		public override Point FileLocationStart
		{
			get
			{
				if (disposed)
					throw new ObjectDisposedException("this");
				if (DebugFrame.IsDisposed)
					return Point.Empty;
				DebugDocumentPosition position = DebugFrame.DocPos;
				if (position == null)
					return Point.Empty;
				// X holds the column and Y the line, so callers must read Y as the line number.
				return new Point((int)position.Column, (int)position.Line);
			}
		}

		public override Point FileLocationEnd
		{
			get
			{
				if (disposed)
					throw new ObjectDisposedException("this");
				if (DebugFrame.IsDisposed)
					return Point.Empty;
				DebugDocumentPosition position = DebugFrame.DocPos;
				if (position == null)
					return Point.Empty;
				return new Point((int)position.ColumnEnd, (int)position.LineEnd);
			}
		}

		public override IValueExpressionCollection Arguments
		{
			get
			{
				if (disposed)
					throw new ObjectDisposedException("this");
				// If the frame is already disposed on first access, the empty collection is cached
				// and stays empty for the life of this object.
				if (arguments == null)
				{
					arguments = new ValueExpressionCollection();
					if (debugFrame.IsDisposed)
						return arguments;
					DebugVariableValue[] values = debugFrame.GetParametersValues();
					foreach (DebugVariableValue value in values)
						arguments.Add(new CorDebuggerValueExpressionArgument(this, value));
				}
				return arguments;
			}
		}

		public override IValueExpressionCollection CurrentInstance
		{
			get
			{
				if (disposed)
					throw new ObjectDisposedException("this");
				if (currentInstance == null)
				{
					currentInstance = new ValueExpressionCollection();
					if (debugFrame.IsDisposed)
						return currentInstance;
					// When no this-value is returned, the collection is cached empty.
					DebugVariableValue value = debugFrame.GetThisValue();
					if (value != null)
						currentInstance.Add(new CorDebuggerValueExpressionThis(this, value));
				}
				return currentInstance;
			}
		}

		/// <summary>
		/// Wrappers from the previous locals build, kept so that a rebuild reuses a wrapper whose
		/// DebugVariableValue compares == to a current one.
		/// </summary>
		private CorDebuggerValueExpressionVariable[] oldActiveVariables = null;
		/// <summary>
		/// Set by Refresh so that the next Locals read clears and rebuilds the cached collection.
		/// </summary>
		private bool mergeNewLocals = false;

		public override void Refresh()
		{
			// Only rebuilds when locals were built before; reading Locals performs the rebuild at
			// once, and the ToString result is discarded.
			if (locals != null)
			{
				mergeNewLocals = true;
				IValueExpressionCollection temp = Locals;
				temp.ToString();
			}
			base.Refresh();
		}

		public override IValueExpressionCollection Locals
		{
			get
			{
				if (disposed)
					throw new ObjectDisposedException("this");

				// Built in this order: the this-instance entries, then new argument wrappers, then
				// active variables. If the frame is disposed, only the instance entries remain.
				if (locals == null || mergeNewLocals)
				{
					if (locals == null)
						locals = new ValueExpressionCollection();
					else
					{
						locals.Clear();
						mergeNewLocals = false;
					}

					if (CurrentInstance.Count != 0)
					{
						foreach (IValueExpression e in CurrentInstance)
							locals.Add(e);
					}

					if (debugFrame.IsDisposed)
						return locals;

					DebugVariableValue[] values = null;

					/* Parameters */
					
					values = debugFrame.GetParametersValues();
					foreach (DebugVariableValue value in values)
						locals.Add(new CorDebuggerValueExpressionArgument(this, value));

					/* Active variables */
					if (!debugFrame.IsDisposed)
					{
						System.Collections.Generic.List<CorDebuggerValueExpressionVariable> activeVars = new System.Collections.Generic.List<CorDebuggerValueExpressionVariable>();
						values = debugFrame.GetActiveVariablesValues();
						// If the last build wrapped values A and B and the frame now reports B and
						// C, B keeps its wrapper, C gets a new one and A is dropped.
						foreach (DebugVariableValue value in values)
						{
							bool found = false;
							if (oldActiveVariables != null)
							{
								foreach (CorDebuggerValueExpressionVariable variable in oldActiveVariables)
									if (variable.DebugVariableValue == value)
									{
										found = true;
										activeVars.Add(variable);
										break;
									}
							}
							if (!found)
								activeVars.Add(new CorDebuggerValueExpressionVariable(this, value));
						}
						// Stored so the next Refresh can match against this build.
						oldActiveVariables = activeVars.ToArray();
						foreach (IValueExpression variable in activeVars)
							locals.Add(variable);
					}
				}
				return locals;
			}
		}

		protected override bool HasDebugInfoCore
		{
			get
			{
				if (disposed)
					throw new ObjectDisposedException("this");
				if (DebugFrame.IsDisposed)
					return false;
				return debugFrame.HasDebugInfo;
			}
		}

		public override string FileName
		{
			get
			{
				if (disposed)
					throw new ObjectDisposedException("this");
				DebugDocumentPosition pos;

				if (DebugFrame.IsDisposed)
					return string.Empty;

				pos = DebugFrame.DocPos;

				if (pos == null)
					return string.Empty;

				DebugDocument doc = pos.Document;
				if (doc == null)
					return string.Empty;
				return doc.URL;
			}
		}

		public override string Language
		{
			get
			{
				if (disposed)
					throw new ObjectDisposedException("this");
				if (DebugFrame.IsDisposed)
					return "";
				// Fixed to "C#" whenever the frame is alive; it is not derived from the frame.
				return "C#";
			}
		}


		/// <summary>
		/// Maps symbol-store language GUIDs to display names, and returns an empty string for any
		/// GUID not listed.
		/// </summary>
		public static string LanguageGuidToString(Guid guid)
		{
			if (guid == SymLanguageType.CSharp)
				return "C#";
			if (guid == SymLanguageType.ILAssembly)
				return "IL";
			if (guid == SymLanguageType.CPlusPlus)
				return "C++";
			if (guid == SymLanguageType.MCPlusPlus)
				return "Managed C++";
			if (guid == SymLanguageType.Basic)
				return "Visual Basic";
			if (guid == SymLanguageType.Cobol)
				return "Cobol";
			if (guid == SymLanguageType.C)
				return "C";
			if (guid == SymLanguageType.Java)
				return "Java";
			if (guid == SymLanguageType.JScript)
				return "JScript";
			if (guid == SymLanguageType.Pascal)
				return "Pascal";
			if (guid == SymLanguageType.SMC)
				return "SMC";
			return "";
		}

		public override uint ILOffset
		{
			get
			{
				if (disposed)
					throw new ObjectDisposedException("this");
				if (DebugFrame.IsDisposed)
					return 0;
				return DebugFrame.IPPos.Offset;
			}
		}

		

		public override bool HasDebugInfo
		{
			get
			{
				if (disposed)
					throw new ObjectDisposedException("this");
				if (DebugFrame.IsDisposed)
					return false;
				// Requires both symbol data and a non-empty editor location.
				return debugFrame.HasDebugInfo && this.EditorLocationStart != StackFrame.EmptyPoint;
			}
		}



		/// <summary>
		/// The base dispose runs first, then the frame reference is dropped and each cached
		/// collection that was built is disposed and cleared.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);

			debugFrame = null;

			if (currentInstance != null)
				(currentInstance as IDisposable).Dispose();
			if (locals != null)
				(locals as IDisposable).Dispose();
			if (arguments != null)
				(arguments as IDisposable).Dispose();

			arguments = null;
			locals = null;
			currentInstance = null;
		}


		public override IThread Thread
		{
			get
			{
				if (disposed)
					throw new ObjectDisposedException("this");
				return corDebuggerThread;
			}
		}

		public override IStackFrame CalleeStackFrame
		{
			get
			{
				if (disposed)
					throw new ObjectDisposedException("this");
				if (corDebuggerThread.IsDisposed)
					return null;
				// Returns null once the thread is disposed, and CallerStackFrame does the same
				// through PrevFrame.
				return corDebuggerThread.NextFrame(this);
			}
		}

		public override IStackFrame CallerStackFrame
		{
			get
			{
				if (disposed)
					throw new ObjectDisposedException("this");
				if (corDebuggerThread.IsDisposed)
					return null;
				return corDebuggerThread.PrevFrame(this);
			}
		}
	}
}
