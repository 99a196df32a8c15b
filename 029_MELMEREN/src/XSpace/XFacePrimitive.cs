/*
 * Draws one filled triangle from the base class's vertex buffer. SetVertices takes a face's three
 * corners from a face array, and Render binds the buffer as position-only vertices and draws count
 * / 3 triangles while holding the buffer's monitor.
 */
using System;
using System.Threading;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// One triangle drawn filled, used to highlight a face of a mesh.
	/// </summary>
	public class XFacePrimitive : XLinePrimitiveBase
	{
		public XFacePrimitive(Vector3[] vertices, XMaterial material)
			: base(vertices, material)
		{
		}

		public XFacePrimitive()
			: this(null, DefaultMaterial)
		{
		}

		/// <summary>
		/// Takes the three corners of face <paramref name="faceIndex"/> of <paramref name="faces"/>.
		/// </summary>
		public void SetVertices(IXFaceArray faces, int faceIndex)
		{
			if (faces == null) throw new ArgumentNullException("faces");
			if (faceIndex < 0 || faceIndex >= faces.Count) throw new ArgumentOutOfRangeException("faceIndex");
			// The corners keep the face's order 0, 1, 2, so the triangle winds as the face does.
			SetVertices(new Vector3[] { faces[faceIndex, 0], faces[faceIndex, 1], faces[faceIndex, 2] });
		}

		protected override void Render(XRenderContext context)
		{
			Device device = context.Device;
			VertexBuffer buffer;
			// The field is read into a local once, so the same object is locked and later released
			// even if the field changes meanwhile.
			Monitor.Enter(buffer = vertexBuffer);
			try {
				device.VertexFormat = VertexFormats.Position;
				device.SetStreamSource(0, buffer, 0);
				// The counts are added before drawing, so they grow even when the draw fails;
				// three vertices give one face.
				context.NumberOfRenderedFaces += count / 3;
				context.NumberOfRenderedVertices += count;
				try {
					device.DrawPrimitives(PrimitiveType.TriangleList, 0, count / 3);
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
