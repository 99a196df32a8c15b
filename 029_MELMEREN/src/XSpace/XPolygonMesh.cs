using System;
using System.Collections;
using System.ComponentModel;

using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

using MELMEREN;
using MELMEREN.XUtility;


namespace MELMEREN.XSpace
{
	/// <summary>
	/// A 3D mesh representing a convex or concave polygon
	/// </summary>
	[Serializable]
	public class XPolygonMesh : XMaterialMesh
	{
		/// <summary>
		/// Creates a new XPolygonMesh with the default material
		/// </summary>
		/// <param name="length">The length of the polygon</param>
		/// <param name="sides">The sides of the polygon</param>
		public XPolygonMesh( float length, int sides )
			: this( length, sides, XMaterial.Default )
		{
		}
		/// <summary>
		/// Creates a new XpolygonMesh with the specified material
		/// </summary>
		/// <param name="length">The length of the polygon</param>
		/// <param name="sides">The number of sides of the polygon</param>
		/// <param name="material">The material for the sprite</param>
		public XPolygonMesh( float length, int sides, XMaterial material )
			: base( Mesh.Polygon(XSpace.DefaultScreen.Device , length, sides ), material , 1  )
		{

			// Unlike the box, the flat polygon allows progressive mesh reduction.
			UsingProgressiveMesh = true ;
			// Normals are set right after construction so every vertex faces -Z.
			ComputeNormals();
		}

