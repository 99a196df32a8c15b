/*
 * Base contract for marker effects, each of which carries an integer ZOrder.
 */
namespace MELMEREN.TextDocument {
	public interface IMarkerEffect
	{
		int ZOrder {
			get;
		}
	}
}
