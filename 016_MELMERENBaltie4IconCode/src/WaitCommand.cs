/*
 * Wait macro command that stores its time as text together with an Extended flag. It is supported
 * only in the 2D, 3D and Console template categories and matches other waits by their text. Its
 * tooltip is built from the time: a leading minus picks the plain ".ToolTip" key, and anything
 * else picks ".ToolTip.ForKey". Dynamic help points to a console wait helper in Console templates
 * and to this.Panel.WaitForKey otherwise.
 */
using System;
using System.Text;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
	[Serializable]
	[XMLAttribute("isExtended", "Extended", Default=false)]
	[XMLAttribute("text", "Text")]
	public class WaitCommand : MacroCommand, IExtendableCommand
	{
		protected StringValue text;
		protected BooleanValue isExtended;


		#region Eigenschaften
		/// <summary>
		/// Die zeit in Sekunden die angehalten wird kann.
		/// </summary>
		public StringValue Text
		{
			get { return this.text; }
		}
		#endregion

		#region Methoden
		public override bool IsCommandSupported(Template template)
		{
			// A null template is rejected with ArgumentNullException rather than treated as
			// unsupported.
			if(template == null) throw new ArgumentNullException("template");
			return (template.Category == "2D" ||template.Category == "3D" ||  template.Category == "Console" );
		}

		public override bool Matchs(IconCommand iconCommand, IconCommandMatchSettings settings)
		{
			if (!base.Matchs(iconCommand, settings)) return false;
			if (settings.MatchIconTypeOnly) return true;
			// The case rule is the same as in the other text commands: with MatchCase false, "-2"
			// and "-2" match and letters compare without case.
			return string.Compare(this.text.Value, ((WaitCommand)iconCommand).text.Value, !settings.MatchCase) == 0;
		}

		public override IconCommand Clone()
		{
			WaitCommand clone = (WaitCommand)base.Clone();
			clone.text.Value = this.text.Value;
			clone.isExtended.Value = this.isExtended.Value;
			return clone;
		}
		#endregion

		#region Konstruktoren
		protected WaitCommand(XmlLoaderInfo info) : base(info) { }

		#endregion

		public override string ToolTip
		{
			get
			{
				if (this.DesignMode || this.IsExtended.Value) return base.ToolTip;
				// Example: the text "-2.5" loses its sign and becomes " 2.5 " followed by the
				// localized seconds word. "∞", with or without a minus, is first replaced by the
				// localized infinity text. An empty text stays empty, so only the key text is
				// shown.
				string timeValue = this.text.Value;
				if (timeValue.Length != 0)
				{
					// Stripping uses the negative sign of NumberFormatInfo, while the key choice
					// below tests the original text for a literal "-".
					if (timeValue.StartsWith(NumberFormatInfo.NegativeSign))
						timeValue = timeValue.Substring(NumberFormatInfo.NegativeSign.Length);
					if (timeValue == "∞")
						timeValue = MELMEREN.Localization.LocalizationManager.GetString(this.ToolTipBaseKey + ".ToolTip.Infinity");
					timeValue = " " + timeValue + " " + MELMEREN.Localization.LocalizationManager.GetString(ToolTipBaseKey + ".ToolTip.Seconds");
				}
				// Tests text.Value, not the stripped timeValue, so the sign still decides which
				// key is used.
				if (text.Value.Length> 0 && text.Value.StartsWith("-"))
				{
					return MELMEREN.Localization.LocalizationManager.GetString(ToolTipBaseKey + ".ToolTip") + MakeToolTipSafeString(timeValue);
				}
				else
				{
					return MELMEREN.Localization.LocalizationManager.GetString(ToolTipBaseKey + ".ToolTip.ForKey") + MakeToolTipSafeString(timeValue);
				}
			}
		}

		// HELPPOINTS
		#region IHelpPoint Member
		public override HelpResolverStrategy[] DynamicHelp
		{
			get {
				// Console templates get the console utility's WaitForKey; every other category
				// uses the panel's method.
				if (this.CurrentTemplateCategory == "Console")
				{
					return new HelpResolverStrategy[] {
						new HelpResolverStrategyStaticMethod(
							"MELMEREN.XUtility.XConsoleUtility.WaitForKey")
					};
				}
				return new HelpResolverStrategy[] {
					new HelpResolverStrategyStaticMethod(
						"this.Panel.WaitForKey")
				};
			}
		}
		#endregion

		#region Konstruktoren
		public WaitCommand(double timeout) : this(TimeoutToString(timeout)) { }
		/// <summary>
		/// Maps the infinities to "∞" and "-∞". Every other value, NaN included, is formatted with
		/// IconCommand.NumberFormatInfo, the same format whose negative sign the tooltip strips.
		/// </summary>
		public static string TimeoutToString(double timeout)
		{
			if (double.IsPositiveInfinity(timeout))
			{
				return "∞";
			}
			if (double.IsNegativeInfinity(timeout))
			{
				return "-∞";
			}
			return timeout.ToString(IconCommand.NumberFormatInfo);
		}

		/// <summary>
		/// An empty text makes the tooltip show only the ForKey text, with no time appended.
		/// </summary>
		public WaitCommand() : this("") { }
		public WaitCommand(string text)
		{
			this.text = new StringValue(this, text);
			this.isExtended = new BooleanValue(this, false);
		}
		#endregion

		#region Eigenschaften
		/// <summary>
		/// Enthält die erweiterung oder verminderung.
		/// </summary>
		public BooleanValue IsExtended
		{
			get { return this.isExtended; }
		}
		#endregion
	}
}
