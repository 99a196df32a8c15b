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
	/// Summary description for BraceGlyph.
	/// </summary>
	[
	Serializable
	]
	public class BraceGlyph : ParenthesisGlyph
	{
		private static Bitmap bracesBitmap;
		private static int colorSchemaCount;

		public override int ImageIndex
		{
			get 
			{
				// Design mode shows one combined icon regardless of direction.
				if(this.DesignMode)
					return 103;

				if(this.IconDirection != IconDirection.Down) 
				{
					return 5;
				}
				return 4;
			}
		}
		/// <summary>
		/// A pair inserted from the table becomes an opening brace followed directly by a new
		/// closing brace.
		/// </summary>
		public override void AfterInsertedFromTable(bool focus, bool persistant, Glyph[] glyphs)
		{
			base.AfterInsertedFromTable (focus, persistant, glyphs);
			if(this.IconDirection == IconDirection.OpenClose) 
			{
				this.IconDirection = IconDirection.Down;
				if(this.GlyphCollection != null) 
				{
					this.GlyphCollection.Insert(this.Index + 1, GlyphFactory.CreateInstance(new BraceCommand(IconDirection.Up)));
				}
			}
		}

		protected BraceGlyph() : this(new BraceCommand())
		{
		}

		protected BraceGlyph(BraceCommand command) : base(command)
		{
		}

		/// <summary>
		/// The strip must be 54 pixels high, two 27-pixel rows, and a whole multiple of 11 wide;
		/// the width fixes the schema count. A missing resource service fails here.
		/// </summary>
		static BraceGlyph()
		{
			IResourceService resourceService = (IResourceService)XServiceManager.Services.GetService(typeof(IResourceService));
			bracesBitmap = resourceService.GetBitmap("MELMEREN.Baltie4.Editor.Images.BraceParenthesis");

			if(bracesBitmap.Height != 54) 
			{
				throw new ApplicationException("BraceParenthesis image is not valid.");
			}

			if(bracesBitmap.Width % 11 != 0) 
			{
				throw new ApplicationException("BraceParenthesis image is not valid.");
			}

			colorSchemaCount = bracesBitmap.Width / 11;
		}

		protected override Bitmap GetParenthesisBitmap()
		{
			return bracesBitmap;
		}

		protected override int ColorSchemaCount
		{
			get
			{
				return colorSchemaCount;
			}
		}
		
		/// <summary>
		/// Unlike the base class, this skips the comment-section recalculation and only reloads the
		/// image and indentation.
		/// </summary>
		protected override void OnCommandChanged (object sender, MELMEREN.SourceCode.ChangeEventArgs e)
		{
			ReloadImage();
			this.IsIndent = IconDirection == IconDirection.Down;
			base.OnCommandChanged (sender, e);
		}
	}
}
