/*
 * Fills the texture coordinates of a range in a Direct3D vertex buffer by one of several mapping
 * rules. XTextureMappingAlgorithm.MapTexture locks the range and can walk it once so a subclass
 * can gather data from the positions. It then walks the range again, asks the subclass for a (u,
 * v) per vertex and writes it into the chosen texture layer. Subclasses map by vertex order (cube,
 * polygon, billboard, custom list), by projection onto a plane spanned by two axes, or by
 * direction from the bounding-sphere center. XTextureMapping builds one shared instance of each
 * built-in rule in its static constructor.
 */
using System;
using System.ComponentModel;

using MELMEREN.XUtility;

using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

using MELMEREN.DirectX.Direct3D;

namespace MELMEREN.XSpace
{
	#region XTextureMapping

	[EditorBrowsable(EditorBrowsableState.Advanced)]
	sealed public class XTextureMapping
	{
		static IXTextureMappingAlgorithm cubeAlgorithm;
		static IXTextureMappingAlgorithm nullAlgorithm;
		static IXTextureMappingAlgorithm billboardAlgorithm;
		static IXTextureMappingAlgorithm sphereAlgorithm;
		static IXTextureMappingAlgorithm polygonAlgorithm;
		static IXTextureMappingAlgorithm axisXAlgorithm;
		static IXTextureMappingAlgorithm axisYAlgorithm;
		static IXTextureMappingAlgorithm axisZAlgorithm;

		private XTextureMapping()
		{
		}
		/// <summary>
		/// Each axis algorithm spans the plane perpendicular to its named axis; for AxisZ, tu = X
		/// and tv = -Y, so a point (x, y, z) maps before normalization to (x, -y).
		/// </summary>
		static XTextureMapping()
		{
			cubeAlgorithm = new XTextureMappingCubeAlgorithm();
			billboardAlgorithm = new XTextureMappingBillboardAlgorithm();
			sphereAlgorithm = new XTextureMappingSphericalAlgorithm();
			polygonAlgorithm = new XTextureMappingPolygonAlgorithm();
			axisXAlgorithm = new XTextureMappingPlaneAlgorithm(
				XSpaceUtility.AxisZ, XSpaceUtility.AxisMinusY);
			axisYAlgorithm = new XTextureMappingPlaneAlgorithm(
				XSpaceUtility.AxisX, XSpaceUtility.AxisMinusZ);
			axisZAlgorithm = new XTextureMappingPlaneAlgorithm(
				XSpaceUtility.AxisX, XSpaceUtility.AxisMinusY);
			nullAlgorithm = new XTextureMappingNullAlgorithm();
		}

		#region Properties

		public static IXTextureMappingAlgorithm NullAlgorithm
		{
			get { return nullAlgorithm; }
		}

		public static IXTextureMappingAlgorithm CubeAlgorithm
		{
			get { return cubeAlgorithm; }
		}

		public static IXTextureMappingAlgorithm BillboardAlgorithm
		{
			get { return billboardAlgorithm; }
		}

		public static IXTextureMappingAlgorithm SphericalAlgorithm
		{
			get { return sphereAlgorithm; }
		}

		public static IXTextureMappingAlgorithm PolygonAlgorithm
		{
			get { return polygonAlgorithm; }
		}

		public static IXTextureMappingAlgorithm AxisXAlgorithm
		{
			get { return axisXAlgorithm; }
		}

		public static IXTextureMappingAlgorithm AxisYAlgorithm
		{
			get { return axisYAlgorithm; }
		}

		public static IXTextureMappingAlgorithm AxisZAlgorithm
		{
			get { return axisZAlgorithm; }
		}

		#endregion

		#region Null algorithm

		/// <summary>
		/// Does nothing; it neither checks nor locks the buffer.
		/// </summary>
		class XTextureMappingNullAlgorithm : IXTextureMappingAlgorithm
		{
			#region IXTextureMappingAlgorithm Members

			public void MapTexture(VertexBuffer buffer, int vertexIndex, int vertexCount, int textureLayer)
			{
			}

			#endregion
		}
		#endregion
	}
	#endregion

