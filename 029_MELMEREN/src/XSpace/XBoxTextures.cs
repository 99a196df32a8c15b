using System;
using System.Drawing;
using System.IO;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// The six textures of a box seen from inside (a sky box), one per <see cref="XBoxTexture"/>
	/// face. They are loaded from a base name with the face's name put before the extension,
	/// e.g. "Images.SkyBox.jpg" gives "Images.SkyBox.Right.jpg", "Images.SkyBox.Left.jpg" …;
	/// a face without a picture of its own shows the picture of the base name.
	/// </summary>
	public class XBoxTextures
	{
		private readonly Texture[] textures = new Texture[(int)XBoxTexture.Count];
		private readonly int width;
		private readonly int height;

		/// <summary>
		/// Loads the faces from the manifest resources of <paramref name="manifestType"/>'s
		/// assembly named after <paramref name="textureBaseName"/>.
		/// </summary>
		public XBoxTextures(Type manifestType, string textureBaseName)
		{
			if (manifestType == null) throw new ArgumentNullException("manifestType");
			Texture whole = null;
			for (int i = 0; i < textures.Length; i++) {
				string face = GetFaceName(textureBaseName, (XBoxTexture)i);
				// A picture with no face pictures of its own (the sky boxes) covers every face.
				if (manifestType.Assembly.GetManifestResourceInfo(face) != null) textures[i] = XSpace.CreateTexture(manifestType, face);
				else textures[i] = whole ?? (whole = XSpace.CreateTexture(manifestType, textureBaseName));
			}
			GetSize(out width, out height);
		}

		/// <summary>
		/// Loads the faces from the files named after <paramref name="textureBaseFileName"/>
		/// (found by <see cref="XFileResourceLocator"/>).
		/// </summary>
		public XBoxTextures(string textureBaseFileName)
		{
			Texture whole = null;
			for (int i = 0; i < textures.Length; i++) {
				string face = GetFaceName(textureBaseFileName, (XBoxTexture)i);
				if (XFileResourceLocator.FindFile(face) != null) textures[i] = XSpace.CreateTexture(face);
				else textures[i] = whole ?? (whole = XSpace.CreateTexture(textureBaseFileName));
			}
			GetSize(out width, out height);
		}

		/// <summary>
		/// The name of <paramref name="face"/>'s texture: the face name put before the extension.
		/// </summary>
		public static string GetFaceName(string baseName, XBoxTexture face)
		{
			if (baseName == null) throw new ArgumentNullException("baseName");
			string extension = Path.GetExtension(baseName);
			return baseName.Substring(0, baseName.Length - extension.Length) + "." + face.ToString() + extension;
		}

		private void GetSize(out int w, out int h)
		{
			Size size = XSpaceUtility.GetTextureSize(textures[(int)XBoxTexture.Right]);
			w = size.Width;
			h = size.Height;
		}

		/// <summary>The texture of <paramref name="face"/>.</summary>
		public Texture this[XBoxTexture face]
		{
			get { return textures[(int)face]; }
		}

		/// <summary>Width of a face texture, in texels.</summary>
		public int Width
		{
			get { return width; }
		}

		/// <summary>Height of a face texture, in texels.</summary>
		public int Height
		{
			get { return height; }
		}
	}
}
