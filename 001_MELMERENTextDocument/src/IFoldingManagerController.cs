/*
 * Adds a two-phase replacement hook: the object returned by Replacing is handed back to Replaced
 * along with the same start, end and new end.
 */
namespace MELMEREN.TextDocument {
	using MELMEREN.SourceCode;
	
	public interface IFoldingManagerController : IFoldingManager, ISynchronized
	{
		object Replacing(TextCoordinates start, TextCoordinates end, TextCoordinates newEnd);
		
		void Replaced(TextCoordinates start, TextCoordinates end, TextCoordinates newEnd, object firstPhaseData);
	}
}
