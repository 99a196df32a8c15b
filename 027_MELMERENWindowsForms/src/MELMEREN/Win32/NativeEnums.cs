/*
 * uint flag sets for drawing three-dimensional borders: outer and inner raised or sunken bits
 * combine into edges, and border flags pick sides, diagonals and drawing modifiers.
 */
using System;

namespace MELMEREN.Win32 {
    #region uint based
	/// <summary>
	/// A uint underlying type is not CLS-compliant, so both enums are marked as such.
	/// </summary>
	[CLSCompliant( false )]
	public enum Border3DStyles : uint {
		RaisedOuter = 0x0001,
		SunkenOuter = 0x0002,
		RaisedInner = 0x0004,
		SunkenInner = 0x0008,
		Outer = 0x0003,
		Inner = 0x000C,
		/// <summary>
		/// Combined edges: Raised = 0x1|0x4, Sunken = 0x2|0x8, Etched = SunkenOuter|RaisedInner
		/// (0x6), Bump = RaisedOuter|SunkenInner (0x9).
		/// </summary>
		Raised = 0x0005,
		Sunken = 0x000A,
		EdgeRaised = 0x0005,
		EdgeSunken = 0x000A,
		EdgeEtched = 0x0006,
		EdgeBump = 0x0009
	}
	[CLSCompliant( false )]
	public enum BorderFlags : uint {
		Left = 0x0001,
		Top = 0x0002,
		Right = 0x0004,
		Bottom = 0x0008,
		TopLeft = 0x0003,
		TopRight = 0x0006,
		BottomLeft = 0x0009,
		BottomRight = 0x000C,
		Rect = 0x000F,
		Diagonal = 0x0010,
		/// <summary>
		/// Diagonal ends add the diagonal bit to two sides; for example, 0x16 = Diagonal|Top|Right.
		/// </summary>
		DiagonalEndTopRight = 0x0016,
		DiagonalEndTopLeft = 0x0013,
		DiagonalEndBottomLeft = 0x0019,
		DiagonalEndBottomRight = 0x001C,
		Middle = 0x0800,
		Soft = 0x1000,
		Adjust = 0x2000,
		Flat = 0x4000,
		Mono = 0x8000
	}
    #endregion
}
