using System;

using MELMEREN;
using MELMEREN.XUtility;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// Partially implements a boxlike mesh
	/// </summary>
	[Serializable]
	public class XBoxMesh : XMaterialMesh
	{
		/// <summary>
		/// Creates a new box mesh
		/// </summary>
		/// <param name="width">Width of the box</param>
		/// <param name="height">Height of the box</param>
		/// <param name="depth">Depth of the box</param>
		public XBoxMesh(float width, float height, float depth)
			: this( width, height, depth, XMaterial.Default )
		{
		}
		/// <summary>
		/// Creates a new box mesh
		/// </summary>
		/// <param name="width">Width of the box</param>
		/// <param name="height">Height of the box</param>
		/// <param name="depth">Depth of the box</param>
		/// <param name="material">The material of the box</param>
		public XBoxMesh( float width, float height, float depth, XMaterial material )
			: base( CreateMesh( XSpace.DefaultScreen  , width, height, depth), material, 1 )
		{
			// The box keeps its exact 24 vertices and 12 faces because progressive mesh use is
			// switched off here.
			UsingProgressiveMesh = false;
		}
		/// <summary>
		/// Creates a buffer to hold a set of triangle indicies, which are fixed
		/// </summary>
		private static short[] indicies = new short[] {
			 0,  1,  2, // side 1
			 2,  3,  0,
			 4,  5,  6, // side 2
			 6,  7,  4,
			 8,  9, 10, // side 3
			10, 11,  8,
			12, 13, 14, // side 4
			14, 15, 12,
			16, 17, 18, // side 5
			18, 19, 16,
			20, 21, 22, // side 6
			22, 23, 20,
		};
		/// <summary>
		/// Creates a mesh for the box using the set of indices
		/// </summary>
		/// <param name="screen">The screen whose device creates the mesh</param>
		/// <param name="width">Width of the box</param>
		/// <param name="height">Height of the box</param>
		/// <param name="depth">Depth of the box</param>
		/// <returns>The created mesh</returns>
		private unsafe static Mesh CreateMesh( XScreen screen,
			float width, float height, float depth )
		{
			if (screen == null)
			{
				throw new ArgumentNullException("screen");
			}
			// The device must be ready before a mesh can be created on it.
			screen.CheckDevicePrepared();
			Device device = screen.Device;
			//
			// Create the mesh and fill it with data
			//
			Mesh mesh = new Mesh(
				12, // Face count
				24, // Vertex count
				screen.MeshCreationFlags,
				VertexFormats.Position | VertexFormats.Normal,
				XSpace.DefaultScreen.Device );
			// Vertices are written in the order the index table expects: four per side, six sides,
			// 24 in all, with each corner repeated once per side it touches.
			GraphicsStream vertexStream = mesh.LockVertexBuffer( 0 );
			// Coordinates
			CustomVertex.PositionNormal temp = new CustomVertex.PositionNormal();
			//
			temp.X = 0; temp.Y = 0;     temp.Z = 0; // 0 -
			// Each side is written as its own quad of four vertices, so faces share no vertex and
			// normals stay flat per side.
			GraphicsStreamUtility.Write(vertexStream, &temp);
			temp.X = 0; temp.Y = 0;     temp.Z = depth; // 1
			GraphicsStreamUtility.Write(vertexStream, &temp);
			temp.X = 0; temp.Y = height; temp.Z = depth; // 2
			GraphicsStreamUtility.Write(vertexStream, &temp);
			temp.X = 0; temp.Y = height; temp.Z = 0; // 3
			GraphicsStreamUtility.Write(vertexStream, &temp);
			temp.X = 0; temp.Y = height; temp.Z = 0; // 6
			GraphicsStreamUtility.Write(vertexStream, &temp);
			temp.X = 0; temp.Y = height; temp.Z = depth; // 5
			GraphicsStreamUtility.Write(vertexStream, &temp);
			temp.X = width; temp.Y = height; temp.Z = depth; // 4
			GraphicsStreamUtility.Write(vertexStream, &temp);
			temp.X = width; temp.Y = height; temp.Z = 0; // 7
			GraphicsStreamUtility.Write(vertexStream, &temp);
			temp.X = width; temp.Y = height; temp.Z = 0; // 10
			GraphicsStreamUtility.Write(vertexStream, &temp);
			temp.X = width; temp.Y = height; temp.Z = depth; // 9
			GraphicsStreamUtility.Write(vertexStream, &temp);
			temp.X = width; temp.Y = 0; temp.Z = depth; // 8
			GraphicsStreamUtility.Write(vertexStream, &temp);
			temp.X = width; temp.Y = 0; temp.Z = 0; // 11
			GraphicsStreamUtility.Write(vertexStream, &temp);
			temp.X = 0; temp.Y = 0; temp.Z = depth; // 12
			GraphicsStreamUtility.Write(vertexStream, &temp);
			temp.X = 0; temp.Y = 0; temp.Z = 0; // 13
			GraphicsStreamUtility.Write(vertexStream, &temp);
			temp.X = width; temp.Y = 0; temp.Z = 0; // 14
			GraphicsStreamUtility.Write(vertexStream, &temp);
			temp.X = width; temp.Y = 0; temp.Z = depth; // 15
			GraphicsStreamUtility.Write(vertexStream, &temp);
			temp.X = 0; temp.Y = 0; temp.Z = depth; // 16
			GraphicsStreamUtility.Write(vertexStream, &temp);
			temp.X = width; temp.Y = 0; temp.Z = depth; // 17
			GraphicsStreamUtility.Write(vertexStream, &temp);
			temp.X = width; temp.Y = height; temp.Z = depth; // 18
			GraphicsStreamUtility.Write(vertexStream, &temp);
			temp.X = 0; temp.Y = height; temp.Z = depth; // 19
			GraphicsStreamUtility.Write(vertexStream, &temp);
			temp.X = 0; temp.Y = 0; temp.Z = 0; // 20
			GraphicsStreamUtility.Write(vertexStream, &temp);
			temp.X = 0; temp.Y = height; temp.Z = 0; // 21
			GraphicsStreamUtility.Write(vertexStream, &temp);
			temp.X = width; temp.Y = height; temp.Z = 0; // 22
			GraphicsStreamUtility.Write(vertexStream, &temp);
			temp.X = width; temp.Y = 0; temp.Z = 0; // 23
			GraphicsStreamUtility.Write(vertexStream, &temp);
			// The vertex buffer is unlocked before the index buffer is locked.
			mesh.UnlockVertexBuffer();
			vertexStream.Dispose();
			//
			// Write the indicies
			//
			GraphicsStream indexStream = 
				mesh.LockIndexBuffer( 0 );
			// The fixed table turns each group of four vertices n..n+3 into the triangles (n, n+1,
			// n+2) and (n+2, n+3, n).
			GraphicsStreamUtility.Write( indexStream, indicies );
			mesh.UnlockIndexBuffer();
			// Normals are computed only after both buffers are filled and unlocked, since they are
			// derived from the positions and the faces.
			mesh.ComputeNormals();
			indexStream.Dispose();

			return mesh;
		}

		/// <summary>
		/// Gets the default mapping algorithm
		/// </summary>
		protected override IXTextureMappingAlgorithm DefaultTextureMappingAlgorithm
		{
			get
			{
				// Boxes use the cube mapping by default; this can be overridden.
				return XTextureMapping.CubeAlgorithm;
			}
		}
	}

}
