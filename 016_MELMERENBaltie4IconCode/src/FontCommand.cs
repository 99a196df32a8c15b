/*
 * A command that describes a font by family name, size and style, plus an extended flag, each held
 * in a value object and mapped to an XML attribute. Every constructor chains down to the one that
 * takes the style as an int, so every path creates all four values. The defaults are Tahoma, 8
 * points, regular. Matching compares the family under the case setting and the size and style
 * exactly. The tooltip shows the family and size unless the command is in design mode or extended.
 */
using System;
using System.Drawing;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
	[Serializable]
	[XMLAttribute("isExtended", "Extended", Default= false)]
	[XMLAttribute("style", "Style")]
	[XMLAttribute("fontFamily", "FontFamily")]
	[XMLAttribute("size", "Size")]
	public class FontCommand : IconCommand, IExtendableCommand
	{
		protected BooleanValue isExtended;

		private StringValue fontFamily;
		private Int32Value style;
		private SingleValue size;
		
		protected FontCommand(XmlLoaderInfo info)
			: base(info)
		{
		}


		public FontCommand(string fontFamily, float size)
			: this(fontFamily, size, FontStyle.Regular)
		{
		}
		public FontCommand(string fontFamily)
			: this(fontFamily, 8.0f)
		{
		}
		public FontCommand()
			: this("Tahoma")
		{
		}
		/// <summary>
		/// Takes the family name, size and style from an existing Font; a null font fails on the
		/// member access.
		/// </summary>
		public FontCommand(Font font)
			: this(font.FontFamily.Name, font.Size, font.Style)
		{
		}
		public FontCommand(string fontFamily, float size, FontStyle fontStyle)
			: this(fontFamily, size, (int)fontStyle)
		{
		}
		public FontCommand(string fontFamily, float size, int fontStyle)
		{
			this.fontFamily	= new StringValue(this, fontFamily);
			this.size		= new SingleValue(this, size);
			// Style is stored as the integer value of the FontStyle flags; for example Bold |
			// Italic is stored as 3.
			this.style		= new Int32Value(this, fontStyle);
			this.isExtended	= new BooleanValue(this, false);
		}
		
		public override bool IsCommandSupported(Template template)
		{
			if (template == null)
				throw new ArgumentNullException("template");

			return true;
		}
		
		public override IconCommand Clone()
		{
			FontCommand fc= (FontCommand)base.Clone();
			fc.fontFamily.Value= fontFamily.Value;
			fc.size.Value		= size.Value;
			fc.style.Value		= style.Value;
			fc.isExtended.Value		= isExtended.Value;
			
			return fc;
		}
		
		public override bool Matchs(IconCommand iconCommand, IconCommandMatchSettings settings)
		{
			if (!base.Matchs(iconCommand, settings))
				return false;
			if (settings.MatchIconTypeOnly)
				return true;
				
			// The extended flag takes no part in matching, and size is compared as an exact float,
			// so 8.0 and 8.00001 differ.
			return string.Compare(fontFamily.Value, ((FontCommand)iconCommand).fontFamily.Value, !settings.MatchCase) == 0 && size.Value == ((FontCommand)iconCommand).size.Value &&  style.Value == ((FontCommand)iconCommand).style.Value;
		}

		public BooleanValue IsExtended
		{
			get
			{
				return isExtended;
			}
		}

		public override HelpResolverStrategy[] DynamicHelp
		{
			get
			{
				// Help points at System.Drawing.Font whatever the stored values are.
				return new HelpResolverStrategy[] { new HelpResolverStrategyStaticMethod("System.Drawing.Font") };
			}
		}

		public override string ToolTip
		{
			get
			{
				// Design mode or the extended form uses the base tooltip; otherwise the localized
				// editable string is filled with the family and the size formatted in invariant
				// culture, so 8.5 gives "8.5".
				if (DesignMode || ((IExtendableCommand)this).IsExtended.Value)
					return base.ToolTip;
				return MELMEREN.Localization.LocalizationManager.GetString(ToolTipBaseKey + ".ToolTip.Editable", MakeToolTipSafeString(fontFamily.Value), MakeToolTipSafeString(size.Value.ToString(System.Globalization.CultureInfo.InvariantCulture)));
			}
		}
		
		#region Properties

		public StringValue FontFamily
		{
			get
			{
				return fontFamily;
			}
		}
		public Int32Value Style
		{
			get
			{
				return style;
			}
		}
		public SingleValue Size
		{
			get
			{
				return size;
			}
		}

		#endregion
	}
}
