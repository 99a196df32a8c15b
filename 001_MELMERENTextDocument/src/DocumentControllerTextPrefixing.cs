/*
 * Records adding or removing a prefix on lines from a start line, together with the prefix and
 * text options used and a bit array. The prefix and bit array must not be null. Count and the
 * indexer read the bits without handing out the array.
 */
using System;
using System.Collections;

namespace MELMEREN.TextDocument {

	public class DocumentControllerTextPrefixing : DocumentControllerTextOperation {
		readonly string    prefix;
		readonly bool      removing;
		readonly int       startLine;
		readonly BitArray  changes;
		readonly ProcessTextPrefixOptions prefixOptions;
		readonly ProcessTextOptions options;

		public DocumentControllerTextPrefixing(DocumentController controller, IUndoRedoBufferController undoRedoBufferController, string prefix, bool removing, int startLine, BitArray changes, ProcessTextPrefixOptions prefixOptions, ProcessTextOptions options)
		: base(controller, undoRedoBufferController) {
			if (prefix == null) {
				throw new ArgumentNullException("prefix");
			}
			if (changes == null) {
				throw new ArgumentNullException("changes");
			}
			this.prefix        = prefix;
			this.removing      = removing;
			this.startLine     = startLine;
			this.changes       = changes;
			this.prefixOptions = prefixOptions;
			this.options       = options;
		}

		public string Prefix {
			get {
				return prefix;
			}
		}

		public bool Removing {
			get {
				return removing;
			}
		}

		public int StartLine {
			get {
				return startLine;
			}
		}

		public int Count {
			get {
				return changes.Length;
			}
		}

		/// <summary>
		/// The index goes straight to the BitArray, so values outside 0 to Count - 1 throw.
		/// </summary>
		public bool this[int index] {
			get {
				return changes[index];
			}
		}

		public ProcessTextPrefixOptions PrefixOptions {
			get {
				return prefixOptions;
			}
		}

		public ProcessTextOptions Options {
			get {
				return options;
			}
		}
	}
}
