// Stand-in for Crownwood DotNetMagic's Common.VisualStyle (the look of its controls).
// Only the styles the parts name; the stand-in draws every style the same plain way.
namespace Crownwood.DotNetMagic.Common
{
	/// <summary>
	/// The drawing style of a control.
	/// </summary>
	public enum VisualStyle
	{
		Office2003,
		Office2007Blue,
		IDE2005
	}
}
