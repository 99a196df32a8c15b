/*
 * Base for a debugged thread. It holds the owning debugger and declares the state, identity and
 * stack-frame members that subclasses implement. FormatStackTrace renders the thread's frame list
 * as text, one line per frame.
 */
using System;
using System.Web;
using System.Threading;
using System.Text;
using System.Globalization;

namespace MELMEREN.IDE.Debugger
{
	public abstract class Thread: DisposableObject, IThread
	{
		// Fields

		private IDebugger debugger;

		// Construction 

		protected Thread(IDebugger debugger)
		{
			if (debugger == null)
				throw new ArgumentNullException("debugger");

			this.debugger = debugger;
		}


		// Methods

		protected override void Dispose(bool disposing)
		{
			base.Dispose (disposing);

			debugger = null;
		}

		// Properties
		
		public IDebugger Debugger
		{
			get
			{
				if (disposed)
					throw new ObjectDisposedException("this");

				return debugger;
			}
		}

		public abstract ThreadState ThreadState
		{
			get;
			set;
		}

		public abstract bool StackFramesHasDebugInfo
		{
			get;
		}

		public abstract IStackFrame CurrentStackFrame
		{
			get;
			set;
		}
		public abstract IStackFrameCollection CurrentStackFrames
		{
			get;
		}

		public abstract int ThreadID
		{
			get;
		}

		public abstract string Name
		{
			get;
		}

		public abstract ThreadPriority Priority
		{
			get;
		}



		public string FormatStackTrace()
		{
			IStackFrameCollection frameCollection = CurrentStackFrames;

			StringBuilder stringBuilder = new StringBuilder();
			// Walks the list backwards, so the last entry, the top frame, is printed first.
			for (int i = frameCollection.Count - 1; i >= 0; i--)
			{
				IStackFrame frame = frameCollection[i];

				// The selected frame is marked with '>', and the top frame with '*' when it is not
				// selected; every other frame gets spaces of the same width.
				if (frame.IsCurrent)
					stringBuilder.Append("  > ");
				else if (frame.IsOnTop)
					stringBuilder.Append("  * ");
				else
					stringBuilder.Append("    ");

				stringBuilder.Append("at " + frame.ModuleName + "!" + frame.MethodFullName );
				stringBuilder.Append("(");
				{
					IValueExpressionCollection arguments = frame.Arguments;

					for (int j = 0; j < arguments.Count; ++j)
					{
						if (j != 0)
							stringBuilder.Append(",");

						IValueExpression argument = arguments[j];
						stringBuilder.Append(argument.Type);
						stringBuilder.Append(" ");
						stringBuilder.Append(argument.Name);
						stringBuilder.Append("=");
						stringBuilder.Append(argument.Value);
					}
				}
				// The IL offset is printed in lowercase hex, so an offset of 26 gives '+ 0x1a
				// bytes'. A whole line reads like '  > at mod!Ns.Type.Method(int x=5) + 0x1a
				// bytes'.
				stringBuilder.Append(") + 0x" +
					frame.ILOffset.ToString("x", CultureInfo.InvariantCulture) +
					" bytes");
				stringBuilder.Append(Environment.NewLine);
			}
			return stringBuilder.ToString();
		}
	}
}
