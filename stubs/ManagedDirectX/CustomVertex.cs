// Stands in for Managed DirectX: the Direct3D CustomVertex layouts (sequential structs matching
// their vertex formats) and the vertex format helpers.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Microsoft.DirectX.Direct3D
{
	/// <summary>The common vertex layouts.</summary>
	public sealed class CustomVertex
	{
		CustomVertex()
		{
		}

		/// <summary>A position (12 bytes).</summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct PositionOnly
		{
			public float X;
			public float Y;
			public float Z;
			public const VertexFormats Format = VertexFormats.Position;

			public Vector3 Position
			{
				get { return new Vector3(X, Y, Z); }
				set { X = value.X; Y = value.Y; Z = value.Z; }
			}
		}

		/// <summary>A position and a normal (24 bytes).</summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct PositionNormal
		{
			public float X;
			public float Y;
			public float Z;
			public float Nx;
			public float Ny;
			public float Nz;
			public const VertexFormats Format = VertexFormats.Position | VertexFormats.Normal;
		}

		/// <summary>A position and one texture coordinate pair (20 bytes).</summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct PositionTextured
		{
			public float X;
			public float Y;
			public float Z;
			public float Tu;
			public float Tv;
			public const VertexFormats Format = VertexFormats.Position | VertexFormats.Texture1;

			public PositionTextured(float xvalue, float yvalue, float zvalue, float u, float v)
			{
				X = xvalue;
				Y = yvalue;
				Z = zvalue;
				Tu = u;
				Tv = v;
			}
		}

		/// <summary>A position, a normal and one texture coordinate pair (32 bytes).</summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct PositionNormalTextured
		{
			public float X;
			public float Y;
			public float Z;
			public float Nx;
			public float Ny;
			public float Nz;
			public float Tu;
			public float Tv;
			public const VertexFormats Format = VertexFormats.Position | VertexFormats.Normal | VertexFormats.Texture1;
		}

		/// <summary>A screen position with reciprocal w and an ARGB colour (20 bytes).</summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct TransformedColored
		{
			public float X;
			public float Y;
			public float Z;
			public float Rhw;
			public int Color;
			public const VertexFormats Format = VertexFormats.Transformed | VertexFormats.Diffuse;

			public Vector4 Position
			{
				get { return new Vector4(X, Y, Z, Rhw); }
				set { X = value.X; Y = value.Y; Z = value.Z; Rhw = value.W; }
			}
		}

		/// <summary>A screen position with reciprocal w and one texture coordinate pair (24 bytes).</summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct TransformedTextured
		{
			public float X;
			public float Y;
			public float Z;
			public float Rhw;
			public float Tu;
			public float Tv;
			public const VertexFormats Format = VertexFormats.Transformed | VertexFormats.Texture1;

			public Vector4 Position
			{
				get { return new Vector4(X, Y, Z, Rhw); }
				set { X = value.X; Y = value.Y; Z = value.Z; Rhw = value.W; }
			}
		}
	}

	/// <summary>One element of a vertex layout.</summary>
	public struct VertexElement
	{
		public short Offset;
		public DeclarationUsage DeclarationUsage;
		public byte UsageIndex;
	}

	/// <summary>Layouts of flexible vertex formats: position (12 bytes, 16 when transformed), normal (12), diffuse colour (4), then 8 bytes for each texture coordinate pair.</summary>
	public static class VertexInformation
	{
		const int TextureCountShift = 8;
		const int TextureCountMask = 0xF00;

		public static int GetFormatSize(VertexFormats vertexFormat)
		{
			int size = 0;
			foreach (VertexElement e in DeclaratorFromFormat(vertexFormat))
				size = e.Offset + ElementSize(e.DeclarationUsage, vertexFormat);
			return size;
		}

		/// <summary>The elements of the format in memory order.</summary>
		public static VertexElement[] DeclaratorFromFormat(VertexFormats vertexFormat)
		{
			List<VertexElement> elements = new List<VertexElement>();
			int offset = 0;
			if ((vertexFormat & (VertexFormats.Position | VertexFormats.Transformed)) != 0)
				offset = Add(elements, offset, DeclarationUsage.Position, 0, vertexFormat);
			if ((vertexFormat & VertexFormats.Normal) != 0)
				offset = Add(elements, offset, DeclarationUsage.Normal, 0, vertexFormat);
			if ((vertexFormat & VertexFormats.Diffuse) != 0)
				offset = Add(elements, offset, DeclarationUsage.Color, 0, vertexFormat);
			int textures = ((int)vertexFormat & TextureCountMask) >> TextureCountShift;
			for (int i = 0; i < textures; i++)
				offset = Add(elements, offset, DeclarationUsage.TextureCoordinate, i, vertexFormat);
			return elements.ToArray();
		}

		static int Add(List<VertexElement> elements, int offset, DeclarationUsage usage, int usageIndex, VertexFormats vertexFormat)
		{
			VertexElement e = new VertexElement();
			e.Offset = (short)offset;
			e.DeclarationUsage = usage;
			e.UsageIndex = (byte)usageIndex;
			elements.Add(e);
			return offset + ElementSize(usage, vertexFormat);
		}

		internal static int ElementSize(DeclarationUsage usage, VertexFormats vertexFormat)
		{
			switch (usage)
			{
				case DeclarationUsage.Position:
					return (vertexFormat & VertexFormats.Transformed) != 0 ? 16 : 12;
				case DeclarationUsage.Normal:
					return 12;
				case DeclarationUsage.Color:
					return 4;
				default:
					return 8;
			}
		}

		/// <summary>The byte offset of an element in the format, or -1.</summary>
		internal static int ElementOffset(VertexFormats vertexFormat, DeclarationUsage usage, int usageIndex)
		{
			foreach (VertexElement e in DeclaratorFromFormat(vertexFormat))
				if (e.DeclarationUsage == usage && e.UsageIndex == usageIndex)
					return e.Offset;
			return -1;
		}
	}
}