	#region XTextureMappingAlgorithm

	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public abstract class XTextureMappingAlgorithm : IXTextureMappingAlgorithm
	{
		protected internal XTextureMappingAlgorithm()
		{
		}

		#region IXTextureMappingAlgorithm

		/// <summary>
		/// vertexIndex is the first vertex to map and vertexCount how many; subclasses receive
		/// vertexIndex as vertexOffset and a vectorId counted from 0 within the range.
		/// </summary>
		public void MapTexture(VertexBuffer buffer, int vertexIndex, int vertexCount, int textureLayer)
		{
			if (buffer == null) throw new ArgumentNullException("buffer");
			if (buffer.Disposed) throw new ObjectDisposedException("buffer");

			int vertexSize, texcoordOffset, positionOffset, normalOffset;
			VertexFormats fvf = buffer.Description.VertexFormat;
			
			lock(buffer)
			{
				#region prepare

				// Called before the format check, so it runs even when the format lacks positions
				// or the chosen texture coordinates.
				PrepareVertexBufferData(buffer, vertexIndex, vertexCount);
				XSpaceUtility.GetVertexFormatTextureCoordinateOffset(fvf, textureLayer,
					out vertexSize, out texcoordOffset);
				XSpaceUtility.GetVertexFormatSizeAndOffsets(fvf, out vertexSize, out positionOffset, out normalOffset);

				// A negative offset means the format has no such element; the method then returns
				// without locking the range or writing.
				if (texcoordOffset < 0 || positionOffset < 0) return;

				#endregion

				// Offsets and sizes are in bytes; the stream starts at the first vertex of the
				// range.
				GraphicsStream stm = buffer.Lock(vertexIndex * vertexSize,
					vertexCount * vertexSize, 0);

				#region prepare vertices

				// First pass: lets the subclass see every position before any coordinate is
				// written, which the plane algorithm needs for its bounds.
				if (ShouldPrepareVertices)
				{
					int n = vertexCount;
					int vertexId = vertexIndex;

					while (n-- > 0)
					{
						long vertexPosition = stm.Position;

						if (positionOffset > 0)
							stm.Seek(positionOffset, System.IO.SeekOrigin.Current);

						Vector3 vector = GraphicsStreamUtility.ReadVector3(stm);

						PrepareVertex(vertexIndex, vertexId - vertexIndex, vertexCount, vector);

						// Seeking from the vertex start by vertexSize keeps the stride right
						// however many bytes were read.
						stm.Seek(vertexPosition + vertexSize, System.IO.SeekOrigin.Begin);
						vertexId++;
					}
				}

				#endregion

				try
				{
					#region texture map algorithm

					// Rewinds to the start of the locked range for the second pass.
					stm.Seek(0, System.IO.SeekOrigin.Begin);

					int n = vertexCount;
					int vertexId = vertexIndex;

					while(n-- > 0)
					{
						long vertexPosition = stm.Position;

						if (positionOffset > 0)
							stm.Seek(positionOffset, System.IO.SeekOrigin.Current);

						Vector3 vector = GraphicsStreamUtility.ReadVector3(stm);
						// Coordinates are written in place at their offset within the same vertex.
						stm.Seek(vertexPosition + texcoordOffset, System.IO.SeekOrigin.Begin);

						Vector2 texcoord = MapTextureCoordinate(vertexIndex, vertexId - vertexIndex, vertexCount, vector);
						GraphicsStreamUtility.Write(stm, texcoord);

						stm.Seek(vertexPosition + vertexSize, System.IO.SeekOrigin.Begin);
						vertexId++;
					} 

					#endregion
				}
				finally
				{
					buffer.Unlock();
				}
			}
		}
		#endregion
		#region Virtual subroutines
		
		/// <summary>
		/// PrepareVertexBufferData runs once per MapTexture call; PrepareVertex runs once per
		/// vertex and only when ShouldPrepareVertices is true.
		/// </summary>
		protected virtual void PrepareVertex(int vertexOffset, int vertexIndex, int vertexCount, Vector3 vector)
		{
		}

		protected virtual bool ShouldPrepareVertices
		{
			get { return false; }
		}

		protected virtual void PrepareVertexBufferData(VertexBuffer buffer, int vertexOffset, int vertexCount)
		{
		}

		#endregion

		#region Abstract subroutines

		/// <summary>
		/// Returns the (u, v) for one vertex; vectorId is relative to vertexOffset and vectorCount
		/// is the range length.
		/// </summary>
		protected abstract Vector2 MapTextureCoordinate(
			int vertexOffset, int vectorId, int vectorCount, Vector3 position);

		#endregion
	}
	#endregion

