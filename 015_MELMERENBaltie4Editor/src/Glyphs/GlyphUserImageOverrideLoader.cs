/*
 * Works out the image-list index a text glyph uses when a user image override applies. On first
 * use, ParseUserImage fills UserImage from the editor's "Glyphs.UserImageOverrides" designer
 * variable, matching entries by the glyph text and choosing the call or plain image by isCall. It
 * then caches that string and parses it into UserImageIndex, which is -1 when the string is absent
 * or out of range. Later calls parse again only if UserImage no longer matches the cached copy.
 */
using System;

using MELMEREN.Baltie4.IconCode;
using MELMEREN;
using MELMEREN.Baltie4.Editor.Glyphs;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	internal partial class GlyphUserImageOverrideLoader : DisposableObject
	{
		private TextGlyph glyph;
		private BaltieEditorControl editor;
		
		private bool isCall;
		private bool userImageLoaded;
		private string userImage;

		protected override void Dispose(bool disposing)
		{
 			 base.Dispose(disposing);

			// Drops the glyph and editor references and resets the index to -1.
			editor = null;
			glyph = null;
			userImage = null;
			userImageIndex = -1;
		}

		public BaltieEditorControl Editor
		{
			get
			{
				// An editor passed to the constructor takes precedence over the glyph's own
				// editor.
				if(editor != null)
					return editor;

				return glyph.Editor;
			}
		}

		public string Text
		{
			get
			{
				return glyph.Text;
			}
		}

		public GlyphUserImageOverrideLoader(TextGlyph glyph) : this(glyph, false)
		{
			
		}

		private int userImageIndex = -1;

		public GlyphUserImageOverrideLoader(TextGlyph glyph, bool isCall)
		{
			this.isCall = isCall;
			this.glyph = glyph;
		}

		public GlyphUserImageOverrideLoader(TextGlyph glyph, bool isCall, BaltieEditorControl editor)
		{
			this.isCall = isCall;
			this.glyph = glyph;
			this.editor = editor;
		}

		public int UserImageIndex
		{
			get { return userImageIndex; }
		}

		public bool HasUserImageOverride
		{
			get { return userImage != null && userImage.Length > 0; }
		}

		public void ParseUserImage()
		{
			// Runs on the first call or when UserImage differs from the cached string; otherwise
			// the earlier index stands.
			if(!userImageLoaded || UserImage != userImage)
			{
				double dSeed = 0;

				if(!userImageLoaded && Editor != null)
				{
					if (UserImage == null || UserImage.Length == 0)
					{
						UserImageOverrideCollection items = (UserImageOverrideCollection)Editor.DesignerVariables["Glyphs.UserImageOverrides"];
					
						if(items != null)
						{
							foreach (UserImageOverride dataobj in (SourceCode.UserData.DataObject.DataObjectCollection)items)
							{
								// The loop does not stop at a match, so if several entries share
								// the name, the last one sets UserImage.
								if (dataobj.Name == this.Text)
								{
									if(isCall)
									{
										UserImage = dataobj.CallUserImage.Value;
									}
									else
									{
										UserImage = dataobj.UserImage.Value;
									}
								}
							}
						}
					}
				}

				userImage = UserImage;

				// Integer style rejects decimals. Example: with 10 images, "5" gives 5, while
				// "12", "-1", an empty string or non-numeric text give -1.
				bool bValue = HasUserImageOverride && double.TryParse(userImage, System.Globalization.NumberStyles.Integer, IconCommand.NumberFormatInfo, out dSeed);
				if (!bValue || 
					dSeed < 0 ||
					dSeed >= GraphicsTheme.ImageList.Images.Count)
				{
					userImageIndex = -1;
				}
				else
				{
					userImageIndex = (int)dSeed;
				}
				// Marks the designer lookup as done, so later calls skip it and only reparse a
				// changed UserImage.
				userImageLoaded = true;

			}			
		}

		public void Copy(GlyphUserImageOverrideLoader source)
		{
			// Copies only the cached parse state, leaving this loader's glyph, editor and isCall
			// unchanged.
			userImage = source.userImage;
			userImageIndex = source.userImageIndex;
			userImageLoaded = source.userImageLoaded;
		}
	}
}
