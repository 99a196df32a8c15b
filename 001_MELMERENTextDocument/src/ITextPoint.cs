/*
 * Lockable tracked position that exposes its coordinates, with events for coordinate changes and
 * for other information changes.
 */
namespace MELMEREN.TextDocument {
	using MELMEREN.SourceCode;
	
	public interface ITextPoint : ISynchronized
	{		
		TextCoordinates Coordinates {
			get;
		}
		
		event TextPointCoordinatesEventHandler CoordinatesChanging;
		
		event TextPointCoordinatesEventHandler CoordinatesChanged;
		
		event TextPointChangeEventHandler InformationChanged;
	}
}
