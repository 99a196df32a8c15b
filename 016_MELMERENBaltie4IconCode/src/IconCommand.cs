using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Globalization;
using System.Collections.Generic;
using System.Text;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.UserData;
using Number = System.Double;
using System.Runtime.CompilerServices;
using MELMEREN.Localization;
using MELMEREN.CodeCompletion;
using MELMEREN.SourceCode.Project;
using MELMEREN.CSharpParser.CodeCompletion;
using System.ComponentModel;
using Assembly = System.Reflection.Assembly;
using CSharpTokenizer = MELMEREN.CSharpParser.CSharpTokenizer;

namespace MELMEREN.Baltie4.IconCode
{
    /// <summary>
    /// Represents a Baltie-IconCode <see cref="IconCommand"/>;
    /// this is the base class for all Baltie-IconCodes.
    /// </summary>
    [Serializable]
    public abstract class IconCommand :
        DataObject,
        ICloneable,
        IXmlSaverObjectId
    {
        /// <summary>
        /// Previous icon.
        /// </summary>
        private IconCommand previosCommand;

        /// <summary>
        /// Following icon command.
        /// </summary>
        private IconCommand followingCommand;

        /// <summary>
        /// Icon left joined.
        /// </summary>
        private bool leftJoined;

        /// <summary>
        /// Icon right ioned.
        /// </summary>
        private bool rightJoined;

        /// <summary>
        /// Container with errors.
        /// </summary>
        private CompilerErrorCollection errors;
        /// <summary>
        /// Raised by LeftJoined, RightJoined and SetJoined only when a joined flag really changes;
        /// the accessors of JoinedChanged lock the instance.
        /// </summary>
        private EventHandler joinedChanged;

        /// <summary>
        /// Container with semantic syntax errors.
        /// </summary>
        /// <remarks>
        /// This collection is created on demand.
        /// </remarks>
        private List<SyntaxError> syntaxErrors;

        /// <summary>
        /// Inidacates, whether this instance should materialize
        /// as editor or as design mode implementation.
        /// </summary>
        private bool designMode;
        /// <summary>
        /// Null means "this instance itself"; the UnderlyingObject getter fills it lazily.
        /// </summary>
        private object underlyingObject;

        /// <summary>
        /// Use the memorizer with this key if you want the tooltip <see cref="ShowTooltipDescription"/> to be show always;
        /// even if <see cref="DesignMode"/> is false, which is the default.
        /// </summary>
        public static readonly object ShowTooltipDescriptionAlways = new object();

        /// <summary>
        /// Set only through SetIconCode; Remove and CurrentTemplate rely on it being null while the
        /// icon is detached.
        /// </summary>
        private IconCode iconCode;

        /// <summary>
        /// Indictaes whether this icon's command is supported in the given template.
        /// </summary>
        /// <param name="template">The template to support the icon.</param>
        /// <returns>True, if the icon is supported in the given template;
        /// otherwise false.</returns>
        public abstract bool IsCommandSupported(Template template);

        /// <summary>
        /// Gets the previous icon in icon collection.
        /// There can be no icon, hence it can be null.
        /// </summary>
        public IconCommand PreviosCommand
        {
            get { return this.previosCommand; }
        }

        /// <summary>
        /// Determine whether this icon command matchs with <paramref name="iconCommand"/>.
        /// </summary>
        /// <param name="iconCommand">Icon to match.</param>
        /// <param name="settings">Icon match settings.</param>
        /// <returns>True, if this icon matchs with <paramref name="iconCommand"/>.</returns>
        public virtual bool Matchs(IconCommand iconCommand, IconCommandMatchSettings settings)
        {
            // A null candidate never matches, so overrides may cast the argument once the base
            // check passes.
            if (iconCommand == null)
                return false;
            // Types must be identical; subclasses do not match their base. For extendable icons
            // the IsExtended flags must also agree unless only the icon type is compared.
            return this.GetType().Equals(iconCommand.GetType()) &&
                   (!(this is IExtendableCommand) ||
                    settings.MatchIconTypeOnly ||
                    ((IExtendableCommand) this).IsExtended.Value == ((IExtendableCommand) iconCommand).IsExtended.Value);
        }

        /// <summary>
        /// Resets joined.
        /// </summary>
        public void ResetJoined()
        {
            // Goes through SetJoined so JoinedChanged fires at most once even when both flags were
            // set.
            this.SetJoined(false, false);
        }

        /// <summary>
        /// Gets or sets a boolean value whether the receiving
        /// icon command is left joined to <see cref="PreviosCommand"/>.
        /// </summary>
        public bool LeftJoined
        {
            get { return this.leftJoined; }
            set
            {
                // Assigning the same value raises no event.
                if (this.leftJoined != value)
                {
                    this.leftJoined = value;
                    this.OnJoinedChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Gets or sets a boolean value whether the receiving
        /// icon command is right joined to <see cref="FollowingCommand"/>.
        /// </summary>
        public bool RightJoined
        {
            get { return this.rightJoined; }
            set
            {
                // Assigning the same value raises no event.
                if (this.rightJoined != value)
                {
                    this.rightJoined = value;
                    this.OnJoinedChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Gets the following icon in icon collection.
        /// There can be no icon, hence it can be null.
        /// </summary>
        public IconCommand FollowingCommand
        {
            get { return this.followingCommand; }
        }

        /// <summary>
        /// Sets the following icon.
        /// </summary>
        internal void SetFollowingCommand(IconCommand command)
        {
            this.followingCommand = command;
        }

        /// <summary>
        /// Sets the previous icon.
        /// </summary>
        internal void SetPreviosCommand(IconCommand command)
        {
            this.previosCommand = command;
        }

        /// <summary>
        /// A <see cref="CompilerError"/> array with no entries.
        /// </summary>
        private static readonly CompilerError[] emptyErrors = new CompilerError[0];

        /// <summary>
        /// A <see cref="SyntaxError"/> array with no entries.
        /// </summary>
        private static readonly SyntaxError[] emptySynErrors = new SyntaxError[0];

        /// <summary>
        /// Gets a <see cref="NumberFormatInfo"/> instance, used to convert
        /// numbers and strings.
        /// </summary>
        /// <value>The instance of the <see cref="NumberFormatInfo"/> 
        /// class.</value>
        public static NumberFormatInfo NumberFormatInfo
        {
            // Shared with the C# tokenizer, so numbers are formatted the way the generated C#
            // source parses them.
            get { return CSharpTokenizer.CSharpNumberFormatInfo; }
        }

        protected IconCommand(XmlLoaderInfo info) : base(info) { }

        /// <summary>
        /// Wraps the text in the tooltip style markers; the text itself is not escaped, so call
        /// MakeToolTipSafeString first if it may hold backslashes.
        /// </summary>
        protected string MakeBoldTooltip(string value)
        {
            return "\\style:Bold\\" + value + "\\style:Regular\\";
        }

        /// <summary>
        /// Creates an output safety string.
        /// It make on GeneratedCode-Safe string from a normal
        /// input string.
        /// </summary>
        /// <param name="inputString"><see cref="string"/> to make safety.</param>
        /// <returns><see cref="string"/> output.</returns>
        public string MakeGeneratedCodeSafeString(string inputString)
        {
            // Backslashes are doubled before quotes are escaped; the other order would double the
            // backslash added for each quote. Example: a"b\c becomes a\"b\\c.
            return inputString.Replace(@"\", @"\\").Replace("\"", "\\\"");
        }

        /// <summary>
        /// Creates an tooltip safety string.
        /// It make on tooltip-safe string from a normal
        /// input string.
        /// </summary>
        /// <param name="inputString"><see cref="string"/> to make safety.</param>
        /// <returns><see cref="string"/> output.</returns>
        public string MakeToolTipSafeString(string inputString)
        {
            // Only backslashes are doubled, because the tooltip markup uses them as style
            // delimiters.
            return inputString.Replace(@"\", @"\\");
        }

        /// <summary>
        /// Removes all comments from a strings value.
        /// </summary>
        /// <param name="inputString">String to clear.</param>
        /// <returns>Cleared string.</returns>
        public string MakeCommentSafeString(string inputString)
        {
            inputString = inputString.Replace("/*", string.Empty);
            inputString = inputString.Replace("*/", string.Empty);
            return inputString;
        }

        public IconCommand() : base((DataObject)null) {}

        /// <summary>
        /// Raises the <see cref="DataObject.Changed"/> event.
        /// </summary>
        internal void FireOnChanged(ChangeEventArgs e)
        {
            this.OnChanged(e);
        }

        /// <summary>
        /// Formats the given text for HTML;
        /// special HTML chars like '&lt;' and '&gt;' are replaced by
        /// '&amp;lt;' and '&amp;gt;'.
        /// </summary>
        /// <param name="text">The text to format.</param>
        /// <returns>The formatted text.</returns>
        public static string FormatHtmlText(string text)
        {
            // The ampersand must go first; otherwise the entities added by the later replacements
            // would be escaped again.
            StringBuilder b = new StringBuilder(text);
            b.Replace("&", "&amp;");
            // A double space becomes a space plus &nbsp; so HTML keeps the width; a run of three
            // spaces keeps one plain pair.
            b.Replace("  ", " &nbsp;");
            b.Replace("<", "&lt;");
            b.Replace(">", "&gt;");
            b.Replace("\"", "&quot;");

            return b.ToString();
        }

        public static string FormatSafeString(string text)
        {
            // Quotes alone are escaped; unlike MakeGeneratedCodeSafeString, backslashes stay as
            // they are.
            string result = text.Replace("\"", "\\\"");
            return "\"" + result + "\"";
        }

        /// <summary>
        /// Removes all compiler errors from this object.
        /// </summary>
        public void ClearErrors()
        {
            // No Changed event is raised when there was nothing to clear.
            if (this.errors != null && errors.Count > 0)
            {
                this.errors.Clear();
                OnChanged(new IconCommandErrorArgs(this, IconCommandError.Compiler));
            }
        }

        /// <summary>
        /// Adds a new compiler error.
        /// </summary>
        /// <param name="error">The error to add.</param>
        public void AddCompilerError(CompilerError error)
        {
            // The collection is created lazily; Errors returns a shared empty array until then.
            if (this.errors == null)
                this.errors = new CompilerErrorCollection();
            this.errors.Add(error);
            OnChanged(new IconCommandErrorArgs(this, IconCommandError.Compiler));
        }

        public event EventHandler JoinedChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { this.joinedChanged += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { this.joinedChanged -= value; }
        }

        /// <summary>
        /// Removes all syntax errors from this object.
        /// </summary>
        public void ClearSyntaxErrors()
        {
            if (this.syntaxErrors != null && this.syntaxErrors.Count > 0)
            {
                this.syntaxErrors.Clear();
                OnChanged(new IconCommandErrorArgs(this, IconCommandError.Syntax));
            }
        }

        /// <summary>
        /// Removes all syntax errors from this object with the specified
        /// <see cref="SyntaxError.ReporterIdentifier"/>.
        /// </summary>
        public void ClearSyntaxErrors(object reporterIdentifier)
        {
            if (this.syntaxErrors != null && this.syntaxErrors.Count > 0)
            {
                // Walks backwards so RemoveRange of the indexes already passed leaves the
                // unvisited lower indexes valid. Each run of neighbouring matches becomes one
                // RemoveRange call.
                int errorPosition = this.syntaxErrors.Count;
                int removePosition = 0;
                int removeCount = 0;

                bool changed = false;

                while (errorPosition-- > 0)
                {
                    SyntaxError error = this.syntaxErrors[errorPosition];

                    // Identifiers are compared by reference, not with Equals.
                    if (error.ReporterIdentifier == reporterIdentifier)
                    {
                        // Going backwards, the latest match is the lowest index of the current
                        // run.
                        removePosition = errorPosition;
                        removeCount++;
                        continue;
                    }

                    if (removeCount > 0)
                    {
                        syntaxErrors.RemoveRange(removePosition, removeCount);
                        removeCount = 0;
                        changed = true;
                    }
                }

                // Flushes a run that reaches index 0, which the loop never closes itself.
                if (removeCount > 0)
                {
                    syntaxErrors.RemoveRange(removePosition, removeCount);
                    changed = true;
                }

                // One event for all removals, and none when nothing matched.
                if (changed)
                    OnChanged(new IconCommandErrorArgs(this, IconCommandError.Syntax));
            }
        }

        /// <summary>
        /// Adds a new semantic syntax error.
        /// </summary>
        /// <param name="error">The error to add.</param>
        public void AddSyntaxError(SyntaxError error)
        {
            // Every added error raises Changed, even duplicates.
            if (this.syntaxErrors == null)
                this.syntaxErrors = new List<SyntaxError>();
            this.syntaxErrors.Add(error);
            OnChanged(new IconCommandErrorArgs(this, IconCommandError.Syntax));
        }

        /// <summary>
        /// Gets the controlled target of serialization.
        /// </summary>
        public virtual object UnderlyingObject
        {
            get
            {
                // Setting the value to null restores the default of the instance itself.
                if (this.underlyingObject == null)
                    this.underlyingObject = this;
                return this.underlyingObject;
            }
            set { this.underlyingObject = value; }
        }

        /// <summary>
        /// Gets or sets a boolean value that indicates whether
        /// to use this instance for design or editor.
        /// </summary>
        public bool DesignMode
        {
            get { return this.designMode; }
            set
            {
                if (this.designMode != value)
                {
                    this.designMode = value;
                    this.OnChanged(new ChangeEventArgs(this));
                }
            }
        }

        /// <summary>
        /// Gets the name of the icon.
        /// </summary>
        /// <value>The name of the icon.</value>
        /// <remarks>This method is used internally by the meta data framework.</remarks>
        public virtual string GetName()
        {
            // Returns whatever the override provider supplies; tooltip keys and the help keyword
            // are built from it.
            return IconCode.IconCommandNameOverrideProvider.GetNameOverride(this);
    }

        protected virtual string ToolTipBaseKey
        {
            get
            {
                // Example: a name of "Foo" gives the key MELMEREN.Baltie4.IconCode.Foo, with
                // ".ToolTip" and ".ToolTip.Description" appended by the properties below.
                return "MELMEREN.Baltie4.IconCode." + GetName();
            }
        }

        public virtual string ToolTipDescription
        {
            get
            {
                // The false argument is passed here but not to ToolTipName; an empty description
                // only drops the second tooltip line.
                return LocalizationManager.GetString(
                    this.ToolTipBaseKey + ".ToolTip.Description", false);
            }
        }

        public virtual string ToolTipName
        {
            get
            {
                return LocalizationManager.GetString(
                    this.ToolTipBaseKey + ".ToolTip");
            }
        }

        /// <summary>
        /// Gets the tool tip string of this icon with current user settings.
        /// The tool tip is a formatted string so you can use if for
        /// flavored string services.
        /// </summary>
        public virtual string ToolTip
        {
            get
            {
                // The full form with a bold name and description shows in design mode, or whenever
                // any memo is stored under ShowTooltipDescriptionAlways.
                if (this.DesignMode ||
                    this.Memorizer.GetMemo(ShowTooltipDescriptionAlways)!=null)
                {
                    StringBuilder sb = new StringBuilder("\\style:Bold\\");
                    sb.Append(this.ToolTipName);
                    sb.Append("\\style:Regular\\");

                    string description = ToolTipDescription;
                    if (!string.IsNullOrEmpty(description))
                    {
                        sb.Append(Environment.NewLine);
                        sb.Append(description);
                    }

                    return sb.ToString();
                }

                return ToolTipName;
            }
        }

        /// <summary>
        /// Gets the help keyword of a icon.
        /// </summary>
        public virtual string HelpKeyword
        {
            get { return "cmd_" + this.GetName(); }
        }

        /// <summary>
        /// Gets a boolean value that indicates whether
        /// the icon has a one or more errors.
        /// </summary>
        public bool HasError
        {
            // Both a non-empty collection and at least one non-warning error are required.
            get { return errors != null && errors.Count > 0 && errors.HasErrors; }
        }

        /// <summary>
        /// Gets a boolean value that indicates whether
        /// the icon has a one or more warnings.
        /// </summary>
        public bool HasWarning
        {
            get { return errors != null && errors.Count > 0 && errors.HasWarnings; }
        }

        /// <summary>
        /// Gets a boolean value that indicates whether
        /// the icon has a one or more syntaxerrors.
        /// </summary>
        public bool HasSyntaxError
        {
            get { return syntaxErrors != null && syntaxErrors.Count > 0; }
        }

        /// <summary>
        /// An utility function to get the names of the template;
        /// if no templet available null will be returned.
        /// </summary>
        public string CurrentTemplateName
        {
            get
            {
                Template template = this.CurrentTemplate;
                if (template == null)
                    return null;
                return template.Name;
            }
        }

        /// <summary>
        /// An utility function to get the category of the template;
        /// if no templet available null will be returned.
        /// </summary>
        public string CurrentTemplateCategory
        {
            get
            {
                Template template = this.CurrentTemplate;
                if (template == null)
                    return null;
                return template.Category;
            }
        }

        /// <summary>
        /// Gets the <see cref="Template"/> this instance is located at;
        /// if no templet available null will be returned.
        /// </summary>
        public Template CurrentTemplate
        {
            get
            {
                // The template of an owning class, either directly or through a method, takes
                // precedence over the project service's current template.
                if (this.IconCode != null)
                {
                    object parent = IconCode.Parent;
                    if (parent is IconMethod)
                    {
                        IconMethod method = IconCode.Parent as IconMethod;
                        if (method.Parent is IconCodeClass)
                            return ((IconCodeClass)method.Parent).Template;
                    }
                    else if (parent is IconCodeClass)
                        return ((IconCodeClass)parent).Template;
                }

                // Falls back to the global project service; null when neither source has a
                // template.
                IIconCodeProjectService service = (IIconCodeProjectService)XUtility.XServiceManager.Services[typeof(IIconCodeProjectService)];
                if (service == null || service.CurrentTemplate == null)
                {
                    return null;
                }

                return service.CurrentTemplate;
            }
        }

        /// <summary>
        /// Indicates whether this icon is supported by its current document's template. 
        /// </summary>
        /// <returns>True if supported; otherwise false;</returns>
        public bool IsCommandSupported()
        {
            // Without any template every icon counts as supported, so the abstract overload is
            // never called with null from here.
            Template template = this.CurrentTemplate;
            if (template == null)
                return true;

            return this.IsCommandSupported(template);
        }

        /// <summary>
        /// Gets the compiler errors of the <see cref="IconCommand"/>.
        /// This collection is readonly.
        /// </summary>
        public ICollection Errors
        {
            get
            {
                // A shared empty array instead of the lazy collection; callers must not try to
                // modify it.
                if (errors == null)
                    return emptyErrors;
                return errors;
            }
        }

        /// <summary>
        /// Gets the semantic syntax errors of the <see cref="IconCommand"/>.
        /// This collection is readonly.
        /// </summary>
        public ICollection SyntaxErrors
        {
            get
            {
                if (this.syntaxErrors == null)
                    return emptySynErrors;
                return this.syntaxErrors;
            }
        }

        /// <summary>
        /// This method is called before ParseIconCodeClass.
        /// Overload this method to add code before an IconClass is parsed.
        /// </summary>
        public virtual void RegisterGenerateCodeEvents(IconCodeContext context)
        {
        }

        /// <summary>
        /// Removes the IconCommand from the parentIconCode.
        /// </summary>
        public void Remove()
        {
            // Removes itself from the owning code's Icons only; a detached icon does nothing.
            if (iconCode != null)
                iconCode.Icons.Remove(this);
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        public virtual IconCommand Clone()
        {
            // Uses the parameterless constructor, public or not, so every subclass needs one; only
            // a fresh default instance comes back and overrides must copy their own state.
            IconCommand command = (IconCommand)Activator.CreateInstance(
                GetType(),
                System.Reflection.BindingFlags.NonPublic |
                System.Reflection.BindingFlags.Instance |
                System.Reflection.BindingFlags.Public |
                System.Reflection.BindingFlags.CreateInstance,
                null,
                null,
                null);

            return command;
        }

        /// <summary>
        /// This method is a default implementation of <see cref="IXmlSaverObjectId"/>.
        /// Override this for custom behaviour.
        /// </summary>
        public virtual bool ShouldWriteObjectId(object obj)
        {
            return false;
        }

        /// <summary>
        /// Occurs when is part of a <see cref="BaltieIconCode"/>.
        /// When this method is called the property <see cref="LanguageEntity.Parent"/> 
        /// returns the recently component.
        /// </summary>
        protected virtual void OnLinkedIconCode(IconCode code)
        {
        }

        /// <summary>
        /// Occurs when is inserted into a <see cref="BaltieIconCode"/>, but is not added yet.
        /// </summary>
        protected virtual void OnLinkingIconCode(IconCode code)
        {}

        internal void SetIconCode(IconCode code)
        {
            // Subclasses see the old IconCode during OnLinkingIconCode and the new one during
            // OnLinkedIconCode.
            OnLinkingIconCode(code);
            this.iconCode = code;
            OnLinkedIconCode(this.iconCode);
        }

        public virtual bool SupportsDynamicHelp
        {
            get
            {
                IList collection = this.DynamicHelp;
                return collection != null && collection.Count > 0;
            }
        }

        public virtual HelpResolverStrategy[] DynamicHelp
        {
            get
            {
                return null;
            }
        }      

        /// <summary>
        /// Gets the <see cref="BaltieIconCode"/> this icon is located at.
        /// </summary>
        public IconCode IconCode
        {
            get { return this.iconCode; }
        }

        /// <summary>
        /// Sets the left and right <see cref="IconCommand"/> joined value
        /// <see cref="LeftJoined"/> and <see cref="RightJoined"/> in one step.
        /// </summary>
        /// <param name="leftJoined">Left joined.</param>
        /// <param name="rightJoined">Right joined.</param>
        public void SetJoined(bool leftJoined, bool rightJoined)
        {
            // Raises JoinedChanged once if either flag changes, never twice.
            if (this.leftJoined != leftJoined ||
                this.rightJoined != rightJoined)
            {
                this.leftJoined = leftJoined;
                this.rightJoined = rightJoined;
                this.OnJoinedChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raises the <see cref="joinedChanged"/> event.
        /// </summary>
        public void OnJoinedChanged(EventArgs e)
        {
            // The handler is read from the field without a local copy.
            if (this.joinedChanged != null)
                this.joinedChanged(this, e);
        }

        #region Nested type: IconCommandErrorReportCollection
        /// <summary>
        /// A collection weg for a report.
        /// </summary>
        [Serializable]
        public class IconCommandErrorReportCollection
        {
        }
        #endregion
    }
}
