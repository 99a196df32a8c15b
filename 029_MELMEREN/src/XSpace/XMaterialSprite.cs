using System;
using System.Drawing;
using Microsoft.DirectX;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// A sprite drawn with one material of its own (e.g. a billboard); its colour is the
	/// material's.
	/// </summary>
	public class XMaterialSprite : XSprite
	{
		private XMaterial material;

		/// <summary>
		/// A one-coloured material: <paramref name="color"/> as ambient and diffuse colour, its
		/// alpha as transparency. An outline (<paramref name="fill"/> false) is seen from both
		/// sides.
		/// </summary>
		/// <param name="color">The colour.</param>
		/// <param name="fill">False for a material of lines or wire frames.</param>
		/// <param name="lighting">Whether lights shade the colour.</param>
		public static XMaterial GetSimpleMaterial(Color color, bool fill, bool lighting)
		{
			XMaterial result = new XMaterial();
			result.AmbientColor = color;
			result.DiffuseColor = color;
			result.Alpha = color.A;
			result.Lighting = lighting;
			if (!fill) result.CullMode = XMaterialCullMode.None;
			return result;
		}

		/// <summary>A lit one-coloured material (see <see cref="GetSimpleMaterial(Color, bool, bool)"/>).</summary>
		public static XMaterial GetSimpleMaterial(Color color, bool fill)
		{
			return GetSimpleMaterial(color, fill, true);
		}

		/// <summary>The sprite's material.</summary>
		public virtual XMaterial Material
		{
			get { return material; }
			set
			{
				lock (SyncRoot) {
					material = value;
				}
			}
		}

		/// <summary>The diffuse colour of the material; setting it gives the sprite a simple material of that colour.</summary>
		public override Color Color
		{
			get
			{
				XMaterial m = Material;
				return m != null ? m.DiffuseColor : base.Color;
			}
			set { Material = GetSimpleMaterial(value, true); }
		}
	}
}
