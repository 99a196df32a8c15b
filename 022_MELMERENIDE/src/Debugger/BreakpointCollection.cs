/*
 * Holds a debugger's breakpoints as a data object collection and takes every operation under
 * SyncRoot. The monitor is reentrant, so the untyped overloads can lock and then call the typed
 * ones. The typed Add and Insert reject breakpoints that are null, disposed or already contained.
 */
using System;
using System.Collections.Generic;
using MELMEREN.SourceCode;
using static MELMEREN.SourceCode.UserData.DataObject;

namespace MELMEREN.IDE.Debugger {
	internal sealed class BreakpointCollection : DataObjectCollection, IBreakpointCollection {
		private CorDebugger corDebugger;

		internal BreakpointCollection(CorDebugger corDebugger) : base(corDebugger) {
			this.corDebugger = corDebugger;
		}

		public int Add(IBreakpoint breakpoint) {
			int index;
			lock (this.SyncRoot) {
				if (breakpoint == null) { throw new NullReferenceException("breakpoint"); }
				if (breakpoint.IsDisposed) { throw new ObjectDisposedException("breakpoint"); }
				if (this.Contains(breakpoint)) {
					throw new ArgumentException("Breakpoint is in the collection.", "breakpoint");
				}

				index = base.Add(breakpoint);
			}
			return index;
		}

		/// <summary>
		/// Untyped adds go through the typed Add; a value that is not an IBreakpoint becomes null
		/// there and is rejected by the null check.
		/// </summary>
		public override int Add(IChangeNotifier value) {
			int index;
			lock (this.SyncRoot) {
				index = this.Add(value as IBreakpoint);
			}
			return index;
		}

		public void Remove(IBreakpoint breakpoint) {
			lock (this.SyncRoot) {
				if (breakpoint == null) { throw new NullReferenceException("breakpoint"); }
				base.Remove(breakpoint);
			}
		}

		/// <summary>
		/// Untyped Remove and Insert pass the cast value straight to the base collection, without
		/// the checks of the typed overloads.
		/// </summary>
		public override void Remove(IChangeNotifier value) {
			lock (this.SyncRoot) {
				base.Remove(value as IBreakpoint);
			}
		}

		public override void Insert(int index, IChangeNotifier value) {
			lock (this.SyncRoot) {
				base.Insert(index, value as IBreakpoint);
			}
		}

		public void Insert(int index, IBreakpoint breakpoint) {
			lock (this.SyncRoot) {
				if (breakpoint == null) { throw new NullReferenceException("breakpoint"); }
				if (breakpoint.IsDisposed) { throw new ObjectDisposedException("breakpoint"); }
				if (this.Contains(breakpoint)) {
					throw new ArgumentException("Breakpoint is in the collection.", "breakpoint");
				}

				base.Insert(index, breakpoint);
			}
		}

		public IBreakpoint this[int index] {
			get {
				IBreakpoint bkp;
				lock (this.SyncRoot) { bkp = this.GetAt(index); }
				return bkp;
			}
		}

		/// <summary>
		/// Hides the base GetAt so that it returns the typed breakpoint; the cast throws if an
		/// entry is not an IBreakpoint.
		/// </summary>
		public new IBreakpoint GetAt(int index) {
			IBreakpoint bkp;
			lock (this.SyncRoot) { bkp = (IBreakpoint) base.GetAt(index); }
			return bkp;
		}
	}
}
