/*
 * Marker effect that supplies its own text color configuration.
 */
namespace MELMEREN.TextDocument {
	public interface IMarkerEffectColorOverride : IMarkerEffect
	{
		TextColorConfiguration Configuration {
			get;
		}
	}
}
