/*
 * Index over an owning marker set's markers, with a count, an indexer and a nearest-position
 * search that returns an int index.
 */
namespace MELMEREN.TextDocument {
	using MELMEREN.SourceCode;

	public interface IMarkerIndex
	{
		IMarkerSet Owner {
			get;
		}
		
		int Count {
			get;
		}
		
		int FindNearest(TextCoordinates textCoords, bool includeExact);
		
		AbstractMarker this[int index] {
			get;
		}
	}
}
