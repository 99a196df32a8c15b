using System;
using System.Drawing;
using System.Globalization;

using MELMEREN.Baltie2D;

namespace MELMEREN.Baltie4.Editor.Glyphs.Data
{
	/// <summary>
	/// Tiles of the 2D world for literals of subtype Tile: the literal holds the tile's number in
	/// the tile bank, the glyph shows the tile's picture and the tile viewer picks one.
	/// </summary>
	public class Conjure2DTileProvider : AbstractModelProvider
	{
		private static Conjure2DTileProvider instance = null;

		public static Conjure2DTileProvider Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new Conjure2DTileProvider();
				}
				return instance;
			}
		}

		private Conjure2DTileProvider()
		{
		}

		public override Type ModelIdentifierType
		{
			get
			{
				return typeof (int);
			}
		}

		private static Baltie2DTile GetTile(object cookie)
		{
			Baltie2DTile tile = cookie as Baltie2DTile;
			if (tile == null)
			{
				throw new ArgumentNullException("cookie");
			}
			return tile;
		}

		public override bool DrawImage(object cookie, Graphics g, int x, int y, int w, int h)
		{
			GetTile(cookie).DrawImage(g, x, y, w, h);
			return true;
		}

		public override bool DrawImage(object cookie, Graphics g, int x, int y)
		{
			GetTile(cookie).DrawImage(g, x, y);
			return true;
		}

		/// <summary>
		/// The cookie is the bank's tile of the number <paramref name="modelName"/>; text that is
		/// no number gives the empty tile.
		/// </summary>
		public override object CreateCookie(Glyph glyph, string modelName)
		{
			if (glyph == null)
			{
				throw new ArgumentNullException("glyph");
			}
			return Baltie2DTile.ConvertToTile(modelName);
		}

		public override void DestroyCookie(object cookie)
		{
			// A tile belongs to the bank and holds nothing for the glyph.
			GetTile(cookie);
		}

		public override Size GetImageSize(object cookie)
		{
			return GetTile(cookie).Size;
		}

		public override Rectangle GetImageRectangle(object cookie)
		{
			return new Rectangle(6, 1, 27, 27);
		}

		/// <summary>
		/// Shows the tile viewer and hands the chosen tile's number to <paramref name="callback"/>,
		/// or null when none was chosen.
		/// </summary>
		public override void Activate(SimpleDragDropController dragDropController, ModelViewerCallback callback, bool moveCursor, object highlightedObject)
		{
			if (callback == null)
			{
				throw new ArgumentNullException("callback");
			}
			Baltie2DTile tile = Baltie2DTilesViewerForm.ChooseTile();
			callback(tile == null || object.ReferenceEquals(tile, Baltie2DTile.None) ? null : tile.BankIndex.ToString(CultureInfo.InvariantCulture));
		}

		public override bool ShouldDrawBackground(object cookie)
		{
			return true;
		}
	}
}
