/*
 * Marker effect that supplies tooltip text through a string property.
 */
namespace MELMEREN.TextDocument {
	public interface IMarkerEffectToolTip : IMarkerEffect
	{
		string ToolTip {
			get;
		}
	}
}
