/*
 * A command that holds text layout settings: horizontal alignment, line alignment and a multiline
 * flag. Each setting is wrapped in a value object owned by the command and mapped to an XML
 * attribute. Cloning copies the three values into the clone's value objects, and matching compares
 * all three unless only the icon type is requested.
 */
using System;
using System.Drawing;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
	[Serializable]
	[XMLAttribute("alignment", "Alignment")]
	[XMLAttribute("multiline", "Multiline", Default= false)]
	[XMLAttribute("lineAlignment", "LineAlignment")]
	public class DrawTextFormatCommand : IconCommand
	{
		private StringAlignmentValue lineAlignment;
		private StringAlignmentValue alignment;
		private BooleanValue multiline;
		
		protected DrawTextFormatCommand(XmlLoaderInfo info)
			: base(info)
		{
		}


		public DrawTextFormatCommand()
		{
			// Both alignments start at StringAlignment.Near and multiline starts off, the same as
			// the XML default for Multiline.
			lineAlignment	= new StringAlignmentValue(this, StringAlignment.Near);
			alignment		= new StringAlignmentValue(this, StringAlignment.Near);
			multiline		= new BooleanValue(this, false);
		}

		public override bool IsCommandSupported(Template template)
		{
			if (template == null)
				throw new ArgumentNullException("template");

			// Console templates are excluded here; only 2D, 3D and Windows accept this command.
			return template.Category == "2D" || template.Category == "3D" || template.Category == "Windows";
		}
		
		public override IconCommand Clone()
		{
			DrawTextFormatCommand textFormat	= (DrawTextFormatCommand)base.Clone();
			textFormat.lineAlignment.Value		= lineAlignment.Value;
			textFormat.alignment.Value			= alignment.Value;
			textFormat.multiline.Value			= multiline.Value;
			
			return textFormat;
		}
		
		public override bool Matchs(IconCommand iconCommand, IconCommandMatchSettings settings)
		{
			if (!base.Matchs(iconCommand, settings))
				return false;
			if (settings.MatchIconTypeOnly)
				return true;
				
			// Each of the three settings must be exactly equal, and MatchCase plays no part; Near
			// against Center on either alignment is a mismatch.
			return (lineAlignment.Value == ((DrawTextFormatCommand)iconCommand).lineAlignment.Value) && (multiline.Value == ((DrawTextFormatCommand)iconCommand).multiline.Value) && (alignment.Value == ((DrawTextFormatCommand)iconCommand).alignment.Value);
		}
	
		#region Properties
		public BooleanValue Multiline
		{
			get
			{
				return multiline;
			}
		}
		public StringAlignmentValue LineAlignment
		{
			get
			{
				return lineAlignment;
			}
		}
		public StringAlignmentValue Alignment
		{
			get
			{
				return alignment;
			}
		}
		#endregion
	}
}
