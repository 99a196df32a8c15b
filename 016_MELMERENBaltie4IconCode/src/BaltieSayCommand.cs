/*
 * Icon command that makes a character say a text. It stores the text and an Extended flag, copies
 * both on Clone, and compares texts in Matchs. Its tooltip shows the spoken text unless the icon
 * is in design mode or extended. Dynamic help points to the Say method of the character's
 * generated variable name.
 */
using System;
using System.Text;
using MELMEREN.SourceCode.UserData;
using MELMEREN.Localization;

namespace MELMEREN.Baltie4.IconCode
{
	[Serializable]
	[XMLAttribute("text", "Text", Default="")]
	[XMLAttribute("isExtended", "Extended", Default=false)]
	public class BaltieSayCommand : CharacterCommand, IExtendableCommand
	{
		/// <summary>
		/// Spoken text, persisted through the Text XML attribute with an empty default.
		/// </summary>
		protected StringValue text;
		protected BooleanValue isExtended;

		protected BaltieSayCommand(XmlLoaderInfo info) : base(info) { }


		#region Eigenschaften
		/// <summary>
		/// Enthält den Text der angezeigt wird.
		/// </summary>
		public StringValue Text
		{
			get { return this.text; }
		}

		#endregion

		#region IHelpPoint Member
		public override HelpResolverStrategy[] DynamicHelp
		{
			get
			{
				if (Character == null) return null;
				return new HelpResolverStrategy[] {
					new HelpResolverStrategyStaticMethod(
						Character.GenerateVariableName() + ".Say")
				};
			}
		}
		#endregion

		#region Methoden
		public override IconCommand Clone()
		{
			BaltieSayCommand clone = (BaltieSayCommand)base.Clone();
			clone.text.Value = this.text.Value;
			clone.isExtended.Value = this.isExtended.Value;
			return clone;
		}

		public override bool Matchs(IconCommand iconCommand, IconCommandMatchSettings settings)
		{
			if (!base.Matchs(iconCommand, settings)) return false;
			if (settings.MatchIconTypeOnly) return true;
			// Reached only when base.Matchs accepted the pair and more than the icon type must
			// match. The other command is cast to BaltieSayCommand, and ignoreCase is the inverse
			// of MatchCase, so with MatchCase false "Hi" matches "hi".
			return string.Compare(this.text.Value, ((BaltieSayCommand)iconCommand).text.Value, !settings.MatchCase) == 0;
		}
		#endregion

		protected override string CharacterToolTipName
		{
			get
			{
				// In design mode or when extended, the generic character tooltip is used.
				// Otherwise the localized ".ToolTip.Editable" text receives the spoken text,
				// passed through MakeToolTipSafeString, as its argument.
				if (this.DesignMode || this.IsExtended.Value)
				{
					return base.CharacterToolTipName;
				}
				return LocalizationManager.GetString(this.ToolTipBaseKey + ".ToolTip.Editable", this.MakeToolTipSafeString(this.text.Value));
			}
		}

		#region Konstruktoren
		public BaltieSayCommand(string text)
		{
			this.text = new StringValue(this, text);
			this.isExtended = new BooleanValue(this, false);
		}

		/// <summary>
		/// Starts with an empty text, matching the default of the Text XML attribute.
		/// </summary>
		public BaltieSayCommand() : this(string.Empty) { }
		#endregion



		/// <summary>
		/// Enthält die erweiterung oder verminderung.
		/// </summary>
		public BooleanValue IsExtended
		{
			get { return this.isExtended; }
		}

	}
}
