/*
 * Two-value tag, Begin or End, for massive-change notifications.
 */
namespace MELMEREN.TextDocument {
	public enum MassiveChangesEvent {
		Begin,
		End
	}
}
