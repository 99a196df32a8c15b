#region using
using System;
using System.Drawing;
using MELMEREN.XUtility;
using MELMEREN.Baltie4.IconCode;
using MELMEREN.Baltie4.Editor.Glyphs.Data;
using MELMEREN.IDE.Services;
#endregion

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	/// <summary>
	/// Glyph of a roundbracket bracket (<see cref="RoundBracketCommand"/>), drawn from the
	/// RoundBracketParenthesis strip like <see cref="BraceGlyph"/>.
	/// </summary>
	[Serializable]
	public class RoundBracketGlyph : ParenthesisGlyph
	{
		private static Bitmap parenthesisBitmap;
		private static int colorSchemaCount;

		protected RoundBracketGlyph(RoundBracketCommand command) : base(command)
		{
		}

		/// <summary>
		/// The strip must be 54 pixels high, two 27-pixel rows, and a whole multiple of 11 wide;
		/// the width fixes the schema count.
		/// </summary>
		static RoundBracketGlyph()
		{
			IResourceService resourceService = (IResourceService)XServiceManager.Services.GetService(typeof(IResourceService));
			parenthesisBitmap = resourceService.GetBitmap("MELMEREN.Baltie4.Editor.Images.RoundBracketParenthesis");

			if(parenthesisBitmap.Height != 54 || parenthesisBitmap.Width % 11 != 0)
			{
				throw new ApplicationException("RoundBracketParenthesis image is not valid.");
			}

			colorSchemaCount = parenthesisBitmap.Width / 11;
		}

		public override int ImageIndex
		{
			get
			{
				// Design mode shows one combined icon regardless of direction; the cells also key
				// the image cache, so opening and closing brackets differ.
				if(this.DesignMode)
					return 523;
				if(this.IconDirection != IconDirection.Down)
					return 527;
				return 526;
			}
		}

		/// <summary>
		/// A pair inserted from the table becomes an opening bracket followed directly by a new
		/// closing one, as <see cref="BraceGlyph"/> does.
		/// </summary>
		public override void AfterInsertedFromTable(bool focus, bool persistant, Glyph[] glyphs)
		{
			base.AfterInsertedFromTable(focus, persistant, glyphs);
			if(this.IconDirection == IconDirection.StartEnd && this.GlyphCollection != null)
			{
				this.IconDirection = IconDirection.Start;
				this.GlyphCollection.Insert(this.Index + 1, GlyphFactory.CreateInstance(new RoundBracketCommand(IconDirection.End)));
			}
		}

		protected override Bitmap GetParenthesisBitmap()
		{
			return parenthesisBitmap;
		}

		protected override int ColorSchemaCount
		{
			get
			{
				return colorSchemaCount;
			}
		}
	}
}
