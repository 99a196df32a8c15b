using System;
using MELMEREN.SourceCode;

namespace MELMEREN.TextDocument
{
	/// <summary>
	/// Base implementation for undo-redo buffer creator.
	/// </summary>
	/// <remarks>
	/// Every document text buffer must have its own
	/// undo-redo buffer. By instanciating the buffer for a document,
	/// when the document is being created, it is assured that all
	/// input operations are reported by it.
	/// </remarks>
	public abstract class AbstractUndoRedoBufferCreator : IUndoRedoBufferCreator
	{
		/// <summary>
		/// None implementation of <see cref="IUndoRedoBufferCreator"/> which 
		/// always returns <c>Undo-Redo</c> buffer to be <c>Null</c>.
		/// </summary>
		public static readonly IUndoRedoBufferCreator None = new NoneUndoRedoBufferCreator();

		/// <summary>
		/// Default implementation of <see cref="IUndoRedoBufferCreator"/> that creates
		/// <see cref="DefaultUndoRedoBuffer"/> and returns it.
		/// </summary>
		/// <remarks>
		/// When using this implementation, the undo-redo buffer is completelly private
		/// for the document.
		/// </remarks>
		public static readonly IUndoRedoBufferCreator Default = new DefaultUndoRedoBufferCreator();
		
		#region IUndoRedoBufferCreator Members

		/// <inherit-doc />
		public abstract IUndoRedoBufferController CreateController(Document document);
		#endregion
				
		#region DefaultUndoRedoBufferCreator class
		private class DefaultUndoRedoBufferCreator : AbstractUndoRedoBufferCreator
		{
			public override IUndoRedoBufferController CreateController(Document document)
			{
				if (document == null)
					throw new ArgumentNullException("document");
					
				// Every call creates a new buffer, so no two documents share one.
				return new DefaultUndoRedoBuffer(document);
			}
		}
		#endregion
		
		#region NoneUndoRedoBufferCreator class
		private class NoneUndoRedoBufferCreator : AbstractUndoRedoBufferCreator
		{
			public override IUndoRedoBufferController CreateController(Document document)
			{
				// The document is validated even though it is unused, keeping this creator's
				// contract the same as the default one's.
				if (document == null)
					throw new ArgumentNullException("document");
					
				// Callers must handle a null controller, which means the document has no undo-redo
				// buffer.
				return null;
			}
		}
		#endregion
	}
}
