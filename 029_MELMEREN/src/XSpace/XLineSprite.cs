using System;
using System.Drawing;
using Microsoft.DirectX;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// Separate line segments: each pair of points is one line.
	/// </summary>
	public class XLineSprite : XPrimitiveSprite
	{
		public XLineSprite(Vector3[] vertices, Color color)
			: base(new XLinePrimitive(vertices, GetLineMaterial(color)), GetLineMaterial(color))
		{
		}
	}
}
