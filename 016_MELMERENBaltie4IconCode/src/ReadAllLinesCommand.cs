/*
 * A macro command standing for reading every line of a file, holding the file text and an extended
 * flag. It is offered only in programming templates, and its help points at
 * System.IO.File.ReadAllLines.
 */
using System;
using MELMEREN.Baltie4;
using MELMEREN.Baltie4.IconCode;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.UserData;
using MELMEREN.Localization;

namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// An information that the code reads the entire contents of a file into a 
	/// string array, containing the strings that are stored in the file.
	/// </summary>
	[Serializable]
	[XMLAttribute("isExtended", "Extended", Default = false)]
	[XMLAttribute("text", "Text", Default = "")]
	public class ReadAllLinesCommand : MacroCommand, IExtendableCommand
	{
		#region Data values
		protected StringValue text;
		protected BooleanValue isExtended;
		#endregion

		#region Properties
		public StringValue Text
		{
			get
			{
				return text;
			}
		}
		#endregion

		#region Flow control
		public override IconCommand Clone()
		{
			ReadAllLinesCommand newCmd = (ReadAllLinesCommand) base.Clone();
			// Both values are copied into the clone's value objects.
			newCmd.text.Value = text.Value;
			newCmd.isExtended.Value = isExtended.Value;
			return newCmd;
		}
		#endregion

		#region IIconCommand Members
		public override bool IsCommandSupported(Template template)
		{
			if (template == null)
			{
				throw new ArgumentNullException("template");
			}

			return template.IsProgrammingCategory;
		}
		#endregion

		public override bool Matchs(IconCommand iconCommand, IconCommandMatchSettings settings)
		{
			if (!base.Matchs(iconCommand, settings))
				return false;

			if (settings.MatchIconTypeOnly)
				return true;

			ReadAllLinesCommand cmd = (ReadAllLinesCommand) iconCommand;
			// Texts compare case-insensitively unless MatchCase is set; for example, "Data.txt"
			// and "data.txt" match only when MatchCase is false. With MatchIconTypeOnly the text
			// is not compared at all.
			return String.Compare(text.Value, cmd.text.Value, !settings.MatchCase) == 0;
		}

		#region Constructors
		protected ReadAllLinesCommand(XmlLoaderInfo info)
			: base(info)
		{
		}

		/// <summary>
		/// Starts with an empty text, matching the "Text" attribute's default.
		/// </summary>
		public ReadAllLinesCommand()
			: this(String.Empty)
		{
		}

		public ReadAllLinesCommand(string text)
		{
			this.text = new StringValue(this, text);
			this.isExtended = new BooleanValue(this, false);
		}
		#endregion

		public override HelpResolverStrategy[] DynamicHelp
		{
			get
			{
				return new HelpResolverStrategy[] 
						{ 
							new HelpResolverStrategyStaticMethod("System.IO.File.ReadAllLines"),
						};
			}
		}

		public override string ToolTip
		{
			get
			{
				// In design mode or once extended, the base tooltip is shown. Otherwise the text
				// is escaped with MakeToolTipSafeString and placed into the editable tooltip
				// string.
				if (DesignMode || IsExtended.Value)
					return base.ToolTip;

				return LocalizationManager.GetString(ToolTipBaseKey + ".ToolTip.Editable",
					MakeToolTipSafeString(text.Value));
			}
		}

		public BooleanValue IsExtended
		{
			get { return isExtended; }
		}
	}
}
