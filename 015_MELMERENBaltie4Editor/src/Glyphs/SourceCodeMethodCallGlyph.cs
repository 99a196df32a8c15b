using System;
using System.Drawing;
using MELMEREN.Baltie4.Editor.Glyphs.Data;
using MELMEREN.Baltie4.IconCode;
using MELMEREN.SourceCode;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	/// <summary>
	/// Glyph of a call of a method of the pupil's class (<see cref="SourceCodeMethodCallCommand"/>):
	/// the call picture at the left edge and the method's name, edited as text. A method given a
	/// picture of its own (user image) shows only that picture, in one cell.
	/// </summary>
	[Serializable]
	public class SourceCodeMethodCallGlyph : TextGlyph
	{
		private GlyphUserImageOverrideLoader userImageLoader;

		protected SourceCodeMethodCallGlyph(SourceCodeMethodCallCommand command) : base(command)
		{
			this.userImageLoader = new GlyphUserImageOverrideLoader(this, true);
		}

		public SourceCodeMethodCallCommand SourceCodeMethodCallCommand
		{
			get { return (SourceCodeMethodCallCommand)IconCommand; }
		}

		/// <summary>
		/// Gets or sets the picture number the method was given, or an empty string.
		/// </summary>
		public string UserImage
		{
			get { return SourceCodeMethodCallCommand.UserImage.Value; }
			set { SourceCodeMethodCallCommand.UserImage.Value = value; }
		}

		public override IStringValue GetEditingStringValue()
		{
			return SourceCodeMethodCallCommand.Name;
		}

		public override int ImageIndex
		{
			// Cell of the command's picture in the standard glyph strip.
			get { return 529; }
		}

		protected override Rectangle Margin
		{
			// The wide left margin leaves room for the icon drawn over the left edge.
			get { return new Rectangle(43, 1, 4, 1); }
		}

		protected override void DrawContent(DrawGlyphEventArgs e)
		{
			userImageLoader.ParseUserImage();
			if (userImageLoader.UserImageIndex != -1)
			{
				GraphicsTheme.ImageList.Draw(e.Graphics, e.Bounds.X + 1, e.Bounds.Y + 1, userImageLoader.UserImageIndex);
				return;
			}
			base.DrawContent(e);
			GraphicsTheme.ImageList.Draw(e.Graphics, e.Bounds.X + 1, e.Bounds.Y + 1, ImageIndex);
		}

		protected internal override double MeasureGlyph(Graphics g)
		{
			userImageLoader.ParseUserImage();
			if (userImageLoader.UserImageIndex != -1)
				return 1;
			return base.MeasureGlyph(g);
		}

		public override Glyph Clone()
		{
			SourceCodeMethodCallGlyph glyph = (SourceCodeMethodCallGlyph)base.Clone();
			glyph.userImageLoader = new GlyphUserImageOverrideLoader(glyph, true);
			glyph.userImageLoader.Copy(this.userImageLoader);
			return glyph;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && userImageLoader != null)
				userImageLoader.Dispose();
			base.Dispose(disposing);
		}
	}
}
