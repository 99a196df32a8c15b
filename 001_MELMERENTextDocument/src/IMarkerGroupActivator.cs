/*
 * Marker group that activates and deactivates markers and raises auto-remove requests.
 */
namespace MELMEREN.TextDocument {
	public interface IMarkerGroupActivator : IMarkerGroup, ISynchronized
	{
		void Activate(AbstractMarker marker);
		
		void Deactivate(AbstractMarker marker);
		
		event MarkerChangeEventHandler AutoRemoveRequest;
	}
}
