/*
 * Converts between text coordinates and folded coordinates, either for one point or for a
 * start/end range. The three-argument range forms also take the new end of a replacement. A flag
 * chooses which way a single point resolves, and GetFoldedLineStart and GetFoldedLineEnd give a
 * text line's folded bounds.
 */
namespace MELMEREN.TextDocument {
	using MELMEREN.SourceCode;

	public interface IDocumentCoordinatesTranslator
	{
		DocumentCoordinates ToFolded(TextCoordinates textCoords, bool foldedCoordinatesDownwards);
		
		DocumentCoordinates[] ToFolded(TextCoordinates startCoords, TextCoordinates endCoords);
		
		DocumentCoordinates[] ToFolded(TextCoordinates startCoords, TextCoordinates endCoords, TextCoordinates newEndCoords);
		
		DocumentCoordinates ToText(TextCoordinates foldedCoords);
		
		DocumentCoordinates[] ToText(TextCoordinates startCoords, TextCoordinates endCoords);
		
		DocumentCoordinates[] ToText(TextCoordinates startCoords, TextCoordinates endCoords, TextCoordinates newEndCoords);
		
		TextCoordinates GetFoldedLineStart(int textLine);
		
		TextCoordinates GetFoldedLineEnd(int textLine);
	}
}
