using MELMEREN.SourceCode;

namespace MELMEREN.TextDocument
{
	/// <summary>
	/// A structure that pairs together <see cref="TextCoordinates"/>
	/// values representing text positions; folded text coordinates and
	/// unfolded (document) text coordinates.
	/// </summary>

	public struct DocumentCoordinates
	{
		/// <summary>
		/// Initializes a new instance of that structure.
		/// </summary>
		///
		/// <param name="foldedCoords">
		/// The text coordinates for the folded text position.
		/// </param>
		/// 
		/// <param name="textCoords">
		/// The unfolded document text coordinates (absolute line numbers in the
		/// document, and character offsets on each line).
		/// </param>

		public DocumentCoordinates(TextCoordinates foldedCoords, TextCoordinates textCoords)
		{
			FoldedCoordinates = foldedCoords;
			TextCoordinates = textCoords;
		}

		public TextCoordinates FoldedCoordinates;
		public TextCoordinates TextCoordinates;
	}
}