		/// <summary>
		/// Creates an extruded polygon mesh with a specified height, width and depth of
		/// the polygon and a bevled edge
		/// </summary>
		/// <param name="height">Height of the extruded component</param>
		/// <param name="bevelX">Horizontal size of the bevling</param>
		/// <param name="bevelZ">Depth size of the bevling</param>
		/// <param name="material">The material of the mesh</param>
		/// <param name="points">A series of points that specify the polygon</param>
		public XPolygonMesh( float height, float bevelX, float bevelZ, XMaterial material, params float[] points )
			: base( CreateMesh( height, bevelX, bevelZ, points ), material, 1 )
		{
		}
		/// <summary>
		/// Creates an extruded polygon mesh with a specified height, width and depth of
		/// the polygon and a bevled edge with the default material
		/// </summary>
		/// <param name="height">Height of the extruded component</param>
		/// <param name="bevelX">Horizontal size of the bevling</param>
		/// <param name="bevelZ">Depth size of the bevling</param>
		/// <param name="points">A series of points that specify the polygon</param>
		public XPolygonMesh( float height, float bevelX, float bevelZ, params float[] points  )
			: this( height, bevelX, bevelZ, XMaterial.Default, points )
		{
		}
		/// <summary>
		/// Creates an extruded polygon mesh with a specified height, width and depth of
		/// the polygon and a bevled edge
		/// </summary>
		/// <param name="height">Height of the extruded component</param>
		/// <param name="bevelX">Horizontal size of the bevling</param>
		/// <param name="bevelZ">Depth size of the bevling</param>
		/// <param name="material">The material of the mesh</param>
		/// <param name="points">A collection that specify the polygon</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public XPolygonMesh( float height, float bevelX, float bevelZ, 
			XMaterial material, System.Collections.ICollection points
			)
			: base( CreateMesh( height, bevelX, bevelZ, points ), material, 1 )
		{
		}
		/// <summary>
		/// Creates an extruded polygon mesh with a specified height, width and depth of
		/// the polygon and a bevled edge with the default material
		/// </summary>
		/// <param name="height">Height of the extruded component</param>
		/// <param name="bevelX">Horizontal size of the bevling</param>
		/// <param name="bevelZ">Depth size of the bevling</param>
		/// <param name="points">A collection that specify the polygon</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public XPolygonMesh( float height, float bevelX, float bevelZ, 
			System.Collections.ICollection points
			)
			: this( height, bevelX, bevelZ, XMaterial.Default , points )
		{
		}
		/////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Creates a mesh that is the result of extruding
		/// a polygon given as a collection of coordinates
		/// </summary>
		/// <param name="height">Height of the extruded component</param>
		/// <param name="bevelX">Horizontal size of the bevling</param>
		/// <param name="bevelY">Depth size of the bevling</param>
		/// <param name="points">A collection that specify the polygon</param>
		/// <returns>The created mesh</returns>
		private static Mesh CreateMesh( float height,
			float bevelX, float bevelY, System.Collections.ICollection points )
		{
			if ( points == null )
			{
				throw new ArgumentNullException("points");
			}
			// The collection is copied into a float array so both overloads check and build the
			// same way.
			float[] temp = (float[])
				XCollectionUtility.ToArray( points, typeof(float) );
			return CreateMesh( height, bevelX, bevelY, temp );
		}


		/// <summary>
		/// Creates a mesh that is the result of extruding
		/// a polygon given as a series of coordinates
		/// </summary>
		/// <param name="height">Height of the extruded component</param>
		/// <param name="bevelX">Horizontal size of the bevling</param>
		/// <param name="bevelY">Depth size of the bevling</param>
		/// <param name="points">A series of points that specify the polygon</param>
		/// <returns>The created mesh</returns>
		private unsafe static Mesh CreateMesh( float height,
			float bevelX,
			float bevelY,
			float[] points )
		{
			if ( points == null )
			{
				throw new ArgumentNullException("points");
			}
			// Points come as X,Z pairs, so an odd count is rejected.
			if ( (points.Length % 2 )!= 0 )
			{
				throw new ArgumentNullException("points");
			}
			// At least three points (six floats) are needed for a polygon.
			if ( (points.Length ) < 6 )
			{
				throw new ArgumentNullException("points");
			}
			//
			// Create the triangulation object
			//
			Triangulation.PolygonShape polyShape = 
				new Triangulation.PolygonShape( points );



			//
			// Get the appromiate size
			//
			float minX = float.MaxValue; float minZ = float.MaxValue;
			// The bounding box of the points drives the texture coordinates of the caps.
			float maxX = float.MinValue; float maxZ = float.MinValue;

			int iPoint;
			for ( iPoint = 0; iPoint < points.Length ; iPoint += 2 )
			{
				if ( minX > points[iPoint + 0] ) minX = points[iPoint + 0];
				if ( maxX < points[iPoint + 0] ) maxX = points[iPoint + 0];

				if ( minZ > points[iPoint + 1] ) minZ = points[iPoint + 1];
				if ( maxZ < points[iPoint + 1] ) maxZ = points[iPoint + 1];
			}
			// A zero width or depth here makes the cap UV division below yield non-finite values.
			float deltaX = maxX - minX;
			float deltaZ = maxZ - minZ;
			//
			//  Build the UV
			//

			float deltaUV = 1.0f / (points.Length / 2);


			//--------------------
			//
			// Build the polygon
			//
			polyShape.CutEar();

			//---------------------
			//
			// Create the mesh from the polygon
			//
			int polygons = polyShape.NumberOfPolygons;
			// One vertex record is reused for every write.
			CustomVertex.PositionNormalTextured temp = 
				new CustomVertex.PositionNormalTextured();
			int vertices;
			// The count is polygons*3 for the top cap, polygons*3 for the bottom, and
			// points.Length/2 * 6 for the side strip. Example: a square has 2 triangles and 8
			// floats, so it needs (2*2 + 8) * 3 = 36 vertices, which is 12 faces.
			if ( height != 0 )
			{
				vertices = (polygons * 2 + points.Length )  ;
			}
			else
			{
				// A flat polygon (height 0) gets only the top cap and no bottom or side strip.
				vertices = (polygons) ;
			}
			XScreen screen=XSpace.DefaultScreen;
			screen.CheckDevicePrepared();
			Device device = screen.Device;
			// Each face has its own three vertices, so the index count equals the vertex count.
			Mesh m = new Mesh( vertices, vertices * 3, screen.MeshCreationFlags,
				VertexFormats.Position | VertexFormats.Normal | VertexFormats.Texture1, device );
			VertexBuffer buffer = m.VertexBuffer;
			GraphicsStream stream = buffer.Lock( 0, 0,
				LockFlags.NoSystemLock  );
			int iPolygon,iTri;
			for ( iPolygon = 0; iPolygon < polygons; iPolygon++ )
			{
				for ( iTri = 0; iTri < 3; iTri++ )
				{
					// Add First Triangles
					temp.X = polyShape[iPolygon,iTri].X;
					// The top cap lies at +height/2 and the bottom cap at -height/2, so the solid
					// is centred on Y = 0.
					temp.Y = height / 2;
					temp.Z = polyShape[iPolygon,iTri].Y;
					if ( height != 0 )
					{
						// With extrusion the texture is split in two. The top cap uses the
						// upper-left quarter (U 0..0.5, V 0..0.5), and the side strip uses V
						// 0.5..1.
						temp.Tu = ((temp.X - minX) / deltaX) / 2 ;
						temp.Tv = ((temp.Z - minZ) / deltaZ) / 2 ;
					}
					else
					{
						temp.Tu = ((temp.X - minX) / deltaX) ;
						temp.Tv = ((temp.Z - minZ) / deltaZ) ;
					}
					GraphicsStreamUtility.Write(stream, &temp);
				}
			}
			//
			// Add Bottom Triangles
			//
			int bI,bIPoints;
			if ( height != 0 )
			{
				for ( bI = 0; bI < polygons; bI++ )
				{
					// The bottom vertices are written in reverse order so that triangle faces the
					// opposite way from the top.
					for ( bIPoints = 2; bIPoints >= 0; bIPoints-- )
					{
						// The bottom cap is shifted by the bevel offsets, which slants the side
						// walls.
						temp.X = polyShape[bI,bIPoints].X + bevelX;
						temp.Y = - (height / 2);
						temp.Z = polyShape[bI,bIPoints].Y + bevelY;
						// The bottom cap uses U 0.5..1 and the same V range as the top.
						temp.Tu = ((polyShape[bI,bIPoints].X - minX) / deltaX) / 2 + 0.5f  ;
						temp.Tv = ((polyShape[bI,bIPoints].Y - minZ) / deltaZ) / 2 ;
						GraphicsStreamUtility.Write(stream, &temp);
					}
				}
				//
				// Add Strip Triangles
				//
				float u = 0;
				float u1 = deltaUV;
				int pointIndex;
				float bevelD1 ,bevelH1;
				float bevelD2 ,bevelH2;
				for ( pointIndex = 0; pointIndex < points.Length / 2; pointIndex++ )
				{
					bevelD1 = points[pointIndex * 2 + 0];
					bevelH1 = points[pointIndex * 2 + 1];
					// The last edge joins the final point back to the first to close the outline.
					if ( (( pointIndex + 1) * 2 ) == points.Length )
					{
						bevelD2 = points[0];
						bevelH2 = points[1];
					}
					else
					{
						bevelD2 = points[pointIndex * 2 + 2];
						bevelH2 = points[pointIndex * 2 + 3];
					}
					// Each edge gives two triangles: top1, bottom1, bottom2 and then top2, top1,
					// bottom2. U moves across the strip by 1/pointCount per edge.
					temp.X = bevelD1; temp.Y =  height / 2 ; temp.Z = bevelH1;
					temp.Tu = u; temp.Tv = 0.5f ;
					GraphicsStreamUtility.Write(stream, &temp);
					temp.X = bevelD1 + bevelX; temp.Y = - ( height / 2 ); 
					temp.Z = bevelH1 + bevelY;
					temp.Tu = u; temp.Tv = 1f ;
					GraphicsStreamUtility.Write(stream, &temp);
					temp.X = bevelD2 + bevelX; temp.Y = - (height / 2); temp.Z = bevelH2 + bevelY;
					temp.Tu = u1; temp.Tv = 1f ;
					GraphicsStreamUtility.Write(stream, &temp);
					temp.X = bevelD2; temp.Y = height / 2 ; temp.Z = bevelH2;
					temp.Tu = u1; temp.Tv = 0.5f ;
					GraphicsStreamUtility.Write(stream, &temp);
					temp.X = bevelD1; temp.Y = height / 2 ; temp.Z = bevelH1;
					temp.Tu = u; temp.Tv = 0.5f ;
					GraphicsStreamUtility.Write(stream, &temp);
					temp.X = bevelD2 + bevelX; temp.Y = - ( height / 2 ); temp.Z = bevelH2 +bevelY;
					temp.Tu = u1; temp.Tv = 1f ;
					GraphicsStreamUtility.Write(stream, &temp);
					u = u1;
					u1 += deltaUV;
				}
			}
			buffer.Unlock();
			IndexBuffer bufferIndex = m.IndexBuffer;
			GraphicsStream streamIndex = bufferIndex.Lock( 0, 0 , 
				LockFlags.NoSystemLock  );
			int pi = 0;
			// The indices are just 0,1,2,... in order. The loop runs once per face, since the face
			// count equals the vertex count, and writes three indices each time.
			for ( int i = 0; i < vertices; i++ )
			{
				GraphicsStreamUtility.Write(streamIndex, (ushort)pi++);
				GraphicsStreamUtility.Write(streamIndex, (ushort)pi++);
				GraphicsStreamUtility.Write(streamIndex, (ushort)pi++);
			}
			bufferIndex.Unlock();
			m.ComputeNormals();

			return m;
		}

		/// <summary>
		/// Computes normals
		/// </summary>
		public override unsafe void ComputeNormals()
		{
			if (Mesh == null)
			{
				throw new InvalidOperationException();
			}
			lock ( Mesh )
			{
				if ( Mesh.Disposed )
				{
					throw new ObjectDisposedException( "Mesh" );
				}
				if ( Mesh.UnmanagedComPointer == IntPtr.Zero )
				{
					throw new ObjectDisposedException( "Mesh" );
				}

				// This overrides the computed normals. Every vertex gets the same normal (0,0,-1)
				// in either of the two supported vertex formats; other formats are left unchanged.
				int numVertices = Mesh.NumberVertices;
				VertexBuffer vertexBuffer = Mesh.VertexBuffer;
				//
				// Must convert buffer to manage memory
				//
				int iVertex;
				//
				// Get it as normal vertex
				//
				if ( Mesh.VertexFormat == 
					( VertexFormats.Position | VertexFormats.Normal | VertexFormats.Texture1 ) )
				{
					CustomVertex.PositionNormalTextured[] array = 
						(CustomVertex.PositionNormalTextured[])vertexBuffer.
						Lock(0, typeof(CustomVertex.PositionNormalTextured), 
						0, numVertices );
					try
					{
						for ( iVertex = 0; iVertex < numVertices; iVertex++ )
						{
							array[iVertex].Nx = 0;
							array[iVertex].Ny = 0;
							array[iVertex].Nz = -1;
						}
					}
					finally
					{
						vertexBuffer.Unlock();
					}
				}
				//
				// Get it as normal vertex
				//
				else if ( Mesh.VertexFormat == 
					( VertexFormats.Position | VertexFormats.Normal ) )
				{
					CustomVertex.PositionNormal[] array = 
						(CustomVertex.PositionNormal[])vertexBuffer.
						Lock(0, typeof(CustomVertex.PositionNormal), 
						0, numVertices );
					try
					{
						for ( iVertex = 0; iVertex < numVertices; iVertex++ )
						{
							array[iVertex].Nx = 0;
							array[iVertex].Ny = 0;
							array[iVertex].Nz = -1;
						}
					}
					finally
					{
						vertexBuffer.Unlock();
					}
				}
			}
		}
		/// <summary>
		/// Gets the default mapping algorithm
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected override IXTextureMappingAlgorithm DefaultTextureMappingAlgorithm
		{
			get
			{
				// Polygon meshes use the polygon mapping by default.
				return XTextureMapping.PolygonAlgorithm;
			}
		}
	}

}
