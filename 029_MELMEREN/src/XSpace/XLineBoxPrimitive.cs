using System;
using System.Threading;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// The twelve edges of a box drawn as lines. The box is given by its eight corners: the
	/// four of the bottom face in turn around it, then the four of the top face in the same
	/// turn (corner 4 + i above corner i).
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

			// Each face's ring of four edges, then the four edges joining the faces.
			Vector3[] lines = new Vector3[24];
			int n = 0;
			for (int i = 0; i < 4; i++) {
				lines[n++] = corners[i];
				lines[n++] = corners[(i + 1) % 4];
				lines[n++] = corners[4 + i];
				lines[n++] = corners[4 + (i + 1) % 4];
				lines[n++] = corners[i];
				lines[n++] = corners[4 + i];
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
			// GetVertex numbers corners by bits (X = 1, Y = 2, Z = 4); this walks them around the
			// bottom face and then the top face.
			int[] ring = { 0, 1, 5, 4, 2, 3, 7, 6 };
			Vector3[] corners = new Vector3[8];
			for (int i = 0; i < 8; i++)
				corners[i] = box.GetVertex(ring[i]);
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
