/*
 * Disposable per-controller clipboard handle that reports copy and paste availability, with change
 * events for each. Paste receives an undo/redo buffer controller and a selection-hiding flag.
 */
namespace MELMEREN.TextDocument {
	using System;
	
	public interface IClipboardControllerInstance : IDisposable
	{
		bool CanCopy {
			get;
		}
		
		bool CanPaste {
			get;
		}
		
		bool Copy(bool alreadyProcessed);

		bool Paste(IUndoRedoBufferController undoRedoBufferCtl, bool hideSelection, bool alreadyProcessed);
		
		event EventHandler CanCopyChanged;
		
		event EventHandler CanPasteChanged;
	}
}
