/*
 * Describes the RENSANIADrawImage macro command, which holds a text argument and an extended flag
 * serialized as XML attributes, with Extended defaulting to true in XML. Unlike LoadImage, it is
 * offered only in programming templates whose category is "2D". Matching, cloning and tooltips
 * follow the same pattern: base check, then text comparison under the case setting, both values
 * copied on clone, and the text shown in the tooltip unless the command is extended or in design
 * mode.
 */
using System;
using System.CodeDom;

using MELMEREN.CodeCompletion;
using MELMEREN.Parser;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.UserData;
using MELMEREN.Tools;
using MELMEREN.Localization;

namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// Represents the IconCode Macro command "RENSANIADrawImage".
	/// </summary>
	[XMLAttribute("isExtended", "Extended", Default=true)]
	[XMLAttribute("text", "Text", Default="")]
	[Serializable]
	public class RENSANIADrawImageCommand : MacroCommand, IExtendableCommand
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
			RENSANIADrawImageCommand c = (RENSANIADrawImageCommand)base.Clone();
			c.text.Value = text.Value;
			c.isExtended.Value = this.isExtended.Value;
			return c;
		}

        public override bool IsCommandSupported(Template template)
        {
            if(template == null)
                throw new ArgumentNullException("template");

			// Both conditions must hold: a programming template in any category other than "2D"
			// returns false.
			return template.IsProgrammingCategory && template.Category == "2D";
        }

		public override bool Matchs(IconCommand iconCommand, IconCommandMatchSettings settings)
		{
			if(!base.Matchs(iconCommand, settings))
				return false;

			if(settings.MatchIconTypeOnly)
				return true;

			// The cast throws InvalidCastException if the other command is of another type. Texts
			// that differ only in case match when MatchCase is false.
			return string.Compare(text.Value, ((RENSANIADrawImageCommand)iconCommand).text.Value, !settings.MatchCase) == 0;
		}

		#endregion

		#region Constructors

		/// <summary>
		/// The XML constructor creates no value objects of its own.
		/// </summary>
		protected RENSANIADrawImageCommand(XmlLoaderInfo info)
			: base(info)
		{
		}

		/// <summary>
		/// Creates a RENSANIADrawImage command with no arguments.
		/// </summary>
		public RENSANIADrawImageCommand()
			: this(String.Empty)
		{
		}

		/// <summary>
		/// Creates a RENSANIADrawImage command with the specified text.
		/// </summary>
		/// <param name="text">The text to parse.</param>
        public RENSANIADrawImageCommand(string text)
        {
			this.text = new StringValue(this, text);
			// Commands built in code start non-extended, with this command owning both values.
			this.isExtended = new BooleanValue(this, false);
        }

		#endregion

        public override HelpResolverStrategy[] DynamicHelp
        {
            get
            {
                // A new array is built on each call, and it points help at
                // this.BaltieArea.DrawImage.
                return new HelpResolverStrategy[]
                {
                    new HelpResolverStrategyStaticMethod("this.BaltieArea.DrawImage")
                };
            }
        }

        public override string ToolTip
        {
            get
            {
                // Extended or design-mode commands fall back to the base tooltip. Otherwise the
                // localized editable text is filled with the sanitized argument.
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
