/*
 * Marker effect that supplies the color used for a wave line.
 */
namespace MELMEREN.TextDocument {
	using System.Drawing;
	
	public interface IMarkerEffectWaveLine : IMarkerEffect
	{
		Color WaveColor {
			get;
		}
	}
}
