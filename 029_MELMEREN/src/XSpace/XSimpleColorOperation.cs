/*
 * Operations for combining colors: replace, add, modulate or alpha blending.
 */
namespace MELMEREN.XSpace
{
	public enum XSimpleColorOperation
	{
		Replace,
		Add,
		Modulate,
		AlphaBlending
	}
}
