/*
 * Two comment-style commands: one carries a single text value, and a subclass adds an image
 * identifier and a tooltip while passing empty text to its base. Each level clones and matches its
 * own values after the base has done so. The subclass's checks are therefore added on top of the
 * text comparison. Text comparisons ignore case unless the match settings ask for case matching.
 */
using System;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
	[Serializable]
	[XMLAttribute("text", "Text")]
	public class TextCommentCommand : WhitespaceCommand
	{
		protected StringValue text;
		
		protected TextCommentCommand(XmlLoaderInfo info)
			: base(info)
		{
		}

		
		/// <summary>
		/// Defaults to empty text rather than null.
		/// </summary>
		public TextCommentCommand()
			: this(string.Empty)
		{
		}
		public TextCommentCommand(string text)
		{
			this.text= new StringValue(this, text);
		}
		
		public StringValue Text
		{
			get
			{
				return text;
			}
		}
		
		public override IconCommand Clone()
		{
			TextCommentCommand cloned= (TextCommentCommand)base.Clone();
			cloned.text.Value= text.Value;
			return cloned;
		}
		
		public override bool Matchs(IconCommand iconCommand, IconCommandMatchSettings settings)
		{
			if (!base.Matchs(iconCommand, settings))
				return false;
			if (settings.MatchIconTypeOnly)
				return true;

			// The ignoreCase argument is the inverse of MatchCase, and zero means equal, so "Note"
			// and "note" match only when MatchCase is false.
			return string.Compare(text.Value, ((TextCommentCommand)iconCommand).text.Value, !settings.MatchCase) == 0;
		}
	}
	
	[XMLAttribute("image", "Image")]
	[XMLAttribute("toolTip", "ToolTip")]
	public class ImageCommentCommand : TextCommentCommand
	{
		protected StringValue image;
		protected StringValue toolTip;
		
		protected ImageCommentCommand(XmlLoaderInfo info)
			: base(info)
		{
		}

		public override string GetName()
		{
			// Appends the tooltip to the base name with an underscore, so a base name X and
			// tooltip Y give "X_Y".
			return base.GetName() + "_" + toolTip.Value;
		}
		public ImageCommentCommand()
			: this(string.Empty, string.Empty)
		{
		}
		/// <summary>
		/// Stores the numeric image id as invariant-culture text; for example 42 becomes "42".
		/// </summary>
		public ImageCommentCommand(string toolTip, int imageId)
			: this(toolTip, imageId.ToString(System.Globalization.CultureInfo.InvariantCulture))
		{
		}
		public ImageCommentCommand(string toolTip, string imageId)
			: base(string.Empty)
		{
			this.toolTip= new StringValue(this, toolTip);
			this.image= new StringValue(this, imageId);
		}
		
		public override bool Matchs(IconCommand iconCommand, IconCommandMatchSettings settings)
		{
			if (!base.Matchs(iconCommand, settings))
				return false;
			if (settings.MatchIconTypeOnly)
				return true;

			// The tooltip and the image must both be equal under the same case rule, in addition
			// to the text match done by the base.
			return string.Compare(toolTip.Value, ((ImageCommentCommand)iconCommand).toolTip.Value, !settings.MatchCase) == 0 && string.Compare(image.Value, ((ImageCommentCommand)iconCommand).image.Value, !settings.MatchCase) == 0;
		}
		
		public StringValue Image
		{
			get
			{
				return image;
			}
		}
		
		public override IconCommand Clone()
		{
			ImageCommentCommand cloned= (ImageCommentCommand)base.Clone();
			cloned.toolTip.Value= toolTip.Value;
			cloned.image.Value= image.Value;
			return cloned;
		}
	}
}
