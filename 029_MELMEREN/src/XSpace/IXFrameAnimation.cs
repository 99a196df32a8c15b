/*
 * Frame animation contract with a read-only FrameCount and a current Frame that callers can read
 * and set.
 */
namespace MELMEREN.XSpace
{
	public interface IXFrameAnimation
	{
		int FrameCount {get;}
		int Frame {get; set;}
	}
}
