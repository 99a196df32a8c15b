using System;
namespace MELMEREN.XSpace
{
	/// <summary>
	/// Each axis uses two bits: min, max, or both meaning center, for example XCenter is 0x3.
	/// </summary>
	[Flags]
	public enum XRelativePoint
	{

		/// <summary> Minimal and maximal point.
		/// In the middle of e.g. a picture goes from min (bottom left) to max (top right).
		/// </summary>
		XMin = 0x1,
		XMax = 0x2,
		/// <summary>
		/// Center equals the mask, so a masked value of XMask means center on that axis.
		/// </summary>
		XCenter = XMin|XMax,
		XMask = XMin|XMax,


		/// <summary> Minimal and maximal point.
		/// In the middle of e.g. a picture goes from min (bottom left) to max (top right).
		/// </summary>
		YMin = 0x10,
		YMax = 0x20,
		/// <summary>
		/// Y bits sit at 0x10 and 0x20 so the three axes never overlap.
		/// </summary>
		YCenter = YMin|YMax,
		YMask = YMin|YMax,


		/// <summary> Minimal and maximal point.
		/// In the middle of e.g. a picture goes from min (bottom left) to max (top right).
		/// </summary>
		ZMin = 0x100,
		ZMax = 0x200,
		/// <summary>
		/// Z bits sit at 0x100 and 0x200; Center overall is 0x333.
		/// </summary>
		ZCenter = ZMin|ZMax,
		ZMask = ZMin|ZMax,


		/// <summary> Minimal point of vector addition <c>(XMin + YMin + ZMin)</c>.
		/// In the middle of e.g. a picture goes from min (bottom left) to max (top right).
		/// </summary>
		Min = XMin|YMin|ZMin,

		/// <summary> Maximal point of vector addition <c>(XMax + YMax + ZMax)</c>.
		/// </summary>
		Max = XMax|YMax|ZMax,

		/// <summary> Center point <c>(XCenter + YCenter + ZCenter)</c>.
		/// </summary>
		Center = XCenter|YCenter|ZCenter,


		/// <summary> X min, Y center, Z center (just x point).</summary>
		XMinCenter = XMin|YCenter|ZCenter,

		/// <summary> X max, Y center, Z center (just x point, used e.g. for left to right writing).</summary>
		XMaxCenter = XMax|YCenter|ZCenter,

		/// <summary> Y min, X center, Z center (just y point).</summary>
		YMinCenter = YMin|XCenter|ZCenter,

		/// <summary> Y max, X center, Z center (just y point).</summary>
		YMaxCenter = YMax|XCenter|ZCenter,

		/// <summary> Z min, X center, Y center (just z point).</summary>
		ZMinCenter = ZMin|XCenter|YCenter,

		/// <summary> Z max, X center, Y center (just z point).</summary>
		ZMaxCenter = ZMax|XCenter|YCenter,

		/// <summary> The far side along Z (Z max), the other axes centred.</summary>
		North = ZMax,

		/// <summary> The bottom (Y min), the other axes centred.</summary>
		Bottom = YMin,

		/// <summary> X min, Y max, Z min: the upper left corner of the front side.</summary>
		UpperLeftFront = XMin|YMax|ZMin
	}
}
