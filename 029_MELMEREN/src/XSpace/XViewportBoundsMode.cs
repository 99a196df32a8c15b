/*
 * How viewport bounds are expressed: as absolute values, as relative values, or as relative values
 * in percent.
 */
namespace MELMEREN.XSpace
{
	public enum XViewportBoundsMode
	{
		Absolute,
		Relative,
		RelativePercent
	}
}
