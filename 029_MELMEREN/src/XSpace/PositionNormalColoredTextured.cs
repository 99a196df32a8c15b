using System;
using System.Runtime.InteropServices;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// Vertex with a position, a normal, an ARGB colour and one texture coordinate pair
	/// (36 bytes, the layout of <c>VertexFormats.PositionNormal | Diffuse | Texture1</c>).
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct PositionNormalColoredTextured
	{
		public float X;
		public float Y;
		public float Z;
		public float Nx;
		public float Ny;
		public float Nz;
		/// <summary>The colour as ARGB.</summary>
		public int Color;
		public float Tu;
		public float Tv;

		public PositionNormalColoredTextured(float x, float y, float z, float nx, float ny, float nz, System.Drawing.Color color, float tu, float tv)
		{
			X = x;
			Y = y;
			Z = z;
			Nx = nx;
			Ny = ny;
			Nz = nz;
			Color = color.ToArgb();
			Tu = tu;
			Tv = tv;
		}

		/// <summary>Sets the vertex colour.</summary>
		public void SetColor(System.Drawing.Color color)
		{
			Color = color.ToArgb();
		}
	}
}