	#region XTextureMappingCubeAlgorithm

	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public class XTextureMappingCubeAlgorithm : XTextureMappingAlgorithm
	{
		/// <summary>
		/// Filled by the first constructor call and shared by all instances: 24 entries, four
		/// corners for each of six faces, with u in thirds and v in halves of the texture.
		/// </summary>
		static Vector2[] vectors;

		protected internal XTextureMappingCubeAlgorithm()
		{
			if (vectors == null)
			{
				vectors = new Vector2[24];

				vectors[0].X = 0.33333334f;	vectors[0].Y = 1.0f;
				vectors[1].X = 0.00000000f;	vectors[1].Y = 1.0f;
				vectors[2].X = 0.00000000f;	vectors[2].Y = 0.5f;
				vectors[3].X = 0.33333334f;	vectors[3].Y = 0.5f;

				vectors[4].X = 0.33333334f;	vectors[4].Y = 0.5f;
				vectors[5].X = 0.33333334f;	vectors[5].Y = 0.0f;
				vectors[6].X = 0.66666668f;	vectors[6].Y = 0.0f;
				vectors[7].X = 0.66666668f;	vectors[7].Y = 0.5f;

				vectors[8].X = 0.66666668f;	vectors[8].Y = 0.5f;
				vectors[9].X = 1.00000000f;	vectors[9].Y = 0.5f;
				vectors[10].X = 1.00000000f;	vectors[10].Y = 1.0f;
				vectors[11].X = 0.66666668f;	vectors[11].Y = 1.0f;

				vectors[12].X = 0.00000000f; vectors[12].Y = 0.5f;
				vectors[13].X = 0.00000000f; vectors[13].Y = 0.0f;
				vectors[14].X = 0.33333334f; vectors[14].Y = 0.0f;
				vectors[15].X = 0.33333334f; vectors[15].Y = 0.5f;

				vectors[16].X = 1.00000000f; vectors[16].Y = 0.5f;
				vectors[17].X = 0.66666668f; vectors[17].Y = 0.5f;
				vectors[18].X = 0.66666668f; vectors[18].Y = 0.0f;
				vectors[19].X = 1.00000000f; vectors[19].Y = 0.0f;

				vectors[20].X = 0.33333334f; vectors[20].Y = 1.0f;
				vectors[21].X = 0.33333334f; vectors[21].Y = 0.5f;
				vectors[22].X = 0.66666668f; vectors[22].Y = 0.5f;
				vectors[23].X = 0.66666668f; vectors[23].Y = 1.0f;
			}
		}

		protected override Vector2 MapTextureCoordinate(int vertexOffset, int vectorId, int vectorCount, Vector3 position)
		{
			// Vertices index the table in order, wrapping every 24, so vectorId 25 gets
			// vectors[1].
			return vectors[vectorId % vectors.Length];
		}
	}
	#endregion

