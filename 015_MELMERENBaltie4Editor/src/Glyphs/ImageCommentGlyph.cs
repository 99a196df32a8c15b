/*
 * Shows an image comment as a glyph that can't be edited, on a dark gray background. Each command
 * change converts the command's Image value to an integer and stores it, and ImageIndex returns
 * that number. The image is drawn with the disabled-image attributes, and AlwaysJoin is always
 * true.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Imaging;

using MELMEREN.SourceCode;

using MELMEREN.Baltie4.IconCode;
using MELMEREN.Baltie4.Editor.Glyphs.Data;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	/// <summary>
	/// Summary description for CommentGlyph
	/// </summary>
	[Serializable]
	public class ImageCommentGlyph: CachedImageGlyph
	{
		public override bool Editable
		{
			get 
			{
				return false;
			}
		}

		protected ImageCommentGlyph(ImageCommentCommand command):base(command)
		{
			BackColor = GraphicsTheme.DarkGray;
		}
		protected override void OnCommandChanged(object sender, ChangeEventArgs e)
		{
			base.OnCommandChanged (sender, e);
			// ImageCommentCommand casts IconCommand, so the null check keeps Image from being read
			// before a command is attached.
			if (IconCommand != null)
			{
				imageId = Convert.ToInt32(ImageCommentCommand.Image.Value);
			}
		}

		protected ImageCommentGlyph():this(new ImageCommentCommand())
		{
		}

		/// <summary>
		/// Only OnCommandChanged sets this, so ImageIndex follows the last command change.
		/// </summary>
		private int imageId;

		public override int ImageIndex
		{
			get {return imageId;}
		}

		protected internal override bool AlwaysJoin
		{
			get
			{
				return true;
			}
		}

		protected override ImageAttributes GetStandartImageAttributes()
		{
			return GetImageDisabledImageAttributes();
		}

		public ImageCommentCommand ImageCommentCommand
		{
			get {return (ImageCommentCommand)IconCommand;}
		}

		protected override ImageAttributes GetImageAttributes()
		{
			return base.GetImageAttributes ();
		}
	}
}
