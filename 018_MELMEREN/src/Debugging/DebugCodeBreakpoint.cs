/*
 * Code breakpoint bound to a source document position; on attach it maps that position to an IL
 * offset and creates the COM breakpoint at that offset in the method's IL code.
 */
using System;
using MELMEREN.CorDebugApi;

namespace MELMEREN.Debugging
{
	/// <summary>A class to manage code breakpoints.</summary>
	public sealed class DebugCodeBreakpoint : DebugBreakpoint
	{
		#region Fields

		private readonly DebugDocumentPosition pos;
		private DebugIPPosition ipPos;
		
		#endregion
		
		#region Constructor

		public DebugCodeBreakpoint(DebugDocumentPosition position)
		{
			if (position == null) throw new ArgumentNullException("position");

			pos = position;
		}

		#endregion
		
		#region Dispose

		protected override void Dispose(bool disposing)
		{
			ipPos = null;
			
			base.Dispose(disposing);
		}

		#endregion

		#region Properties
		
		public DebugDocumentPosition DocPos
		{
			get
			{
				if (IsDisposed) throw new ObjectDisposedException(GetType().FullName);
				
				return pos;
			}
		}
		
		public DebugIPPosition IPPos
		{
			get
			{
				if (IsDisposed) throw new ObjectDisposedException(GetType().FullName);
				
				return ipPos;
			}
		}
		
		#endregion

		#region Code breakpoint

		protected override void PerformAttach(Debugger debugger)
		{
			if (debugger.IsDisposed) throw new ObjectDisposedException("debugger");

			if (IsDisposed) return;

			// ipPos is recomputed on every attach. When the position maps to no method, or the
			// method is flagged Hidden, no COM breakpoint is made and base.PerformAttach is
			// skipped, so Debugger stays null and IsValid stays false.
			ipPos = pos.ToIPPosition();
			if (!ipPos.IsNull && (ipPos.Method.DebuggingFlags & DebuggingFlags.Hidden) == 0)
			{
				ICorDebugCode code = ipPos.Method.icdFunction.GetILCode();
				icdBreakpoint = code.CreateBreakpoint(ipPos.Offset);
				base.PerformAttach(debugger);
			}
		}
		
		#endregion
	}
}
