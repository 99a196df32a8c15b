/*
 * Tool tip kinds; BallonToolTip and Balloon alias Ballon (1), so Image becomes 2.
 */
namespace MELMEREN.Windows.Forms
{
	public enum ToolTipType
	{
		Standart,
		Ballon,
		BallonToolTip = Ballon,
		Balloon = Ballon,
		Image
	}
}
