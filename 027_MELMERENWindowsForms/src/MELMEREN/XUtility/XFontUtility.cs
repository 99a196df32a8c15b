using System;
using System.Drawing;

namespace MELMEREN.XUtility
{
	/// <summary>
	/// Creates fonts without failing on a family that lacks the requested style: many families
	/// have no regular or no bold face, and the <see cref="Font"/> constructor throws for them.
	/// Such a request gets the nearest style the family has.
	/// </summary>
	public static class XFontUtility
	{
		/// <summary>
		/// Creates a regular font of the given family and size in points.
		/// </summary>
		public static Font CreateFont(string familyName, float emSize)
		{
			return CreateFont(familyName, emSize, FontStyle.Regular, GraphicsUnit.Point, 1);
		}

		/// <summary>
		/// Creates a font of the given family, size in points and style.
		/// </summary>
		public static Font CreateFont(string familyName, float emSize, FontStyle style)
		{
			return CreateFont(familyName, emSize, style, GraphicsUnit.Point, 1);
		}

		/// <summary>
		/// Creates a font of the given family, size, style and unit.
		/// </summary>
		public static Font CreateFont(string familyName, float emSize, FontStyle style, GraphicsUnit unit)
		{
			return CreateFont(familyName, emSize, style, unit, 1);
		}

		/// <summary>
		/// Creates a font of the given family, size, style, unit and GDI character set.
		/// </summary>
		public static Font CreateFont(string familyName, float emSize, FontStyle style, GraphicsUnit unit, byte gdiCharSet)
		{
			if (familyName == null)
				throw new ArgumentNullException("familyName");
			FontFamily family;
			try
			{
				family = new FontFamily(familyName);
			}
			catch (ArgumentException)
			{
				// An unknown family is replaced by the default one, as GDI does for fonts
				// created by name.
				family = FontFamily.GenericSansSerif;
			}
			return CreateFont(family, emSize, style, unit, gdiCharSet);
		}

		/// <summary>
		/// Creates a regular font of the given family and size in points.
		/// </summary>
		public static Font CreateFont(FontFamily family, float emSize)
		{
			return CreateFont(family, emSize, FontStyle.Regular, GraphicsUnit.Point, 1);
		}

		/// <summary>
		/// Creates a font of the given family, size in points and style.
		/// </summary>
		public static Font CreateFont(FontFamily family, float emSize, FontStyle style)
		{
			return CreateFont(family, emSize, style, GraphicsUnit.Point, 1);
		}

		/// <summary>
		/// Creates a font like <paramref name="prototype"/> but in another style.
		/// </summary>
		public static Font CreateFont(Font prototype, FontStyle style)
		{
			if (prototype == null)
				throw new ArgumentNullException("prototype");
			return CreateFont(prototype.FontFamily, prototype.Size, style, prototype.Unit, prototype.GdiCharSet);
		}

		private static Font CreateFont(FontFamily family, float emSize, FontStyle style, GraphicsUnit unit, byte gdiCharSet)
		{
			if (family == null)
				throw new ArgumentNullException("family");
			return new Font(family, emSize, AvailableStyle(family, style), unit, gdiCharSet);
		}

		/// <summary>
		/// The requested style if the family has it; otherwise the first style the family has,
		/// trying the requested one without bold, without italic, then regular, bold, italic and
		/// bold italic. Underline and strikeout are drawn by GDI+ and always kept.
		/// </summary>
		private static FontStyle AvailableStyle(FontFamily family, FontStyle style)
		{
			if (family.IsStyleAvailable(style))
				return style;
			FontStyle lines = style & (FontStyle.Underline | FontStyle.Strikeout);
			FontStyle[] candidates = new FontStyle[]
			{
				style & ~FontStyle.Bold,
				style & ~FontStyle.Italic,
				FontStyle.Regular,
				FontStyle.Bold,
				FontStyle.Italic,
				FontStyle.Bold | FontStyle.Italic
			};
			foreach (FontStyle candidate in candidates)
			{
				FontStyle withLines = candidate | lines;
				if (family.IsStyleAvailable(withLines))
					return withLines;
			}
			return style;
		}
	}
}
