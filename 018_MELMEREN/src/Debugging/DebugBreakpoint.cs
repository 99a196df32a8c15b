/*
 * Base for breakpoints that wrap an ICorDebugBreakpoint COM object and tie it to a Debugger.
 * Attach and Detach run their virtual Perform steps on the debugger's safeDispatcher. A subclass
 * creates icdBreakpoint in PerformAttach before calling the base, and the base records the
 * debugger only when that COM object exists. When the breakpoint is hit, OnBreakpointRaised asks
 * the filter first and then lets BreakpointRaised handlers change the answer. Dispose releases the
 * COM object and drops the debugger.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using MELMEREN.CorDebugApi;

namespace MELMEREN.Debugging
{
	/// <summary>Base interface for breakpoints.</summary>
	public abstract class DebugBreakpoint : DebugBaseObject,
		IComWrapper<ICorDebugBreakpoint>
	{
		#region Fields

		internal ICorDebugBreakpoint icdBreakpoint;
		private Debugger debugger;
		private IDebugBreakpointFilter filter;
		
		#endregion

		#region Constructor

		internal DebugBreakpoint()
		{
			// Every new breakpoint starts with the shared AlwaysHit filter, and the Filter setter
			// rejects null, so filter is never null when OnBreakpointRaised reads it.
			this.filter = AlwaysHit;
		}

		#endregion
		
		#region Dispose
		
		protected override void Dispose(bool disposing)
		{
			if (icdBreakpoint != null)
			{
				Marshal.ReleaseComObject(icdBreakpoint);
				icdBreakpoint = null;
			}
			debugger = null;
			
			base.Dispose(disposing);
		}

		#endregion

		#region Properties

		public Debugger Debugger
		{
			get
			{
				if (IsDisposed) throw new ObjectDisposedException(GetType().FullName);
				
				return debugger;
			}
		}

		public bool IsValid
		{
			get
			{
				if (IsDisposed) throw new ObjectDisposedException(GetType().FullName);
				
				return icdBreakpoint != null;
			}
		}

		public bool Active
		{
			get
			{
				// Returns false instead of throwing when the object is disposed or no COM
				// breakpoint exists; the COM call runs on the safeDispatcher, and a COMException
				// there also yields false.
				if (!IsDisposed && IsValid && icdBreakpoint != null)
					return debugger.safeDispatcher.Invoke<bool>(delegate
					{
						// Checked again inside the delegate because it reads the field when the
						// dispatcher runs it, and that value can differ from the one checked
						// outside.
						if (icdBreakpoint == null) return false;
						try
						{
							return icdBreakpoint.IsActive();
						}
						catch (COMException)
						{
							return false;
						}
					});
				return false;
			}
			set
			{
				if (IsDisposed) throw new ObjectDisposedException(GetType().FullName);
				
				if (!IsDisposed && IsValid && icdBreakpoint != null)
					debugger.safeDispatcher.Invoke(delegate
					{
						try
						{
							if (icdBreakpoint != null)
								icdBreakpoint.Activate(value);
						}
						catch (COMException ce)
						{
							// avoid this kind of exception
							switch (ce.ErrorCode)
							{
								// Only a terminated or unsynchronized process is swallowed, so
								// setting Active then does nothing; any other COM error propagates
								// to the caller of the setter.
								case HResults.CORDBG_E_PROCESS_TERMINATED: break;
								case HResults.CORDBG_E_PROCESS_NOT_SYNCHRONIZED: break;
								default: throw;
							}
						}
					});
			}
		}
		
		public IDebugBreakpointFilter Filter
		{
			get { return filter; }
			set { if (value == null) throw new ArgumentNullException(); filter = value; }
		}

		public static readonly IDebugBreakpointFilter AlwaysHit = new DebugBFAlways();

		#endregion
		
		#region BreakpointRaised event
		
		/// <summary>
		/// Private backing delegate; add and remove are synchronized on the instance, while
		/// OnBreakpointRaised invokes a local copy.
		/// </summary>
		private OnRaiseBreakpointHandler breakpointRaised;
		
		public event OnRaiseBreakpointHandler BreakpointRaised
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { breakpointRaised += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { breakpointRaised -= value; }
		}
		
		#endregion
		
		#region Attach/detach
		
		internal void Attach(Debugger debugger)
		{
			if (IsDisposed) throw new ObjectDisposedException(GetType().FullName);
			if (debugger == null) throw new ArgumentNullException("debugger");
			if (debugger.IsDisposed) throw new ObjectDisposedException("debugger");

			debugger.safeDispatcher.Invoke(
				delegate()
				{
					PerformAttach(debugger);
				});
		}
		
		/// <summary>
		/// The base step only stores the debugger, and only when a subclass has already created
		/// icdBreakpoint; otherwise Debugger stays null and the breakpoint counts as unattached.
		/// </summary>
		protected virtual void PerformAttach(Debugger debugger)
		{
			if (debugger.IsDisposed) throw new ObjectDisposedException("debugger");

			if (!IsDisposed && IsValid)
			{
				// if icdBreakpoint != null (IsValid==true)
				// this is a breakpoint set into a method
				// in a module which hasn't been JIT'ted
				// and which debugger reports only after
				// JIT(after global refresh)
				this.debugger = debugger;
			}
		}
		
		internal void Detach()
		{
			if (IsDisposed) throw new ObjectDisposedException(GetType().FullName);
			if (debugger == null) throw new ArgumentNullException("debugger");
			if (debugger.IsDisposed) throw new ObjectDisposedException("debugger");

			debugger.safeDispatcher.Invoke(
				delegate()
				{
					PerformDetach();
				});
		}
		
		protected virtual void PerformDetach()
		{
			if (!IsDisposed && IsValid)
			{
				// if icdBreakpoint != null (IsValid==true) this is a breakpoint
				// set into a method in a module which hasn't been JIT'ted and
				// which debugger reports only after JIT (after global refresh)
				if (icdBreakpoint != null)
				{
					// Deactivates before the reference is dropped, since the Active setter does
					// nothing once icdBreakpoint is null.
					Active = false;
					this.icdBreakpoint = null;
				}
				this.debugger = null;
			}
		}
		
		#endregion
		
		#region OnBreakpointRaised

		internal virtual bool OnBreakpointRaised(DebugThread thread)
		{
			// The filter decides first; each handler then sees resp by ref and may overwrite it,
			// so the last handler's value wins. Example: the filter returns true and one handler
			// sets false, so the result is false.
			bool resp = filter.OnBreakpointRaised(debugger, thread, this);
			// Copied to a local so a concurrent remove cannot null the field between the check and
			// the call.
			OnRaiseBreakpointHandler breakpointRaised = this.breakpointRaised;
			if (breakpointRaised != null) breakpointRaised(debugger, thread, this, ref resp);
			return resp;
		}
		
		#endregion
		
		#region IComWrapper implementation
		
		ICorDebugBreakpoint IComWrapper<ICorDebugBreakpoint>.ComObject
		{
			get { return icdBreakpoint; }
		}

		#endregion
	}
}
