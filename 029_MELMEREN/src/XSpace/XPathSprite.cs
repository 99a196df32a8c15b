using System;
using System.Drawing;
using Microsoft.DirectX;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// A broken line through the points in the order given.
	/// </summary>
	public class XPathSprite : XPrimitiveSprite
	{
		public XPathSprite(Vector3[] vertices, Color color)
			: base(new XPathPrimitive(vertices, GetLineMaterial(color)), GetLineMaterial(color))
		{
		}
	}
}
