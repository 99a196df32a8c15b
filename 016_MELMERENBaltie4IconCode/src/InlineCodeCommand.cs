/*
 * An icon that holds a free-text code fragment and also serves it to code completion as a text
 * source. Each instance owns a CodeCompletionUpdater, built by the overridable
 * CreateInstanceUpdater, whose Source is the icon itself. Edits to the text raise SourceChanged.
 * Each Updated event pushes the updater's current code node into the connection node last handed
 * out by CreateConnectionCodeNode. Parent lookups prefer that connection node, and text
 * coordinates come from the icon's position among its IconCode's icons. The XML-loading path
 * attaches its text and updater handlers in Initialize, while the public constructors attach them
 * at once.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using MELMEREN.SourceCode.UserData;
using MELMEREN.SourceCode.Project;
using MELMEREN.CSharpParser;
using MELMEREN.CSharpParser.CodeCompletion;
using MELMEREN.CodeCompletion;
using MELMEREN.SourceCode;
using MELMEREN.Threading;

namespace MELMEREN.Baltie4.IconCode
{
    [Serializable]
    [XMLAttribute("text", "Text")]
    public class InlineCodeCommand : IconCommand, ICodeCompletionTextSource
    {
        /// <summary>
        /// The text value of the <see cref="InlineCodeCommand"/>.
        /// </summary>
        protected StringValue text;

        /// <summary>
        /// Boolean value whether InLineCodeCommand is commented out.
        /// </summary>
        private bool isComment;

        //properties

        public StringValue Text
        {
            get { return this.text; }
        }

        /// <summary>
        /// Every template supports inline code; only a null template is rejected, with
        /// ArgumentNullException.
        /// </summary>
        public override bool IsCommandSupported(Template template)
        {
            if (template == null)
                throw new ArgumentNullException("template");
            return true;
        }

        /// <summary>
        /// Returns a copy of the current instance.
        /// </summary>
        /// <returns>A copy of the current instance.</returns>
        public override IconCommand Clone()
        {
            // base.Clone creates a new instance of the runtime type through its parameterless
            // constructor, so the text is copied by value into the clone's own StringValue instead
            // of the object being shared.
            InlineCodeCommand clone = (InlineCodeCommand)base.Clone();
            clone.text.Value = this.text.Value;
            clone.isComment = this.isComment;
            return clone;
        }

        /// <summary>
        /// Determine whether this icon command matchs with <paramref name="iconCommand"/>.
        /// </summary>
        /// <param name="iconCommand">Icon to match.</param>
        /// <param name="settings">Icon match settings.</param>
        /// <returns>True, if this icon matchs with <paramref name="iconCommand"/>.</returns>
        public override bool Matchs(IconCommand iconCommand, IconCommandMatchSettings settings)
        {
            // The base check returns false for null or a different runtime type, which guarantees
            // the cast in the comparison below succeeds.
            if (!base.Matchs(iconCommand, settings))
                return false;
            // With MatchIconTypeOnly the text is ignored, so two inline icons holding different
            // code still match.
            if (settings.MatchIconTypeOnly)
                return true;

            // The third argument of string.Compare is ignoreCase, so with MatchCase false "Foo"
            // and "foo" compare equal.
            return string.Compare(this.text.Value, ((InlineCodeCommand) iconCommand).text.Value, !settings.MatchCase) ==
                   0;
        }

        /// <summary>
        /// Gets or sets the boolean value whether InLineCodeCommand is commented out.
        /// </summary>
        public bool IsComment
        {
            get { return this.isComment; }
            set
            {
                // Only a real change raises Changed, and it uses SuppressDirtyChangeEventArgs
                // rather than plain ChangeEventArgs; assigning the current value is silent.
                if (value != this.isComment)
                {
                    this.isComment = value;
                    this.OnChanged(
                        new SuppressDirtyChangeEventArgs(this));
                }
            }
        }

        //constructors

        private readonly IReaderWriterLock textSourceSyncLock = new SyncRootReaderWriterLock();

        /// <summary>
        /// The text field is not created here because loading fills it in. Only the providers and
        /// updater are built, and the text and updater handlers wait for Initialize. This path
        /// takes its parent provider from CreateWeakParentObjectProvider instead of
        /// PrivateParentObjectProvider.
        /// </summary>
        protected InlineCodeCommand(XmlLoaderInfo info) : base(info)
        {
            this.parentObjectProvider = CodeCompletionUtilities.CreateWeakParentObjectProvider(this);
            this.parentTextLocation = new PrivateTextLocation(this);

            // CreateInstanceUpdater is virtual and runs inside the constructor, before any derived
            // constructor body, so an override must not rely on derived fields; a null result
            // aborts construction with InvalidOperationException.
            this.updater = this.CreateInstanceUpdater();
            if (this.updater == null)
                throw new InvalidOperationException();
        }

        protected internal override void Initialize(XmlLoaderInfo info)
        {
            base.Initialize(info);

            // Text is assigned during base initialization, so hooking it has to wait until here.
            text.ValueChanged += text_ValueChanged;
            this.updater.Updated += this.updater_Updated;
            // The updater reads its text from this instance through the ICodeCompletionTextSource
            // members further down.
            this.updater.Source = this;
        }

        /// <summary>
        /// The default updater works on the CodeContent area; TypedKeywordCommand swaps in
        /// StaticBaseType.
        /// </summary>
        protected virtual CodeCompletionUpdater CreateInstanceUpdater()
        {
            return new CodeCompletionUpdater(CodeCompletionArea.CodeContent);
        }

        private readonly CodeCompletionUpdater updater;

        public CodeCompletionUpdater Updater
        {
            get { return updater; }
        }

        /// <summary>
        /// Delegates with an empty string, so a new icon has non-empty-safe text and GetText
        /// returns TextReader.Null until something is typed.
        /// </summary>
        public InlineCodeCommand() : this(string.Empty)
        {
        }

        /// <summary>
        /// Unlike the XML-loading constructor, this one creates the text itself and attaches both
        /// handlers directly.
        /// </summary>
        public InlineCodeCommand(string text)
        {
            this.parentObjectProvider = new PrivateParentObjectProvider(this);
            this.parentTextLocation = new PrivateTextLocation(this);

            this.text = new StringValue(this, text);
            this.text.ValueChanged += text_ValueChanged;

            this.updater = this.CreateInstanceUpdater();
            if (this.updater == null)
                throw new InvalidOperationException();

            this.updater.Updated += this.updater_Updated;
            this.updater.Source = this; 
        }

        /// <summary>
        /// Forwards every text change to SourceChanged subscribers; copying the delegate to a local
        /// first means a removal between the check and the call can't leave a null delegate.
        /// </summary>
        private void text_ValueChanged(object sender, ChangeEventArgs e)
        {
            EventHandler handler = this.sourceChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
        
        /// <summary>
        /// When the updater rebuilds its node, the connection node from the latest
        /// CreateConnectionCodeNode call gets it as ContainerExtension; before any connection node
        /// exists the update is dropped.
        /// </summary>
        private void updater_Updated(object sender, EventArgs e)
        {
            ExternalContainerCodeNode externalContainerCodeNode =
                this.recentConnectionCodeNode;
            if (externalContainerCodeNode != null)
            {
                externalContainerCodeNode.ContainerExtension = this.updater.CodeNode;
            }
        }

        /// <summary>
        /// Once a connection node exists its NearestCCObject is the parent; before that the nearest
        /// object is looked up from the icon through CodeCompletionUtilities.
        /// </summary>
        private class PrivateParentObjectProvider : IParentObjectProvider
        {
            private readonly InlineCodeCommand owner;
            public PrivateParentObjectProvider(InlineCodeCommand owner)
            {
                this.owner = owner;
            }

            public ICodeCompletionObject ParentObject
            {
                get
                {
                    if (this.owner.recentConnectionCodeNode == null)
                        return CodeCompletionUtilities.GetNearestObject(this.owner);
                    return this.owner.recentConnectionCodeNode.NearestCCObject;
                }
            }
        }

        private class PrivateTextLocation : TextLocation
        {
            private readonly InlineCodeCommand owner;
            public PrivateTextLocation(InlineCodeCommand owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// Parent location is the owning IconCode's ParentTextLocation, or null while the icon
            /// is not in any IconCode.
            /// </summary>
            public override TextLocation ParentLocation
            {
                get
                {
                    IconCode iconCode = this.owner.IconCode;
                    if (iconCode == null)
                        return null;
                    return iconCode.ParentTextLocation;
                }
            }

            /// <summary>
            /// Detached icons and icons the tokenizer can't find among Icons both get
            /// TextCoordinates.Zero. The IconCode's updater is suspended during the lookup and
            /// resumed in finally, even if the tokenizer throws.
            /// </summary>
            public override TextCoordinates Coordinates
            {
                get
                {
                    IconCode iconCode = this.owner.IconCode;
                    if (iconCode == null)
                        return TextCoordinates.Zero;
                    iconCode.Updater.Suspend();
                    try
                    {
                        TextCoordinates coord;
                        return BaltieTokenizer.GetCoordinatesOf(
                            iconCode.Icons, this.owner, out coord) ? coord : TextCoordinates.Zero;
                    }
                    finally
                    {
                        iconCode.Updater.Resume();
                    }
                }
            }
        }

        /// <summary>
        /// Backing delegate for the explicitly implemented SourceChanged event; text_ValueChanged
        /// raises it.
        /// </summary>
        private event EventHandler sourceChanged;
        IReaderWriterLock ICodeCompletionTextSource.SyncLock
        {
            get { return this.textSourceSyncLock; }
        }
        
        event EventHandler ICodeCompletionTextSource.SourceChanged
        {
            add { this.sourceChanged += value; }
            remove { this.sourceChanged -= value; }
        }

        private readonly IParentObjectProvider parentObjectProvider;
        IParentObjectProvider ICodeCompletionTextSource.ParentObjectProvider
        {
            get { return this.parentObjectProvider; }
        }
        
        private readonly TextLocation parentTextLocation;
        TextLocation ICodeCompletionTextSource.ParentTextLocation
        {
            get { return this.parentTextLocation; }
        }

        /// <summary>
        /// Null or empty text yields TextReader.Null; otherwise each call returns a fresh
        /// StringReader over the whole text.
        /// </summary>
        TextReader ICodeCompletionTextSource.GetText()
        {
            if (this.text.Value == null || this.text.Value.Length == 0)
                return TextReader.Null;
            return new StringReader(this.text.Value);
        }

        /// <summary>
        /// The requested region is cut out of the text with "\n" as the line separator before being
        /// wrapped in a reader.
        /// </summary>
        TextReader ICodeCompletionTextSource.GetText(TextCoordinates start, TextCoordinates end)
        {
            if (this.text.Value == null || this.text.Value.Length == 0)
                return TextReader.Null;
            return new StringReader(
                CodeCompletionTextSourceUtilities.ExtractRegion(this.text.Value, start, end, "\n"));
        }

        /// <summary>
        /// Only the most recently created connection node is kept, so earlier ones stop receiving
        /// nodes from updater_Updated.
        /// </summary>
        private ExternalContainerCodeNode recentConnectionCodeNode;

        /// <summary>
        /// Returns a new wrapper around the updater's current code node and passes that content
        /// node out as well. The updater stays suspended while the node is read and the wrapper
        /// stored, and is resumed in finally.
        /// </summary>
        public ExtensionCodeNode CreateConnectionCodeNode(out ExtensionCodeNode contentCodeNode)
        {
            this.updater.Suspend();
            try
            {
                contentCodeNode = this.updater.CodeNode;
                this.recentConnectionCodeNode =
                    new ExternalContainerCodeNode(contentCodeNode);
                return this.recentConnectionCodeNode;
            }
            finally
            {
                this.updater.Resume();
            }
        }
    }
}
