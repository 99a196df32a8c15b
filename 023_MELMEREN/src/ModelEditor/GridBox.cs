/*
 * Builds a wireframe box for Direct3D: eight corner positions go into a managed vertex buffer, and
 * an index buffer built on first use joins them as a line list, with nine extra points and six
 * extra lines for each segment beyond the first. SetVertices sets Segments first, then Create
 * disposes both buffers and allocates a zeroed vertex buffer sized for that count, and only then
 * are the corners and grid points written. The index buffer is rebuilt through Indices the next
 * time Render reads it. The instance itself is SyncRoot, which guards these steps and is handed to
 * renderers as RenderLock.
 */
using System;
using System.Drawing;

using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

using MELMEREN;
using MELMEREN.XSpace;

namespace MELMEREN.ModelEditor
{
	public class GridBox : IXRenderableMaterial, IXRenderablePrimitive, ICloneable
	{
		#region vbuf, ibuf, vertices, material etc

		private XMaterial material;
		private VertexBuffer vertexBuffer;
		private IndexBuffer indexBuffer;
		/// <summary>
		/// True until SetVertices writes corners; while it is set, Render draws nothing and
		/// GetVertices returns null.
		/// </summary>
		private bool empty = true;
        private int segments = 1;
        /// <summary>
        /// Vertex count passed to the draw call: 8 plus 9 per extra segment, so 26 with Segments 3.
        /// </summary>
        private int numVertices;

        /// <summary>
        /// Clamped to 1..2000, so 5000 stores 2000 and 0 stores 1, and the getter also lifts any
        /// stored value below 1 to 1. Create and Indices size their buffers from it, so it must
        /// hold the new value before Create runs.
        /// </summary>
        public int Segments
        {
            get
            {
                if (segments < 1)
                    segments = 1;

                return segments;
            }
            set
            {
                if (value < 1)
                    segments = 1;
                else if (value > 2000)
                    segments = 2000;
                else
                    segments = value;
            }
        }

		// Default material definitiion
		static private XMaterial defaultMaterial = null;

		static public XMaterial DefaultMaterial
		{
			get
			{
				// Locking on the type makes concurrent first reads build a single material, which
				// every GridBox from the parameterless constructor then shares.
				lock (typeof (GridBox))
				{
					if (defaultMaterial == null)
					{
						defaultMaterial = new XMaterial ("<GridBox default>");
                        defaultMaterial.EmissiveColor = Color.YellowGreen;
					}
					return defaultMaterial;
				}
			}
		}

		/// <summary>
		/// In this class only its Length (18) is read: Indices uses it to size the index buffer and
		/// Render uses it to count lines.
		/// </summary>
		protected static readonly short[] indices = new short[]
		{
			0, 1, 4,
			5, 7, 6,

			0, 4, 1,
			5, 3, 7,

			0, 3, 4,
			7, 5, 6,
		};

		protected IndexBuffer Indices
		{
			get
			{
				lock (typeof (GridBox))
				{
					if (indexBuffer == null)
					{
						// Built on first use after Create cleared it, so its size follows the
						// current Segments: 18 plus 12 per extra segment, which is 42 entries for
						// Segments 3. Unlock sits in finally so the buffer is released even if a
						// write throws.
						indexBuffer = new IndexBuffer (typeof (short), indices.Length + (Segments - 1)*12, XSpace.XSpace.DefaultScreen.Device, 
                            Usage.None, Pool.Managed);
                        short[] attributes = (short[]) indexBuffer.Lock (0, LockFlags.None);
						try
						{
							// Six corner-to-corner lines as index pairs: (1,0), (6,7), (0,4),
							// (3,7), (0,3) and (4,7).
							attributes[0] = 1;
							attributes[1] = 0;
							attributes[2] = 6;
	
							attributes[3] = 7;
							attributes[4] = 0;
							attributes[5] = 4;
	
							attributes[6] = 3;
							attributes[7] = 7;
							attributes[8] = 0;
	
							attributes[9] = 3;
							attributes[10]= 4;
							attributes[11]= 7;
                            
                            if (Segments > 1)
                            {
                                for (int i = 0; i < Segments-1; i++)
                                {
                                    // Segment i starts its twelve indices at 12*(i+1) and its nine
                                    // vertices at 8+9*i, matching the layout SetVertices writes.
                                    // The six pairs link points 0-1-2, 3-4-5 and 6-7-8 of that
                                    // group as three two-line chains; for Segments 3, i=1 fills
                                    // entries 24..35 over vertices 17..25.
                                    int ppLength = (i+1)*12;

                                    int baseVertIdx = 8+i*9;
                                    attributes[ppLength] = (short) baseVertIdx;
                                    attributes[ppLength+1] = (short) (baseVertIdx+1);
    
                                    attributes[ppLength+2] = (short) (baseVertIdx+1);
                                    attributes[ppLength+3] = (short) (baseVertIdx+2);
    
                                    attributes[ppLength+4] = (short) (baseVertIdx+3);
                                    attributes[ppLength+5] = (short) (baseVertIdx+4);
    
                                    attributes[ppLength+6] = (short) (baseVertIdx+4);
                                    attributes[ppLength+7] = (short) (baseVertIdx+5);
    
                                    attributes[ppLength+8] = (short) (baseVertIdx+6);
                                    attributes[ppLength+9] = (short) (baseVertIdx+7);
    
                                    attributes[ppLength+10]= (short) (baseVertIdx+7);
                                    attributes[ppLength+11]= (short) (baseVertIdx+8);


                                }
                            }
						}
						finally
						{
							indexBuffer.Unlock ();
						}
					}
					return indexBuffer;
				}
			}
		}

