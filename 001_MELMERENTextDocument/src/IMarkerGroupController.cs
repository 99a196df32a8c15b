/*
 * Marker group side that receives text replacements as start, end and new end.
 */
namespace MELMEREN.TextDocument {
	using MELMEREN.SourceCode;

	public interface IMarkerGroupController : IMarkerGroup, ISynchronized
	{
		void Replace(TextCoordinates start, TextCoordinates end, TextCoordinates newEnd);
	}
}
