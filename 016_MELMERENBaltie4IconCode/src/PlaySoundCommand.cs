/*
 * A macro command holding a sound text and an extended flag, offered in 2D and 3D templates. Both
 * values are persisted as the "Text" and "Extended" attributes and copied into a clone. Matching
 * compares the text after the base comparison succeeds. The tooltip shows the text unless in
 * design mode or extended, and dynamic help points at AudioTable.AddAudio on BaltieSpace for 3D
 * templates and on BaltieArea otherwise.
 */
using System;
using System.Resources;

using MELMEREN.IDE;
using MELMEREN.XUtility;

using MELMEREN.SourceCode;
using MELMEREN.SourceCode.UserData;
using MELMEREN.Localization;


namespace MELMEREN.Baltie4.IconCode {
	/// <summary>Summary description for PlaySoundCommand.</summary>
	[Serializable]
	[XMLAttribute("isExtended", "Extended", Default=false)]
	[XMLAttribute("text"      , "Text")]
	public class PlaySoundCommand : MacroCommand, IExtendableCommand {
		protected StringValue text;
		protected BooleanValue isExtended;
		public StringValue Text { get { return text; } }
		public override bool IsCommandSupported(Template template) {
			if(template==null) throw new ArgumentNullException("template");
			
			return template.Category==Template.TwoDCategory || template.Category==Template.ThreeDCategory;
		}

		public override IconCommand Clone() {
			PlaySoundCommand command = (PlaySoundCommand) base.Clone();
			// Copies the text and flag into the value objects the clone already holds.
			command.text.Value       = text.Value;
			command.isExtended.Value = isExtended.Value;
			return command;
		}

		public override bool Matchs(IconCommand iconCommand, IconCommandMatchSettings settings) {
			if(!base.Matchs(iconCommand, settings)) return false;
			// When only icon types are compared, the base result decides.
			if(settings.MatchIconTypeOnly) return true; 
			// Case is ignored unless MatchCase is set, so "Beep.wav" and "beep.wav" match only
			// with MatchCase off; two null texts compare equal.
			return string.Compare(text.Value, ((PlaySoundCommand)iconCommand).text.Value, !settings.MatchCase)==0;
		}

		protected PlaySoundCommand(XmlLoaderInfo info) : base(info) {
		}
		/// <summary>
		/// The default sound text is empty, not null.
		/// </summary>
		public PlaySoundCommand() : this(string.Empty) {
		}
		public PlaySoundCommand(string text) : base() {
			this.text 		= new StringValue(this, text);
			isExtended		= new BooleanValue(this, false);
		}

		public override string ToolTip { get {
			// In design mode or when extended, the base tooltip is shown instead of the editable
			// text.
			if(DesignMode || IsExtended.Value) return base.ToolTip;
			return LocalizationManager.GetString(ToolTipBaseKey + ".ToolTip.Editable", MakeToolTipSafeString(text.Value));
		} }

		public override HelpResolverStrategy[] DynamicHelp { get {
			// Every template category other than 3D, including 2D, gets the BaltieArea help
			// target.
			if(CurrentTemplateCategory==Template.ThreeDCategory) {
				return new HelpResolverStrategy[] {
							new HelpResolverStrategyStaticMethod("this.BaltieSpace.AudioTable.AddAudio")
					   };
			}
			return new HelpResolverStrategy[] {
							new HelpResolverStrategyStaticMethod("this.BaltieArea.AudioTable.AddAudio")
				   };
		} }

		/// <summary>
		/// Gets whether the command is extended.
		/// </summary>
		/// <value>The value.</value>
		public BooleanValue IsExtended {
			get { return isExtended; }
		} 

	}
}