	#region XTextureMappingPolygonAlgorithm

	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public class XTextureMappingPolygonAlgorithm : XTextureMappingAlgorithm
	{
		/// <summary>
		/// The first four entries are the u rule and the last four the v rule, one per quarter of
		/// the perimeter: 0 gives 0, 1 gives 1, 2 ramps from 0 to 1, 3 ramps from 1 to 0.
		/// </summary>
		static readonly byte[] mapTable = {
			2,1,3,0,
			0,2,1,3,
		};

		protected internal XTextureMappingPolygonAlgorithm()
		{
		}

		protected override Vector2 MapTextureCoordinate(int vertexOffset, int vectorId, int vectorCount, Vector3 position)
		{
			// Vertex 0 is the center; the others walk the square's edge.
			if (vectorId == 0) 
				return new Vector2(0.5f,0.5f);

			// x is the fraction of the perimeter reached, below 1 because vectorId is at most
			// vectorCount - 1; q ends as the offset inside its quarter and index as the quarter.
			// With vectorCount 9 and vectorId 4: x = 0.375, index 1, q = 0.125, giving u = 1 and v
			// = 0.5.
			float u = 0.0f, v = 0.0f,x = (vectorId - 1) / (float)(vectorCount - 1);
			float q = x;
			int index = 0;
			while(q >= 0.25f) 
			{
				q -= 0.25f;
				index++;
			}

			byte uRule = mapTable[index];
			switch(uRule) 
			{
				case 1:
					u = 1.0f;
					break;
				case 2:
					u = q * 4;
					break;
				case 3:
					u = 1.0f - q * 4;
					break;
			}

			byte vRule = mapTable[index + 4];
			switch(vRule) 
			{
				case 1:
					v = 1.0f;
					break;
				case 2:
					v = q * 4;
					break;
				case 3:
					v = 1.0f - q * 4;
					break;
			}

			return new Vector2(u, v);
		}
	}
	#endregion