		protected void Create ()
		{
			// Nulling the index buffer after disposing it makes Indices rebuild it for the new
			// segment count on next use.
			if (indexBuffer != null)
			{
				indexBuffer.Dispose ();
				indexBuffer = null;
			}

			if (vertexBuffer != null)
				vertexBuffer.Dispose ();

			// Sized 8 + 9*(Segments-1), so Segments must already hold the new value. The zeroing
			// below leaves every position at the origin until SetVertices writes them.
			vertexBuffer = new VertexBuffer (
				typeof (CustomVertex.PositionOnly),
				8 + (Segments-1) * 9,
				XSpace.XSpace.DefaultScreen.Device, 
				Usage.None, 
				CustomVertex.PositionOnly.Format,
				Pool.Managed);

			CustomVertex.PositionOnly[] buffer = 
				(CustomVertex.PositionOnly[]) vertexBuffer.Lock (0, LockFlags.None);
			try
			{
				Array.Clear (buffer, 0, buffer.Length);
			}
			finally
			{
				vertexBuffer.Unlock ();
			}
		}

		#endregion

        
        #region Constructors
		public GridBox(Vector3[] vertices, XMaterial material, int segments)
		{
			// Create runs first so the instance has a vertex buffer even when vertices is null and
			// the box stays empty.
			Create ();
			this.material = material;
			if (vertices != null)
				SetVertices (vertices, segments);
		}
		public GridBox(Vector3[] vertices, XMaterial material)
            : this (vertices, material, 1)
		{
		}

		public GridBox(XMaterial material) : this (null, material)
		{
		}

		public GridBox () : this (DefaultMaterial)
		{
		}
        #endregion       
        
		public object SyncRoot 
		{
			get { return this; }
		}

		public void SetVertices(Vector3[] vertices, int segments)
		{
			lock (SyncRoot)
			{
                // Set before Create, because Create sizes the vertex buffer from Segments.
                Segments = segments;
				Create ();
				if (vertices == null)
				{
					empty = true;
					return;
				}

				// Exactly eight corners are required; the grid math below reads corners 0, 1, 3,
				// 4, 5, 6 and 7.
				if (vertices.Length != 8)
					throw new ArgumentOutOfRangeException ("vertices", vertices, "Box must be at of 8 vertices");

				lock (this)
				{
					CustomVertex.PositionOnly[] buffer = 
						(CustomVertex.PositionOnly[]) vertexBuffer.Lock (0, LockFlags.None);
					try
					{
						for (int i = 0; i < 8; ++i)
							buffer[i].Position = vertices[i];
                        
                        numVertices = 8;
                        if (Segments > 1)
                        {
                            // Per-segment steps come from corner spans: X from corner 0 to 3, Y
                            // from corner 4 to 0, Z from corner 1 to 0. With corner 0 at X=0,
                            // corner 3 at X=6 and Segments 3, x_len is 2, and segments 0 and 1
                            // place points at offsets 2 and 4.
                            float x_len = (vertices[3].X - vertices[0].X) / Segments;
                            float y_len = (vertices[0].Y - vertices[4].Y) / Segments;
                            float z_len = (vertices[0].Z - vertices[1].Z) / Segments;
                            for (int seg = 0; seg < Segments-1; seg++)
                            {                                
                                // Each extra segment writes nine points: three shifted along X
                                // from corners 0, 4 and 5, three along Y from corners 5, 4 and 7,
                                // and three along Z from corners 1, 5 and 6.
                                int n = seg*9 + 8;

                                float offset =  x_len * (seg+1);
                                buffer[n].Position = 
                                    new Vector3(vertices[0].X + offset, vertices[0].Y, vertices[0].Z);
                                buffer[n+1].Position =
                                    new Vector3(vertices[4].X + offset, vertices[4].Y, vertices[4].Z);
                                buffer[n+2].Position =
                                    new Vector3(vertices[5].X + offset, vertices[5].Y, vertices[5].Z);

                                offset = y_len * (seg+1);
                                buffer[n+3].Position =
                                    new Vector3(vertices[5].X, vertices[5].Y + offset, vertices[5].Z);
                                buffer[n+4].Position =
                                    new Vector3(vertices[4].X, vertices[4].Y + offset, vertices[4].Z);
                                buffer[n+5].Position =
                                    new Vector3(vertices[7].X, vertices[7].Y + offset, vertices[7].Z);

                                offset = z_len * (seg+1);
                                buffer[n+6].Position =
                                    new Vector3(vertices[1].X, vertices[1].Y, vertices[1].Z + offset);
                                buffer[n+7].Position =
                                    new Vector3(vertices[5].X, vertices[5].Y, vertices[5].Z + offset);
                                buffer[n+8].Position =
                                    new Vector3(vertices[6].X, vertices[6].Y, vertices[6].Z + offset);

                                numVertices += 9;
                            }
                        }

					}
					finally
					{
						vertexBuffer.Unlock ();
					}
					// Set only after every position is written and the buffer is unlocked.
					empty = false;
				}
			}
		}

