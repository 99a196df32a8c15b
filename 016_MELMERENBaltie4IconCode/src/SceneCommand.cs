/*
 * Scene icon commands that carry an editable text and an "extended" flag. The abstract base
 * matches commands by their text and shows that text in its tooltip unless in design mode or
 * extended. SaveSceneCommand is offered only in 2D and 3D templates and points help at the
 * scene-saving method of the area or space object.
 */
using System;
using System.ComponentModel;

namespace MELMEREN.Baltie4.IconCode
{
	using MELMEREN.SourceCode.UserData;
	using MELMEREN.SourceCode;

	[Serializable]
	[XMLAttribute("isExtended", "Extended", Default = false)]
	[XMLAttribute("text", "Text")]
	public abstract class SceneCommand : MacroCommand, IExtendableCommand
	{
		protected StringValue text;

		protected BooleanValue isExtended;


		protected SceneCommand(XmlLoaderInfo info) : base (info) {}

		public SceneCommand()
			: base()
		{
		}


		public StringValue Text
		{
			get { return text; }
		}

		public override bool Matchs( IconCommand iconCommand, IconCommandMatchSettings settings )
		{
			if (!base.Matchs(iconCommand, settings))
				return false;

			if (settings.MatchIconTypeOnly)
				return true;

			// Case is ignored unless settings ask for MatchCase, e.g. "Level" and "level" match
			// when MatchCase is off.
			return ( String.Compare( text.Value, ((SceneCommand)iconCommand).text.Value, !settings.MatchCase ) == 0 );
		}

		#region Override OnToolTip

		public override string ToolTip
		{
			get
			{
				// Outside design mode, a non-extended command shows the localized editable tooltip
				// with the text filled in.
				if (DesignMode || IsExtended.Value)
					return base.ToolTip;
				else
					return MELMEREN.Localization.LocalizationManager.GetString(ToolTipBaseKey + ".ToolTip.Editable", Text.Value);
			}
		}

		#endregion

		#region IExtendableCommand Member

		public BooleanValue IsExtended
		{
			get { return isExtended; }
		}

		#endregion
	}

	[Serializable]
	public class SaveSceneCommand : SceneCommand
	{
		public override bool IsCommandSupported(Template template)
		{
			if (template == null)
				throw new ArgumentNullException("template");

			// Unlike character commands, this makes no project template check.
			return (template.Category == "2D"
				|| template.Category == "3D");
		}

		public override IconCommand Clone()
		{
			SaveSceneCommand clone = (SaveSceneCommand)base.Clone();

			clone.text.Value = this.text.Value;

			clone.isExtended.Value = this.isExtended.Value;

			return clone;
		}


		protected SaveSceneCommand(XmlLoaderInfo info) : base(info) {}

		/// <summary>
		/// Delegates with an empty text; both value holders are created in the text constructor.
		/// </summary>
		public SaveSceneCommand()
			: this(String.Empty)
		{
		}

		public SaveSceneCommand(string text)
			: base()
		{
			this.text = new StringValue(this, text);
			this.isExtended = new BooleanValue(this, false);
		}

        public override HelpResolverStrategy[] DynamicHelp
        {
            get 
            {
				// The help target follows the current template category: "3D" uses BaltieSpace,
				// and any other value uses BaltieArea.
				if (base.CurrentTemplateCategory == "3D")
					return new HelpResolverStrategy[] { new HelpResolverStrategyStaticMethod("this.BaltieSpace.SaveScene")};
				else
					return new HelpResolverStrategy[] { new HelpResolverStrategyStaticMethod("this.BaltieArea.SaveScene")};
            }
        }
    }
}