	#region XTextureMappingPlaneAlgorithm

	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public class XTextureMappingPlaneAlgorithm : XTextureMappingAlgorithm
	{
		Vector3 normal;
		Vector3 tv, tu;
		/// <summary>
		/// PrepareVertexBufferData resets min and max and the first pass fills them, so they hold
		/// only for the current MapTexture call.
		/// </summary>
		Vector2 min, max;

		public XTextureMappingPlaneAlgorithm(Vector3 u, Vector3 v)
		{
			// The normal is the normalized cross product of the axes; u and v are kept as given,
			// not normalized.
			normal = Vector3.Cross(u, v);
			normal.Normalize();

			tv = v;
			tu = u;
		}

		public Vector3 Normal
		{
			get { return normal; }
		}

		public Vector3 Tv
		{
			get { return tv; }
		}

		public Vector3 Tu
		{
			get { return tu; }
		}

		Vector2 ProjectToPlane(Vector3 vector)
		{
			// Moves the point along the normal by its normal component, then Solve writes the
			// result as a*tu + b*tv. For the three axis algorithms Solve ignores the normal's
			// component, so the result is the point's coordinates along tu and tv.
			float k = Vector3.Dot(vector, normal) / Vector3.LengthSq(normal);

			Vector3 projvec = vector + Vector3.Multiply(normal, k);
			float a, b;

			Solve(tu, tv, projvec, out a, out b);

			return new Vector2(a, b);
		}

		/// <summary>
		/// Returns component 0, 1 or 2 as X, Y or Z; any other value throws.
		/// </summary>
		static float GetC(int part, Vector3 vector)
		{
			switch(part)
			{
				case 0: return vector.X;
				case 1: return vector.Y;
				case 2: return vector.Z;
			}

			throw new InvalidOperationException();
		}

		/// <summary>
		/// Finds a and b with planePoint = a*tu + b*tv, one component at a time. An axis where only
		/// one of tu and tv is nonzero gives that coefficient directly. Axes where both are zero
		/// are skipped. Axes where both are nonzero feed a 2x2 elimination, used only when neither
		/// coefficient was found directly. A coefficient still NaN at the end becomes 0.
		/// </summary>
		static void Solve(Vector3 tu, Vector3 tv, Vector3 planePoint, out float a, out float b)
		{
			bool[] vu = new bool[3];
			bool[] vv = new bool[3];
			bool[] vx = new bool[3];

			a = float.NaN;
			b = float.NaN;

			for(int n = 0; n < 3; ++n)
			{
				vu[n] = (GetC(n, tu) == 0.0f && GetC(n, tv) == 0);
				vv[n] = (GetC(n, tu) == 0.0f || GetC(n, tv) == 0);

				if (vu[n]) continue;

				if (vv[n])
				{
					if (GetC(n, tu) != 0) 
						a = GetC(n, planePoint) / GetC(n, tu);
					else b = GetC(n, planePoint) / GetC(n, tv);
				}
				else vx[n] = true;
			}
			if (float.IsNaN(a) && float.IsNaN(b))
			{
				int[] v = new int[2];
				int vcount = 0;

				for(int n = 0; n < 3; ++n)
				{
					if (vx[n])
						v[vcount++] = n;

					if (vcount == 2)
						break;
				}
				// The elimination needs two axes where both vectors are nonzero.
				if (vcount != 2)
					throw new InvalidOperationException();
					
				b = GetC(v[0],planePoint) * GetC(v[1],tu) - GetC(v[1],planePoint) * GetC(v[0],tu);
				// m is the determinant of the 2x2 system; when it is zero the two axes give no
				// independent equation, so b is set to 0 and a is read from the first axis.
				float m = GetC(v[0],tv) * GetC(v[1],tu) - GetC(v[1],tv) * GetC(v[0],tu);

				if (m == 0.0f) 
				{
					b = 0.0f;
					a = GetC(v[0],planePoint) /	GetC(v[0],tu);
				}
				else 
				{
					b /= m;
					a = (GetC(v[1], planePoint) - b * GetC(v[1], tv)) / GetC(v[1],tu);
				}
			}
			if (float.IsNaN(a))
				a = 0;
			if (float.IsNaN(b))
				b = 0;
		}

		protected override void PrepareVertexBufferData(VertexBuffer buffer, int vertexOffset, int vertexCount)
		{
			base.PrepareVertexBufferData (buffer, vertexOffset, vertexCount);
			min = new Vector2(float.MaxValue, float.MaxValue);
			max = new Vector2(float.MinValue, float.MinValue);
		}

		protected override void PrepareVertex(int vertexOffset, int vertexIndex, int vertexCount, Vector3 vector)
		{
			// Extends the bounds with this vertex's projected point.
			Vector2 p = ProjectToPlane(vector);

			min.X = Math.Min(p.X, min.X);
			min.Y = Math.Min(p.Y, min.Y);
			max.X = Math.Max(p.X, max.X);
			max.Y = Math.Max(p.Y, max.Y);
		}

		protected override bool ShouldPrepareVertices
		{
			get { return true; }
		}

		protected override Vector2 MapTextureCoordinate(
			int vertexOffset, int vectorId, int vectorCount, Vector3 position)
		{
			// Normalizes into [0, 1] across the range's bounding rectangle: if projected u spans
			// -2 to 2, a vertex at 1 gets (1 + 2) / 4 = 0.75; a flat extent maps to 0.
			Vector2 v = ProjectToPlane(position);
			v -= min;

			if (max.X == min.X)
				v.X = 0;
			else
				v.X = v.X / (max.X - min.X);

			if (max.Y == min.Y)
				v.Y = 0;
			else
				v.Y = v.Y / (max.Y - min.Y);

			return v;
		}
	}
	#endregion

	#region XTextureMappingBillboardAlgorithm

	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public class XTextureMappingBillboardAlgorithm : XTextureMappingAlgorithm
	{
		protected internal XTextureMappingBillboardAlgorithm()
		{
		}

		protected override Vector2 MapTextureCoordinate(int vertexOffset, int vectorId, int vectorCount, Vector3 position)
		{
			Vector2 texcoord;
			// Every four vertices get (0,0), (1,0), (0,1), (1,1) in turn.
			texcoord.X = (vectorId % 2);
			texcoord.Y = ((vectorId % 4 > 1) ? 1 : 0);
			return texcoord;
		}
	}
	#endregion

