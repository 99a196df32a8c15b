/*
 * Finds the word boundary to the left or right of a position in a Document, shaped by
 * WordBoundaryOptions flags.
 */
namespace MELMEREN.TextDocument {
	using MELMEREN.SourceCode;

	public interface IWordBoundaryStrategy
	{
		TextCoordinates GetWordBoundaryOnLeft(Document document, TextCoordinates textCoords, WordBoundaryOptions options);
		
		TextCoordinates GetWordBoundaryOnRight(Document document, TextCoordinates textCoords, WordBoundaryOptions options);
	}
}
