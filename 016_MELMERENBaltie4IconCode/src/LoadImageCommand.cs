/*
 * Describes the LoadImage macro command, which carries an editable text argument and an extended
 * flag, both serialized as XML attributes (text defaults to empty, extended to false). It is
 * offered in any programming-category template. Two commands match when the base check passes and,
 * unless only the icon type matters, their texts compare equal under the case setting. Clone
 * carries both values across, and the tooltip shows the text unless the command is in design mode
 * or extended.
 */
using System;
using System.CodeDom;

using MELMEREN.CodeCompletion;
using MELMEREN.Parser;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.Languages;
using MELMEREN.SourceCode.UserData;
using MELMEREN.Tools;
using MELMEREN.Localization;

namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// Represents the IconCode Macro command "LoadImage".
	/// </summary>
	[XMLAttribute("isExtended", "Extended", Default = false)]
	[XMLAttribute("text", "Text", Default="")]
	[Serializable]
	public class LoadImageCommand : MacroCommand, IExtendableCommand
	{
		#region Fields

        /// <summary>The text to parse.</summary>
		protected StringValue text;
		/// <summary>Is the command extended?</summary>
		protected BooleanValue isExtended;

		#endregion

		#region Properties

		public StringValue Text
		{
			get { return text; }
		}

		#endregion

		#region Methods

		#region Overridden methods

		public override IconCommand Clone()
		{
			// After the base copy, the text and extended state are written into the copy's own
			// value objects.
			LoadImageCommand c = (LoadImageCommand)base.Clone();
			c.text.Value = text.Value;
			c.isExtended.Value = this.isExtended.Value;
			return c;
		}

        public override bool IsCommandSupported(Template template)
        {
            // A null template is rejected rather than treated as unsupported.
            if(template == null)
                throw new ArgumentNullException("template");

			return template.IsProgrammingCategory;
        }

		public override bool Matchs(IconCommand iconCommand, IconCommandMatchSettings settings)
		{
			if(!base.Matchs(iconCommand, settings))
				return false;

			if(settings.MatchIconTypeOnly)
				return true;

			// The cast throws InvalidCastException if the other command is not a LoadImageCommand.
			// When MatchCase is false, "Cat.png" matches "cat.PNG".
			return string.Compare(text.Value, ((LoadImageCommand)iconCommand).text.Value, !settings.MatchCase) == 0;
		}

		#endregion

		#region Constructors

		protected LoadImageCommand(XmlLoaderInfo info)
			: base(info)
		{
		}

		/// <summary>
		/// Creates a LoadImage command with no arguments.
		/// </summary>
		public LoadImageCommand()
			: this(String.Empty)
		{
		}

		/// <summary>
		/// Creates a LoadImage command with the specified text.
		/// </summary>
		/// <param name="text">The text to parse.</param>
        public LoadImageCommand(string text)
        {
			// Both value objects are created with this command as owner, and new commands start
			// non-extended.
			this.text = new StringValue(this, text);
			this.isExtended = new BooleanValue(this, false);
        }

		#endregion

        public override HelpResolverStrategy[] DynamicHelp
        {
            get
            {
                // A new array is built on each call, and it points help at Bitmap.FromFile.
                return new HelpResolverStrategy[]
                {
                    new HelpResolverStrategyStaticMethod("Bitmap.FromFile")
                };
            }
        }

        public override string ToolTip
        {
            get
            {
                // Extended or design-mode commands fall back to the base tooltip. Otherwise the
                // localized ".ToolTip.Editable" text is filled with the sanitized argument.
                if(DesignMode || IsExtended.Value) return base.ToolTip;

				return LocalizationManager.GetString(this.ToolTipBaseKey + ".ToolTip.Editable",
                    MakeToolTipSafeString(text.Value));
            }
        }

        public BooleanValue IsExtended
        {
			get { return isExtended; }
        }
		#endregion
    }
}
