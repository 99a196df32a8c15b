using System;
using System.Drawing;
using Microsoft.DirectX;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// The outline of a box: its twelve edges as lines, from its eight corners (the bottom
	/// face's four in turn, then the top face's four above them).
	/// </summary>
	public class XLineBoxSprite : XPrimitiveSprite
	{
		public XLineBoxSprite(Vector3[] corners, Color color)
			: base(new XLineBoxPrimitive(corners, GetLineMaterial(color)), GetLineMaterial(color))
		{
		}
	}
}
