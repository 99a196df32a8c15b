using System;
using System.ComponentModel.Design;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using System.Threading;
using MELMEREN.Toolkit;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// A path primitive is a dimensionless line primitive connecting the vertices in the order defined.
	/// Unlike the line primitive this primitive has vertex persistent with the primitive and can only be
	/// rendered with the same texture and material (if the primitive is to be drawn across multiple calls
	/// into the device then it must be drawn within the same render list).
	/// </summary>
	public class XPathPrimitive : XLinePrimitiveBase
	{
		public XPathPrimitive(Vector3[] vertices, XMaterial material)
			: base(vertices, material)
		{
		}
		
		public XPathPrimitive(XMaterial material)
			: this(null, material)
		{
		}
		
		public XPathPrimitive()
			: this(DefaultMaterial)
		{
		}

		protected override void Render(XRenderContext context)
		{
			if (!IsEmpty)
			{
				Device device;
				VertexBuffer buffer;
				// The buffer reference is captured once so the same object is released in the
				// finally block even if the vertexBuffer field changes meanwhile.
				Monitor.Enter(buffer = vertexBuffer);
				try
				{
					device = context.Device;
					device.VertexFormat = VertexFormats.Position;
					device.SetStreamSource(0, vertexBuffer, 0);
					try
					{
						context.NumberOfRenderedVertices += count;
						// A line strip of count vertices holds count-1 segments; the primitive
						// count passed here is count-1.
						device.DrawPrimitives(PrimitiveType.LineStrip, 0, count - 1);
					}
					catch (Exception f)
					{
						// The failure is reported to the screen and then rethrown, so callers
						// still see the exception.
						context.Screen.ReportDrawPrimitivesFailed(f, 1);
						throw;
					}
				}
				finally
				{
					Monitor.Exit(buffer);
				}
			}
		}
	}

	/// <summary>
	/// A line primitive is a dimensionless line primitive connecting two vertices. A numer of primitives
	/// may be drawn within a particular render list with no restriction on the vertex content, texture
	/// or material (note that a separate pair of vertices is required for each segment).
	/// </summary>
	public class XLinePrimitive : XLinePrimitiveBase
	{
		public XLinePrimitive(Vector3[] vertices, XMaterial material)
			: base(vertices, material)
		{
		}
		
		public XLinePrimitive(XMaterial material)
			: this(null, material)
		{
		}
		
		public XLinePrimitive()
			: this(DefaultMaterial)
		{
		}

		protected override void Render(XRenderContext context)
		{
			if (!IsEmpty)
			{
				Device device;
				VertexBuffer buffer;
				// Locking the buffer keeps its contents steady for the duration of the draw call.
				Monitor.Enter(buffer = vertexBuffer);
				try
				{
					device = context.Device;
					device.VertexFormat = VertexFormats.Position;
					device.SetStreamSource(0, vertexBuffer, 0);
					try
					{
						context.NumberOfRenderedVertices += count;
						// Each segment needs its own vertex pair, so the primitive count is
						// count/2; an odd trailing vertex is not drawn.
						device.DrawPrimitives(PrimitiveType.LineList, 0, count/2);
					}
					catch (Exception f)
					{
						context.Screen.ReportDrawPrimitivesFailed(f, 1);
						throw;
					}
				}
				finally
				{
					Monitor.Exit(buffer);
				}
			}
		}
	}
}
