using System;
using System.Threading;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// The twelve edges of a box drawn as lines. The box is given by its eight corners, corner
	/// i taking the maximum on X when bit 0 of i is set, on Y for bit 1 and on Z for bit 2 (the
	/// order of <see cref="IXBoxVertices.GetVertex"/>).
	/// </summary>
	public class XLineBoxPrimitive : XLinePrimitiveBase
	{
		public XLineBoxPrimitive(Vector3[] corners, XMaterial material)
			: base(null, material)
		{
			if (corners != null)
				SetVertices(corners);
		}

		public XLineBoxPrimitive()
			: this(null, DefaultMaterial)
		{
		}

		/// <summary>
		/// Sets the box from its eight corners.
		/// </summary>
		public override void SetVertices(Vector3[] corners)
		{
			if (corners == null) throw new ArgumentNullException("corners");
			if (corners.Length != 8) throw new ArgumentException(null, "corners");

			// Each edge joins a corner to the one differing in a single axis bit.
			Vector3[] lines = new Vector3[24];
			int n = 0;
			for (int bit = 1; bit <= 4; bit <<= 1) {
				for (int i = 0; i < 8; i++) {
					if ((i & bit) != 0) continue;
					lines[n++] = corners[i];
					lines[n++] = corners[i | bit];
				}
			}
			base.SetVertices(lines);
		}

		/// <summary>
		/// Sets the box from <paramref name="box"/>; an empty box empties the primitive.
		/// </summary>
		public void SetVertices(IXBoxVertices box)
		{
			if (box == null) throw new ArgumentNullException("box");
			if (box.IsEmpty) {
				IsEmpty = true;
				return;
			}
			Vector3[] corners = new Vector3[8];
			for (int i = 0; i < 8; i++)
				corners[i] = box.GetVertex(i);
			SetVertices(corners);
		}

		protected override void Render(XRenderContext context)
		{
			Device device = context.Device;
			VertexBuffer buffer;
			Monitor.Enter(buffer = vertexBuffer);
			try {
				device.VertexFormat = VertexFormats.Position;
				device.SetStreamSource(0, buffer, 0);
				context.NumberOfRenderedVertices += count;
				try {
					device.DrawPrimitives(PrimitiveType.LineList, 0, count / 2);
				} catch (Exception f) {
					context.Screen.ReportDrawPrimitivesFailed(f, 1);
					throw;
				}
			} finally {
				Monitor.Exit(buffer);
			}
		}
	}
}
