using System;
using System.Runtime.InteropServices;
using Microsoft.DirectX.Direct3D;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// Vertex with a position, a normal and two texture coordinate pairs (40 bytes, the layout
	/// of <c>VertexFormats.PositionNormal | Texture2</c>); the terrain maps its colour texture
	/// and its detail texture through the two pairs.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct PositionNormal2Textured
	{
		/// <summary>The vertex format of this layout.</summary>
		public const VertexFormats Format = VertexFormats.PositionNormal | VertexFormats.Texture2;

		public float X;
		public float Y;
		public float Z;
		public float Nx;
		public float Ny;
		public float Nz;
		public float Tu1;
		public float Tv1;
		public float Tu2;
		public float Tv2;
	}
}