		public void SetVertices(Vector3[] vertices)
		{
			SetVertices (vertices, Segments);
		}

		public void SetVertices(XAxisAlignedBox box, int segments)
		{
			lock (SyncRoot)
			{
                // Passes the eight corners to the array overload, which sizes the buffers for
                // the segment count and writes the grid vertices.
				Vector3[] vertices = null;

				if (!box.IsEmpty)
				{
					vertices = new Vector3[8];
					for (int i = 0; i < 8; ++i)
						vertices[i] = box.GetVertex (i);
				}
				SetVertices (vertices, segments);
			}
		}

		public void SetVertices(XAxisAlignedBox box)
		{
			SetVertices (box, Segments);
		}

		// Gets a copy of vertices of box
		public Vector3[] GetVertices ()
		{
			lock (SyncRoot)
			{
				if (!empty)
				{
					CustomVertex.PositionOnly[] buffer = 
						(CustomVertex.PositionOnly[]) vertexBuffer.Lock (0, LockFlags.None);
					// Only the eight corners are read back, not the grid points; SetVertices
					// regenerates those from the corners.
					Vector3[] vertices = new Vector3[8];
					try
					{
						for (int i = 0; i < 8; ++i)
							vertices[i] = buffer[i].Position;
					}
					finally
					{
						vertexBuffer.Unlock ();
					}
					return vertices;
				}
				else
					return null;
			}
		}

		#region IXRenderableMaterial Members

		XMaterial IXRenderableMaterial.GetMaterial ()
		{
			return Material;
		}

		#endregion
		#region IXRenderablePrimitive Members

		void IXRenderablePrimitive.Render (XRenderContext context)
		{
			if (!empty)
			{
				Device device = context.Device;
				device.VertexFormat = CustomVertex.PositionOnly.Format;
				device.SetStreamSource (0, vertexBuffer, 0);
				// Reading Indices here builds the index buffer if Create discarded it.
				device.Indices = Indices;
				// The line count is 9 plus 6 per extra segment, at two indices per line: Segments
				// 3 gives 21 lines over 42 indices and 26 vertices.
				device.DrawIndexedPrimitives (PrimitiveType.LineList, 0, 0, numVertices, 0, indices.Length/2 + (segments-1)*6);
			}
		}

		/// <summary>
		/// Exposes the same object that SetVertices and Clone lock on, so renderers can hold it
		/// while drawing.
		/// </summary>
		object IXRenderablePrimitive.RenderLock
		{
			get { return SyncRoot; }
		}


		#endregion
		#region Properties

		public XMaterial Material
		{
			get
			{
				return material;
			}
			set
			{
				lock (SyncRoot)
				{
					material = value;
				}
			}
		}

		public bool IsEmpty
		{
			get
			{
				return empty;
			}
			set
			{
				lock (SyncRoot)
				{
					empty = value;
				}
			}
		}

		#endregion
		#region Cloning

		public object Clone()
		{
			lock (SyncRoot)
			{
				// MemberwiseClone copies the buffer references, so nulling them keeps the copy's
				// Create from disposing the original's buffers. SetVertices then allocates fresh
				// buffers from the source corners with the same segment count, and an empty source
				// yields null corners and an empty copy.
				GridBox copy = (GridBox) this.MemberwiseClone ();
				copy.vertexBuffer = null;
				copy.indexBuffer = null;
				copy.SetVertices (this.GetVertices (), segments);
				return copy;
			}
		}

		#endregion

	}
}
