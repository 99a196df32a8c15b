/*
 * Computes an indentation column for a position, given the document's tab stop.
 */
namespace MELMEREN.TextDocument {
	using MELMEREN.SourceCode;

	public interface IIndentationStrategy
	{
		int GetIndentationColumn(Document document, int documentTabStop, TextCoordinates textCoords);
	}
}
