using System;
using MELMEREN.IDE.DocumentManagement;
using MELMEREN.SourceCode.UserData;
using static MELMEREN.SourceCode.UserData.DataObject;
using System.Diagnostics;

namespace MELMEREN.IDE.Debugger {
	public abstract class Breakpoint : DataObject, IBreakpoint {
		protected bool disposed;

		public abstract IDocumentEditor DocumentEditor { get; }
		public abstract bool Active { get; set; }

		/// <summary>
		/// When debugger processes a loop, the reaching the breakpoints
		/// multiple times, this property holds how many times the breakpoint
		/// were hit.
		/// </summary>
		public abstract int CurrentHits { get; }

		public abstract int EditorLine { get; set; }
		public abstract int EditorColumn { get; set; }
		public abstract bool IsValid { get; }

		/// <summary>
		/// Hit counting is internal, so only debugger code in this assembly advances or clears
		/// CurrentHits.
		/// </summary>
		internal abstract void AddHit();
		internal abstract void ResetHit();

		public abstract void UpdateEditorCoordinates(int line, int column);

		protected Breakpoint(XmlLoaderInfo info) : base(info) { }

        public static IBreakpoint FromCodeLocation(IDocumentEditor documentEditor) {
            return CorDebuggerBreakpoint.FromCodeLocation(documentEditor, 0, 0);
        }

        public static IBreakpoint FromCodeLocation(IDocumentEditor documentEditor, int editorLine, int editorColumn) {
			return CorDebuggerBreakpoint.FromCodeLocation(documentEditor, editorLine, editorColumn);
		}

		public Breakpoint(DataObject owner) : base(owner) { }

		#region IDisposable Members

		/// <summary>
		/// The finalizer and Dispose both lock the instance, so two disposals never run at the same
		/// time. The base Dispose(bool) only marks the object disposed, and subclasses override it
		/// for their own cleanup. SuppressFinalize keeps the finalizer from running after an
		/// explicit Dispose.
		/// </summary>
		~Breakpoint() {
			lock (this) { this.Dispose(false); }
		}

		public void Dispose() {
			lock (this) {
				this.Dispose(true);
				GC.SuppressFinalize(this);
			}
		}

		protected virtual void Dispose(bool disposing) {
			this.disposed = true;
		}

		public bool IsDisposed { get { return this.disposed; } }

		#endregion
	}
}
