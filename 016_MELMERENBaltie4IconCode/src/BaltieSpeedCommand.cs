/*
 * Icon command that sets a character's speed, keeping the speed as text so that infinity can be
 * stored as the "∞" sign. The constructors turn a number into that text, Matchs compares it, and
 * the tooltip shows it unless the icon is in design mode or extended.
 */
using System;
using System.Text;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.UserData;
using MELMEREN.Localization;

namespace MELMEREN.Baltie4.IconCode
{
    [Serializable]
    [XMLAttributeAttribute("isExtended", "Extended", Default = false)]
    [XMLAttributeAttribute("text", "Text")]
    public class BaltieSpeedCommand : CharacterCommand, IExtendableCommand
	{
		protected StringValue text;
		protected BooleanValue isExtended;
        
		protected BaltieSpeedCommand(XmlLoaderInfo info) : base(info)
		{
		}

        public StringValue Text
        {
            get { return text; }
        }

        public override IconCommand Clone()
		{
			BaltieSpeedCommand s = (BaltieSpeedCommand)base.Clone();
			s.text.Value = this.text.Value;
			s.isExtended.Value = this.isExtended.Value;
			return s;
		}

		/// <summary>
		/// Fails when the base check fails and succeeds on type alone when MatchIconTypeOnly is
		/// set. Otherwise it compares the speed texts, ignoring case unless MatchCase is set.
		/// </summary>
		public override bool Matchs(IconCommand iconCommand, IconCommandMatchSettings settings)
		{
			if (!base.Matchs(iconCommand, settings))
			{
				return false;
			}
			if (settings.MatchIconTypeOnly)
			{
				return true;
			}
			return string.Compare(this.text.Value, ((BaltieSpeedCommand)iconCommand).text.Value, !settings.MatchCase) == 0;
		}
        
		/// <summary>
		/// Returns null without a character; otherwise the help entries are the Speed property and
		/// the SetSpeed method on the character's generated variable name.
		/// </summary>
		public override HelpResolverStrategy[] DynamicHelp
		{
			get
			{
				if (Character == null)
				{
					return null;
				}
				HelpResolverStrategy[] strategyStaticProperty = new HelpResolverStrategy[2];
				strategyStaticProperty[0] = new HelpResolverStrategyStaticProperty(Character.GenerateVariableName() + ".Speed");
				strategyStaticProperty[1] = new HelpResolverStrategyStaticMethod(Character.GenerateVariableName() + ".SetSpeed");
				return strategyStaticProperty;
			}
		}
		
        public BooleanValue IsExtended
        {
            get { return isExtended; }
        }

        /// <summary>
        /// The default speed text is "5".
        /// </summary>
        public BaltieSpeedCommand() : this("5")
        {
        }

        /// <summary>
        /// Formats the number with IconCommand.NumberFormatInfo, except that positive infinity
        /// becomes "∞".
        /// </summary>
        public BaltieSpeedCommand(double speed) : this((double.IsPositiveInfinity(speed) ? "∞" : speed.ToString(IconCommand.NumberFormatInfo)))
        {
        }

        public BaltieSpeedCommand(string text)
        {
            this.text = new StringValue(this, text);
            isExtended = new BooleanValue(this, false);
        }

		public override string ToolTip
		{
			get
			{
                if (DesignMode || IsExtended.Value)
                {
                    return base.ToolTip;
                }
                // A stored "∞" is replaced by a localized word, then made tooltip-safe and placed
                // into the ToolTip.Editable string.
                return LocalizationManager.GetString(ToolTipBaseKey + ".ToolTip.Editable", new object[] { MakeToolTipSafeString(text.Value == "∞" ? LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.Speed.ToolTip.Infinity") : text.Value) });
			}
		}
	}
}
