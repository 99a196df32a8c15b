// Stands in for Managed DirectX: Direct3D colours, materials and lights (plain data; ColorValue and
// ColorOperator compute for real).
using System;
using System.Drawing;

namespace Microsoft.DirectX.Direct3D
{
	/// <summary>A colour of four floats, nominally 0..1.</summary>
	public struct ColorValue
	{
		public float Red;
		public float Green;
		public float Blue;
		public float Alpha;

		public ColorValue(float r, float g, float b, float a)
		{
			Red = r;
			Green = g;
			Blue = b;
			Alpha = a;
		}

		public static ColorValue FromColor(Color color)
		{
			return new ColorValue(color.R / 255f, color.G / 255f, color.B / 255f, color.A / 255f);
		}

		/// <summary>The colour as 0xAARRGGBB, each channel clamped to 0..1.</summary>
		public int ToArgb()
		{
			return (Byte(Alpha) << 24) | (Byte(Red) << 16) | (Byte(Green) << 8) | Byte(Blue);
		}

		static int Byte(float channel)
		{
			return (int)Math.Round(Math.Max(0f, Math.Min(1f, channel)) * 255f);
		}

		public override string ToString()
		{
			return "R: " + Red + " G: " + Green + " B: " + Blue + " A: " + Alpha;
		}
	}

	/// <summary>Channel-wise colour arithmetic.</summary>
	public static class ColorOperator
	{
		/// <summary>The channel sums, saturated at 255.</summary>
		public static Color Add(Color c1, Color c2)
		{
			return Color.FromArgb(Math.Min(255, c1.A + c2.A), Math.Min(255, c1.R + c2.R), Math.Min(255, c1.G + c2.G), Math.Min(255, c1.B + c2.B));
		}

		public static ColorValue Modulate(ColorValue c1, ColorValue c2)
		{
			return new ColorValue(c1.Red * c2.Red, c1.Green * c2.Green, c1.Blue * c2.Blue, c1.Alpha * c2.Alpha);
		}

		/// <summary>The colour a fraction <paramref name="s"/> of the way from <paramref name="c1"/> to <paramref name="c2"/>.</summary>
		public static Color Lerp(Color c1, Color c2, float s)
		{
			return Color.FromArgb(Lerp(c1.A, c2.A, s), Lerp(c1.R, c2.R, s), Lerp(c1.G, c2.G, s), Lerp(c1.B, c2.B, s));
		}

		static int Lerp(int a, int b, float s)
		{
			return Math.Max(0, Math.Min(255, (int)Math.Round(a + s * (b - a))));
		}
	}

	/// <summary>The reflective properties of a surface.</summary>
	public struct Material
	{
		public ColorValue DiffuseColor;
		public ColorValue AmbientColor;
		public ColorValue SpecularColor;
		public ColorValue EmissiveColor;
		public float SpecularSharpness;

		public Color Diffuse
		{
			get { return Color.FromArgb(DiffuseColor.ToArgb()); }
			set { DiffuseColor = ColorValue.FromColor(value); }
		}

		public Color Ambient
		{
			get { return Color.FromArgb(AmbientColor.ToArgb()); }
			set { AmbientColor = ColorValue.FromColor(value); }
		}

		public Color Specular
		{
			get { return Color.FromArgb(SpecularColor.ToArgb()); }
			set { SpecularColor = ColorValue.FromColor(value); }
		}

		public Color Emissive
		{
			get { return Color.FromArgb(EmissiveColor.ToArgb()); }
			set { EmissiveColor = ColorValue.FromColor(value); }
		}

		public static bool operator ==(Material left, Material right)
		{
			return left.DiffuseColor.Equals(right.DiffuseColor) && left.AmbientColor.Equals(right.AmbientColor)
				&& left.SpecularColor.Equals(right.SpecularColor) && left.EmissiveColor.Equals(right.EmissiveColor)
				&& left.SpecularSharpness == right.SpecularSharpness;
		}

		public static bool operator !=(Material left, Material right)
		{
			return !(left == right);
		}

		public override bool Equals(object compare)
		{
			return compare is Material && this == (Material)compare;
		}

		public override int GetHashCode()
		{
			return DiffuseColor.GetHashCode() ^ AmbientColor.GetHashCode() ^ SpecularColor.GetHashCode() ^ EmissiveColor.GetHashCode();
		}
	}

	/// <summary>A light of a device.</summary>
	public class Light
	{
		public LightType Type = LightType.Point;
		public Color Diffuse = Color.White;
		public Color Ambient = Color.Black;
		public Color Specular = Color.Black;
		public Vector3 Position;
		public Vector3 Direction = new Vector3(0, 0, 1);
		public float Range;
		public float Falloff;
		public float Attenuation0;
		public float Attenuation1;
		public float Attenuation2;
		public float InnerConeAngle;
		public float OuterConeAngle;
		public bool Enabled;

		/// <summary>Copies every property of <paramref name="light"/> into this light.</summary>
		public void FromLight(Light light)
		{
			Type = light.Type;
			Diffuse = light.Diffuse;
			Ambient = light.Ambient;
			Specular = light.Specular;
			Position = light.Position;
			Direction = light.Direction;
			Range = light.Range;
			Falloff = light.Falloff;
			Attenuation0 = light.Attenuation0;
			Attenuation1 = light.Attenuation1;
			Attenuation2 = light.Attenuation2;
			InnerConeAngle = light.InnerConeAngle;
			OuterConeAngle = light.OuterConeAngle;
			Enabled = light.Enabled;
		}

		/// <summary>Hands the properties to the device (the stand-in keeps them where they are).</summary>
		public void Update()
		{
		}
	}

	/// <summary>The lights of a device, by index.</summary>
	public class LightsCollection
	{
		System.Collections.Generic.List<Light> lights = new System.Collections.Generic.List<Light>();

		public Light this[int index]
		{
			get
			{
				while (lights.Count <= index)
					lights.Add(new Light());
				return lights[index];
			}
		}
	}
}
