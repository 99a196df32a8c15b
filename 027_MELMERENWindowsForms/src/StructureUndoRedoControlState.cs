namespace MELMEREN.Windows.Forms
{
	using System ;

	/// <summary>Current state of a StructureUndoRedo control.</summary>
	/// <remarks>Callers in this context means client programs.</remarks>
	public struct StructureUndoRedoControlState
	{
		/// <exception cref="System.ArgumentNullException">
		/// If the <paramref>document</paramref> parameter is null reference.
		/// </exception>
		public StructureUndoRedoControlState( StructureDocument document )
			: this( document, GetDocument( document ).Selection ) { }

		/// <exception cref="System.ArgumentNullException">
		/// If the <paramref>document</paramref> parameter is null reference.
		/// </exception>
		public StructureUndoRedoControlState( StructureDocument document,
			StructureCursor cursor )
		{
			if ( document == null )
			{
				throw new ArgumentNullException( "document" ) ;
			}
			this.Document = document ;
			// The cursor may be null; only the document is checked.
			this.Cursor = cursor ;
		}

		public readonly StructureDocument Document ;
		public readonly StructureCursor Cursor ;

		private static StructureDocument GetDocument( StructureDocument document )
		{
			if ( document != null )
			{
				return document ;
			}
			else
			{
				throw new ArgumentNullException( "document" ) ;
			}
		}
	}
}
