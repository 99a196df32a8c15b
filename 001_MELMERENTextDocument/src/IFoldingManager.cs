/*
 * Read side of fold tracking for one Document. It exposes the folds as a marker set and a count of
 * folded lines. It looks up the nearest fold, or the fold at a point together with its folded
 * bounds, and raises FoldedChanged.
 */
namespace MELMEREN.TextDocument {
	using MELMEREN.SourceCode;
	
	public interface IFoldingManager : ISynchronized
	{
		Document Document {
			get;
		}
		
		IMarkerSet Folds {
			get;
		}
		
		int FoldedLineCount {
			get;
		}
		
		AbstractMarker FindNearestFold(MELMEREN.SourceCode.TextCoordinates textCoords);
		
		AbstractMarker GetFoldAt(MELMEREN.SourceCode.TextCoordinates textCoords, out TextCoordinates foldedStart, out TextCoordinates foldedEnd);

		event TextReplaceEventHandler FoldedChanged;
	}
}
