using System;
using System.Drawing;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// Base of the primitives drawn from a list of plain positions (lines, paths, outlines):
	/// it keeps the positions, copies them into a vertex buffer of the screen it is first drawn
	/// on, and leaves the drawing call to the derived class.
	/// </summary>
	public abstract class XLinePrimitiveBase : IXRenderablePrimitive, IDisposable, ICloneable
	{
		private static XMaterial defaultMaterial;

		/// <summary>
		/// White unlit material drawn from both sides, shared by primitives made without one.
		/// </summary>
		public static XMaterial DefaultMaterial
		{
			get
			{
				if (defaultMaterial == null)
					defaultMaterial = XMaterialSprite.GetSimpleMaterial(Color.White, false, false);
				return defaultMaterial;
			}
		}

		private Vector3[] vertices;
		private XMaterial material;
		private bool isEmpty = true;
		private bool bufferValid;
		/// <summary>The positions on the device; null until first drawn.</summary>
		protected internal VertexBuffer vertexBuffer;
		/// <summary>Number of positions in <see cref="vertexBuffer"/>.</summary>
		protected internal int count;

		protected XLinePrimitiveBase(Vector3[] vertices, XMaterial material)
		{
			this.material = material;
			if (vertices != null)
				SetVertices(vertices);
		}

		/// <summary>
		/// The material the primitive is drawn with.
		/// </summary>
		public XMaterial Material
		{
			get { return material; }
			set { material = value; }
		}

		/// <summary>
		/// True when nothing is drawn: no positions were set, or the primitive was emptied.
		/// </summary>
		public bool IsEmpty
		{
			get { return isEmpty || vertices == null || vertices.Length == 0; }
			set { isEmpty = value; }
		}

		/// <summary>
		/// The positions the primitive is drawn from (a copy).
		/// </summary>
		public Vector3[] GetVertices()
		{
			lock (RenderLock) {
				return vertices == null ? new Vector3[0] : (Vector3[])vertices.Clone();
			}
		}

		/// <summary>
		/// Replaces the positions; the primitive is no longer empty.
		/// </summary>
		public virtual void SetVertices(Vector3[] vertices)
		{
			if (vertices == null) throw new ArgumentNullException("vertices");
			lock (RenderLock) {
				this.vertices = (Vector3[])vertices.Clone();
				bufferValid = false;
				isEmpty = false;
			}
		}

		public object RenderLock
		{
			get { return this; }
		}

		/// <summary>
		/// Draws <see cref="count"/> positions of <see cref="vertexBuffer"/>.
		/// </summary>
		protected abstract void Render(XRenderContext context);

		void IXRenderablePrimitive.Render(XRenderContext context)
		{
			lock (RenderLock) {
				if (IsEmpty) return;
				if (!bufferValid || vertexBuffer == null || vertexBuffer.Disposed) {
					if (vertexBuffer != null)
						vertexBuffer.Dispose();
					vertexBuffer = XSpace.CreateVertexBuffer(context.Screen, typeof(Vector3), vertices.Length, VertexFormats.Position, Pool.Managed);
					GraphicsStream stream = vertexBuffer.Lock(0, 0, LockFlags.None);
					try {
						foreach (Vector3 v in vertices)
							GraphicsStreamUtility.Write(stream, v);
					} finally {
						vertexBuffer.Unlock();
					}
					count = vertices.Length;
					bufferValid = true;
				}
				Render(context);
			}
		}

		/// <summary>
		/// A primitive of the same kind with the same positions and material, and its own buffer.
		/// </summary>
		public virtual object Clone()
		{
			lock (RenderLock) {
				XLinePrimitiveBase clone = (XLinePrimitiveBase)MemberwiseClone();
				clone.vertexBuffer = null;
				clone.bufferValid = false;
				return clone;
			}
		}

		public void Dispose()
		{
			lock (RenderLock) {
				if (vertexBuffer != null) {
					vertexBuffer.Dispose();
					vertexBuffer = null;
				}
				bufferValid = false;
			}
		}
	}
}
