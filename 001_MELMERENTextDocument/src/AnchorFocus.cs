/*
 * Two-value choice between the beginning and the end, used as an anchor focus.
 */
namespace MELMEREN.TextDocument {
	public enum AnchorFocus {
		Beginning,
		End
	}
}
