using MELMEREN.Baltie4.IconCode;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	internal partial class GlyphUserImageOverrideLoader
	{
		/// <summary>
		/// Gets or sets the picture number the user gave the glyph's command (a method header or
		/// call); null for a command without one.
		/// </summary>
		public string UserImage
		{
			get
			{
				IHasUserImage command = glyph.IconCommand as IHasUserImage;
				return command != null ? command.UserImage.Value : null;
			}
			set
			{
				IHasUserImage command = glyph.IconCommand as IHasUserImage;
				if (command != null)
					command.UserImage.Value = value;
			}
		}
	}
}