	#region XTextureMappingCustomAlgorithm

	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public class XTextureMappingCustomAlgorithm : XTextureMappingAlgorithm
	{
		Vector2[] texels;

		public XTextureMappingCustomAlgorithm(Vector2[] texels)
		{
			// An empty array also throws ArgumentNullException.
			if (texels == null || texels.Length == 0)
				throw new System.ArgumentNullException("texels");

			this.texels = texels;
		}

		public XTextureMappingCustomAlgorithm(float[] texels)
		{
			if (texels == null || texels.Length == 0)
				throw new System.ArgumentNullException("texels");

			// Pairs the floats into (u, v); an odd length leaves the last Y at 0, so {0.1, 0.2,
			// 0.3} gives (0.1, 0.2) and (0.3, 0).
			this.texels = new Vector2[(texels.Length + 1) / 2];
			for(int n = 0; n < this.texels.Length; ++n)
			{
				this.texels[n].X = texels[n * 2];
				if (n * 2 + 1 < texels.Length)
					this.texels[n].Y = texels[n * 2 + 1];
			}
		}

		protected override Vector2 MapTextureCoordinate(int vertexOffset, int vectorId, int vectorCount, Vector3 position)
		{
			// Indexed by absolute vertex number, so a range starting at vertex 5 with 4 texels
			// begins at texels[1].
			return texels[(vertexOffset +vectorId) % texels.Length];
		}
	}
	#endregion

	#region XTextureMappingSphericalAlgorithm

	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public class XTextureMappingSphericalAlgorithm : XTextureMappingAlgorithm
	{
		Vector3 meshCenter;
		readonly Vector3 north;
		readonly Vector3 equator;
		readonly Vector3 northEquatorCross;

		protected internal XTextureMappingSphericalAlgorithm()
		{
			north = new Vector3(0, 0, 1);					// Global north pole
			equator = new Vector3(0, 1, 0);					// Global reference vector
			northEquatorCross = Vector3.Cross(north, equator);
		}

		protected override void PrepareVertexBufferData(VertexBuffer buffer, int vertexOffset, int vertexCount)
		{
			if (buffer == null) throw new ArgumentNullException("buffer");
			if (buffer.Disposed) throw new ObjectDisposedException("buffer");

			lock(buffer)
			{
				VertexBufferDescription bufferDesc = buffer.Description;
				int size = Microsoft.DirectX.Direct3D.VertexInformation.GetFormatSize(bufferDesc.VertexFormat);

				// Lock(0, 0) locks the whole buffer read-only; the stream then moves to the range
				// start so only the range's vertices form the bounding sphere, whose center the
				// mapping pass uses.
				GraphicsStream graphicsStream = buffer.Lock(0, 0, LockFlags.ReadOnly);
				graphicsStream.Seek(vertexOffset * size, System.IO.SeekOrigin.Begin);

				Geometry.ComputeBoundingSphere(graphicsStream, vertexCount,
					buffer.Description.VertexFormat, out meshCenter);

				graphicsStream.Dispose();
				buffer.Unlock();
			}
		}

		protected override Vector2 MapTextureCoordinate(int vertexOffset, int vectorId, int vectorCount, Vector3 position)
		{
			// Maps by direction from the bounding-sphere center: V = acos(z)/π runs from 0 at +Z
			// to 1 at -Z, and U is the angle to +Y around Z, divided by 2π and mirrored to 1 - U
			// when x ≤ 0. Direction (1, 0, 0) gives V = 0.5, U = 0.25; (-1, 0, 0) gives U = 0.75.
			Vector3 meshVertex = Vector3.Normalize(position - meshCenter);

			Vector2 meshTextureUV;
			double meshVertexNorthCos = Math.Acos(meshVertex.Z);
			meshTextureUV.Y = (float)(meshVertexNorthCos / System.Math.PI);

			// At the poles the sine is 0, so U is fixed at 0.5 rather than dividing by it.
			if (meshVertex.Z == 1 || meshVertex.Z == -1)
			{
				meshTextureUV.X = 0.5f;
			}
			else
			{
				// The ratio is clamped to [-1, 1] so rounding cannot push Acos out of its domain.
				float temp = (float)(Math.Acos(Math.Max(Math.Min(meshVertex.Y / Math.Sin(meshVertexNorthCos), 1), -1))) / (2 * (float)System.Math.PI);
				meshTextureUV.X = meshVertex.X > 0 ? temp : 1 - temp;
			}

			return meshTextureUV;
		}
	}
	#endregion
}
