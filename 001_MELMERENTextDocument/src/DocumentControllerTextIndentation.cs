/*
 * Records an indentation change made through a document controller: whether tabs were used, the
 * first line, and an array of offsets stored as given. Count and the indexer read that array
 * without handing it out.
 */
using System;

namespace MELMEREN.TextDocument {

	public class DocumentControllerTextIndentation : DocumentControllerTextOperation {
		readonly bool  useTabsInIndent;
		readonly int   startLine;
		readonly int[] offsets;

		public DocumentControllerTextIndentation(DocumentController controller, IUndoRedoBufferController undoRedoBufferController, bool useTabsInIndent, int startLine, int[] offsets)
		: base(controller, undoRedoBufferController) {
			if (offsets == null) {
				throw new ArgumentNullException("offsets");
			}
			this.useTabsInIndent = useTabsInIndent;
			this.startLine       = startLine;
			this.offsets         = offsets;
		}

		public bool UseTabsInIndent {
			get {
				return useTabsInIndent;
			}
		}

		public int StartLine {
			get {
				return startLine;
			}
		}

		public int Count {
			get {
				return offsets.Length;
			}
		}

		/// <summary>
		/// The index goes straight to the array, so values outside 0 to Count - 1 throw.
		/// </summary>
		public int this[int index] {
			get {
				return offsets[index];
			}
		}
	}
}
