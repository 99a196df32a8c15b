/*
 * Parses an icon method header inside ThreadProcess and fills in the IconMethod it defines: its
 * formal parameters, plus its XML documentation summary and parameter texts, which come from text
 * comment icons. The nested MethodHeaderParser walks the icons one by one and reports errors and
 * the sticked region through AddError and AddStickedRegion. Those calls append to builders that
 * exist only during a run. ThreadProcess publishes the builder contents as Errors and
 * StickedRegions only if no restart was signalled in the meantime. A restart also sets the
 * parser's Terminate flag through OnRestartSignalledChanged, and Run does the same work on the
 * calling thread.
 */
using System;
using System.Text;
using MELMEREN.CodeCompletion;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.UserData;
using MELMEREN.SourceCode.Languages;
using MELMEREN.Parser;

namespace MELMEREN.Baltie4.IconCode
{
    /*!
     * \brief Wrappes a \name IconMethodHeader with an \name AbstractIconCodeUpdater object.
     * 
     * The parser of the IconCode (\ref PG_ICONCODE_DESCRIPTION) runs in a background thread. \name IconMethodHeaderUpdater
     * does the parsing of a \name IconMethodHeader a the \name IconMethod it defines.
     *************************************************************************************************/
    public class IconMethodHeaderUpdater : AbstractIconCodeUpdater
    {
        #region Types

        /// <summary>
        /// Accepts a SourceCodeMethodHeaderCommand followed by nothing, by an end of line, or by a
        /// parenthesized, comma-separated parameter list and then an end of line. Each parameter
        /// may start with an in-out or out keyword and is either a variable header with optional
        /// array brackets or a Baltie declaration with [] pairs. Text comments anywhere are
        /// collected as documentation instead of being parsed.
        /// </summary>
        private class MethodHeaderParser {
            #region Types
            /// <summary>
            /// Which part of the XML documentation the buffered comment text belongs to.
            /// </summary>
            enum DocumentationElement {
                Summary,
                Parameter,
                Return,
                None
            }
            #endregion
            #region Static

            #region error Messages


            private static string error_EndExpected;

            private static string error_ParameterExpected;

            private static string error_UnknownError;

            private static string error_CloseRoundBracketExpected;

            private static string error_CommaExpected;

            private static string error_OpenRoundBracketExpected;

            /// <summary>
            /// Loads the localized messages on first use, with error_EndExpected as the loaded
            /// marker; each path that reads a message calls this first.
            /// </summary>
            private static void CheckInitialized() {
                if (error_EndExpected != null) {
                    return;
                }
                error_EndExpected = MELMEREN.Localization.LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.MethodHeaderParser.EndExpected");
                error_ParameterExpected = MELMEREN.Localization.LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.MethodHeaderParser.ParameterExpected");
                error_UnknownError = MELMEREN.Localization.LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.MethodHeaderParser.UnknownError");
                error_OpenRoundBracketExpected = MELMEREN.Localization.LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.MethodHeaderParser.OpenRoundBracketExpected");
                error_CloseRoundBracketExpected = MELMEREN.Localization.LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.MethodHeaderParser.CloseRoundBracketExpected");
                error_CommaExpected = MELMEREN.Localization.LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.MethodHeaderParser.CommaExpected");
            }
            #endregion
            #endregion

            #region Fields

            private IconMethod method;
            private IconCode iconCode;
            private String parameterName = null;
            /// <summary>
            /// Changing the name from a non-null value first flushes the buffered text to the old
            /// parameter; a change from null only records the name, so text buffered before it is
            /// set goes to that parameter later.
            /// </summary>
            private string ParameterName {
                get {
                    return parameterName;
                }
                set {
                    if (parameterName != value) {
                        if (parameterName != null) {
                            FlushDocumentation();
                        }
                        parameterName = value;
                    }
                }
            }
            private DocumentationElement docElement = DocumentationElement.None;
            /// <summary>
            /// Leaving a non-None element flushes the buffered text to it before switching; the
            /// parameter name is cleared on every change.
            /// </summary>
            private DocumentationElement DocElement {
                get {
                    return docElement;
                }
                set {
                    if (docElement != value) {
                        if (docElement != DocumentationElement.None) {
                            FlushDocumentation();
                        }
                        parameterName = null;
                        docElement = value;
                    }
                }
            }
            /// <summary>
            /// Text comment contents collected since the last flush, separated by newlines.
            /// </summary>
            private StringBuilder documentationBuilder = new StringBuilder();
            /// <summary>
            /// Whether Summary.Value already holds text from this Parse run; if so, later flushes
            /// append instead of replacing.
            /// </summary>
            bool wroteSummary = false;
            #endregion
            
            private IconMethodHeaderUpdater updater;

            public MethodHeaderParser(IconMethodHeaderUpdater updater, IconCode iconCode, IconMethod method) {
                if (method == null)
                    throw new ArgumentNullException("method");

                if (iconCode == null)
                    throw new ArgumentNullException("iconCode");

                if (updater == null)
                    throw new ArgumentNullException("updater");

                this.iconCode = iconCode;
                this.updater = updater;

                this.method = method;
            }



            /// <summary>
            /// Writes the buffer to the current element and always empties it. For Summary, the
            /// first non-empty flush replaces the value, later ones append after a newline, and an
            /// empty first flush sets the value to null. For Parameter, text is added only when
            /// both a name and text exist; in every other case the text is dropped.
            /// </summary>
            private void FlushDocumentation() {
                switch (DocElement) {
                    case DocumentationElement.Summary:
                        if (wroteSummary) {
                            if (documentationBuilder.Length > 0) {
                                method.XmlDocumentation.Summary.Value = method.XmlDocumentation.Summary.Value + Environment.NewLine + documentationBuilder.ToString();
                            }
                        }
                        else {
                            if (documentationBuilder.Length != 0) {
                                method.XmlDocumentation.Summary.Value = documentationBuilder.ToString();
                                wroteSummary = true;
                            }
                            else {
                                method.XmlDocumentation.Summary.Value = null;
                            }
                        }
                        break;
                    case DocumentationElement.Parameter:
                        if (parameterName != null && documentationBuilder.Length != 0) {
                            method.XmlDocumentation.Parameters.Add(new XmlDocumentationParameter(method.XmlDocumentation, parameterName, documentationBuilder.ToString()));
                        }
                        break;
                }
                documentationBuilder.Length = 0;
            }

            private void AddXmlDocumentation(string documentation) {
                if (documentationBuilder.Length != 0) {
                    documentationBuilder.Append(Environment.NewLine);
                }
                documentationBuilder.Append(documentation);
            }


        
            /// <summary>
            /// Moves to the following icon and increments index even when cur is already null, so
            /// index can count positions past the end. A line comment turns cur into null, which
            /// the parser treats as end of input. A text comment's text goes into the buffer and
            /// Next recurses, so cur never rests on a text comment: header, comment, comment,
            /// bracket reaches the bracket in one call with index 3.
            /// </summary>
            private void Next() {
                index++;

                if (index == 0) {
                    cur = iconCode.Icons.FirstCommand;
                }
                else if (cur != null) {
                    cur = cur.FollowingCommand;
                }
                if (cur is LineCommentCommand) {
                    cur = null;
                }
                if (cur is TextCommentCommand) {
                    AddXmlDocumentation(((TextCommentCommand)cur).Text.Value);
                    Next();
                }
            }

            /// <summary>
            /// index is cur's position in the icon list and starts at -1 before the first Next; end
            /// holds the icon count used when placing error ranges.
            /// </summary>
            int index;
            IconCommand cur;
            int end;

            /// <summary>
            /// Set through OnRestartSignalledChanged while Parse may be running; volatile so the
            /// parameter loop sees the new value.
            /// </summary>
            volatile bool terminate = false;
            public bool Terminate {
                get {
                    return terminate;
                }
                set {
                    terminate = value;
                }
            }

            /// <summary>
            /// Resets the documentation state and the documentation parameters, then parses,
            /// recording at most one error and, unless terminated, one sticked region from 0 to the
            /// final index.
            /// </summary>
            public void Parse() {
                parameterName = null;
                // Assigned to the field, bypassing the flush in the DocElement setter; comments
                // before the header become summary text.
                docElement = DocumentationElement.Summary;
                method.XmlDocumentation.Parameters.Clear();
                wroteSummary = false;

                // firstRegion is 0, so region and error positions are plain icon indexes.
                int firstRegion = 0;
                int n = iconCode.Icons.Count;
                index = firstRegion - 1;
                cur = null;
                String errorMessage = null;
                bool failed = false;

                //Skip commments.
                end = firstRegion + n;
                Next();

                // If the first non-comment icon is not a method header, nothing is parsed and the
                // existing formal parameters are kept.
                if (cur != null && cur is SourceCodeMethodHeaderCommand) {
                    Next();

                    // The parameter list is rebuilt from scratch on each parse.
                    method.FormalParameters.FixedParameters.Clear();
                    method.FormalParameters.ArrayParameter = null;

                    // A header followed by nothing or by an end of line declares no parameters.
                    if (cur == null || DefaultCommandVisitor.Instance.IsEndOfLineCommand(cur)) {
                        //function, no arguments
                    }
                    else if (!DefaultCommandVisitor.Instance.IsOpenRoundBracketCommand(cur)) {
                        CheckInitialized();
                        errorMessage = error_OpenRoundBracketExpected;
                        failed = true;
                    }
                    else {
                        // Switching to Parameter flushes the summary gathered so far; comments
                        // after the open bracket then belong to the first parameter.
                        DocElement = DocumentationElement.Parameter;
                        Next();
                        // comma is set after a keyword or a parameter and test only after a
                        // complete parameter; a comma command clears both.
                        bool comma = false; //Last command was a comma
                        bool test = false;

                        while (!terminate) {
                            bool foundElement = false;

                            // Both checks fire at the top of a new pass when the previous pass
                            // ended without a comma, so two parameters in a row report
                            // error_CommaExpected.
                            if (test) {
                                //There was already a declaration.
                                CheckInitialized();
                                errorMessage = error_CommaExpected;
                                failed = true;
                                break;
                            }

                            if (comma) {
                                CheckInitialized();
                                errorMessage = error_CommaExpected;
                                failed = true;
                                break;
                            }

                            ParameterAccess access = ParameterAccess.None;

                            if (cur != null && cur is InOutKeywordCommand) {
                                access = ParameterAccess.InOut;
                                comma = true;
                                foundElement = true;
                                Next();
                            }
                            else if (cur != null && cur is OutKeywordCommand) {
                                access = ParameterAccess.Out;
                                foundElement = true;
                                Next();
                                comma = true;
                            }

                            //Found variable header.
                            if (cur != null && cur is VariableHeaderCommand) {
                                foundElement = true;
                                VariableHeaderCommand v = (VariableHeaderCommand)cur;
                                Next();

                                // The variable header's type text is parsed by the current
                                // language, then wrapped by any array brackets that follow.
                                ITypeLiteral typeLiteral = LanguageManager.CurrentLanguage.ParseType(v.Type.Value);

                                if (!ParseArrayType(ref typeLiteral, ref errorMessage)) {
                                    failed = true;
                                    break;
                                }

                                FixedFormalParameter formalParameter = FixedFormalParameter.CreateFixedFormalParameter(method.FormalParameters, v.Name.Value, typeLiteral);
                                // The hint receives the short formatted type and whether the
                                // type's category is Pointer, and UnderlyingObject links the
                                // header to the new parameter.
                                v.SetHintDeclarationType(LanguageManager.CurrentLanguage.FormatTypeShort(typeLiteral), typeLiteral.Category == TypeLiteralCategory.Pointer);

                                formalParameter.Access.Value = access;

                                v.UnderlyingObject = formalParameter;

                                method.FormalParameters.FixedParameters.Add(formalParameter);
                                // Set after the icons following the header were read, so text
                                // comments right after the header are already buffered and are
                                // flushed to this name at the next comma or close bracket.
                                ParameterName = v.Name.Value;
                                comma = true;
                                test = true;
                            }
                            else if (cur != null && cur is BaltieDeclarationCommand) {
                                foundElement = true;
                                BaltieDeclarationCommand b = (BaltieDeclarationCommand)cur;
                                // A declaration without a character reports error_UnknownError.
                                if (b.Character == null) {
                                    CheckInitialized();
                                    errorMessage = error_UnknownError;
                                    failed = true;
                                    break;
                                }
                                Next();

                                ITypeLiteral typeLiteral = LanguageManager.CurrentLanguage.ParseType(b.Character.GetTypeName());
                                // Each [] pair wraps the type in a rank-1 array, so a character
                                // type T with [][] becomes an array of arrays of T; a comma inside
                                // the brackets reports error_ParameterExpected.
                                while (cur != null && DefaultCommandVisitor.Instance.IsOpenSquareBracketCommand(cur)) {
                                    Next();
                                    if (cur == null || !DefaultCommandVisitor.Instance.IsCloseSquareBracketCommand(cur)) {
                                        CheckInitialized();
                                        errorMessage = error_ParameterExpected;
                                        failed = true;
                                        break;
                                    }
                                    typeLiteral = new DefaultTypeLiteralArray(1, typeLiteral);
                                    Next();
                                }
                                // The break inside the bracket loop only leaves that loop, so the
                                // failure is checked again here to leave the parameter loop.
                                if (failed) {
                                    break;
                                }
                                FixedFormalParameter formalParameter = FixedFormalParameter.CreateFixedFormalParameter(method.FormalParameters, b.Character.Name.Value, typeLiteral);
                                formalParameter.Access.Value = access;

                                b.UnderlyingObject = formalParameter;

                                method.FormalParameters.FixedParameters.Add(formalParameter);

                                ParameterName = b.Character.Name.Value;
                                comma = true;
                                test = true;
                            }


                            // A comma is valid only after a complete parameter; the ParameterName
                            // setter flushes that parameter's documentation, and both flags are
                            // reset.
                            if (cur != null && cur is CommaCommand) {
                                if (!test) {
                                    CheckInitialized();
                                    errorMessage = error_ParameterExpected;
                                    failed = true;
                                    break;
                                }
                                ParameterName = null;
                                test = false;
                                comma = false;
                                foundElement = true;
                                Next();
                            }
                            else {
                                // Reached after a keyword with no parameter
                                // (error_ParameterExpected), or after a close bracket right after
                                // a comma such as "(a, )" (error_CommaExpected).
                                if (comma && !test) {
                                    CheckInitialized();
                                    errorMessage = error_ParameterExpected;
                                    failed = true;
                                    break;
                                }
                                else if (!test && method.FormalParameters.FixedParameters.Count != 0 && DefaultCommandVisitor.Instance.IsCloseRoundBracketCommand(cur)) {
                                    CheckInitialized();
                                    errorMessage = error_CommaExpected;
                                    failed = true;
                                    break;
                                }
                            }

                            //Test for function end.
                            if (DefaultCommandVisitor.Instance.IsCloseRoundBracketCommand(cur)) {
                                // An empty list "()" passes this check because no parameter has
                                // been added.
                                if (!test && method.FormalParameters.FixedParameters.Count != 0) {
                                    CheckInitialized();
                                    errorMessage = error_ParameterExpected;
                                    failed = true;
                                    break;
                                }
                                // Switching back to Summary flushes the last parameter's text, and
                                // comments after the close bracket are appended to the summary.
                                DocElement = DocumentationElement.Summary;
                                foundElement = true;
                                Next();
                                break;
                            }

                            // Anything else in parameter position is an error; for example "("
                            // followed directly by an end of line reports error_ParameterExpected.
                            if (!foundElement) {
                                CheckInitialized();
                                errorMessage = error_ParameterExpected;
                                failed = true;
                                break;
                            }
                        }

                        if (!failed) {
                            // A terminated run clears the documentation state without flushing and
                            // returns without recording a sticked region.
                            if (terminate) {
                                docElement = DocumentationElement.None;
                                parameterName = null;
                                return;
                            }

                            //Check declaration end
                            if (cur != null && !(cur is EndOfLineCommand)) {
                                // Only an end of line or the end of the icons may follow the close
                                // bracket; anything else reports error_EndExpected.
                                CheckInitialized();
                                errorMessage = error_EndExpected;
                                failed = true;
                            }
                        }
                    }

                    if (failed) {
                        // The error covers the single icon at index; if parsing ran past the last
                        // icon, the range is moved back one, so with 5 icons and index 5 the error
                        // spans 4 to 5.
                        int errRange = index;
                        if (errRange >= end) {
                            if (errRange >= iconCode.Icons.Count) {
                                errRange--;
                            }
                        }
                        CheckInitialized();

                        if (errorMessage == null) {
                            errorMessage = error_UnknownError;
                        }

                        // The parse location is fixed at 0,0; the icon range carries the position.
                        OnError(new IconCodeParserError(null, new ParserError(errorMessage, new ParseRegion(new ParseLocation(0, 0)), (errRange - firstRegion), (errRange - firstRegion + 1))));
                    }
                }

                // Flushes any remaining summary text, then sticks the icons from 0 up to the final
                // index: for header, "(", a, ")", end of line the region is {0,4}, covering the
                // header through the close bracket.
                DocElement = DocumentationElement.None;
                OnStickRegion(firstRegion, index + firstRegion);
            }

            /// <summary>
            /// Reads one bracket group, "[" with n-1 commas then "]", as rank n, parses any
            /// following groups first and then wraps the result, so the leftmost group ends up
            /// outermost: T with [,][] becomes a rank-2 array whose elements are rank-1 arrays of
            /// T. Returns true with no change when no "[" follows.
            /// </summary>
            private bool ParseArrayType(ref ITypeLiteral typeLiteral, ref string errorMessage) {
                if (cur != null && DefaultCommandVisitor.Instance.IsOpenSquareBracketCommand(cur)) {
                    Next();
                    int rank = 1;

                    while (cur is CommaCommand) {
                        rank++;
                        Next();
                    }

                    if (cur == null || !DefaultCommandVisitor.Instance.IsCloseSquareBracketCommand(cur)) {
                        CheckInitialized();
                        errorMessage = error_ParameterExpected;
                        return false;
                    }
                    Next();
                    if (!ParseArrayType(ref typeLiteral, ref errorMessage)) {
                        return false;
                    }
                    typeLiteral = new DefaultTypeLiteralArray(rank, typeLiteral);
                    return true;
                }
                else {
                    return true;
                }
            }

            private void OnStickRegion(int start, int end) {
                updater.AddStickedRegion(start, end);
            }

            private void OnError(IconCodeParserError codeParserError) {
                updater.AddError(codeParserError);
            }
        }

        #endregion

        /// <summary>
        /// Exist only while ThreadProcess runs and are created and cleared under builderSync;
        /// AddError and AddStickedRegion throw InvalidOperationException when called outside a run.
        /// </summary>
        private FastArray<IconCodeParserError> errorsBuilder;
        private FastArray<int[]> stickedRegionsBuilder;

        /// <summary>
        /// Results of the last run that finished without a restart; null until such a run
        /// completes.
        /// </summary>
        private IconCodeParserError[] errors;
        private int[][] stickedRegions;

        /// <summary>
        /// The parser of the running pass, kept so OnRestartSignalledChanged can reach it; null
        /// between runs.
        /// </summary>
        private MethodHeaderParser parser;

        /// <summary>
        /// Called by the parser during a run; rejects a null error with ArgumentNullException.
        /// </summary>
        public void AddError(IconCodeParserError error)
        {
            if (error == null)
            {
                throw new ArgumentNullException("error");
            }

            lock (builderSync)
            {
                if (errorsBuilder == null)
                {
                    throw new InvalidOperationException("Invalid object");
                }
                errorsBuilder.Add(error);
            }
        }

        public void AddStickedRegion(int start, int end)
        {
            lock (builderSync)
            {
                if (stickedRegionsBuilder == null)
                {
                    throw new InvalidOperationException("Invalid object");
                }
                // Stores the region as a two-element {start, end} array, the shape
                // StickedRegionsComparer expects.
                stickedRegionsBuilder.Add(new int[]{start, end});
            }
        }

        private readonly Object builderSync = new object();

        public IconMethodHeaderUpdater(IconMethodHeader iconCode)
            : base(iconCode)
        {
        }

        /*!
         * \brief A method header produces no code node; this property always returns \c null.
         *************************************************************************************************/
        public override ExtensionCodeNode CodeNode
        {
            get
            {
                return null;
            }
        }
        /*!
         * \brief A method header produces no code nodes; this property always returns \c null.
         *************************************************************************************************/
        public override ExtensionCodeNode[] ThreadCodeNodes
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Read under SyncRoot; returns the array published by the last completed run, not the
        /// builder.
        /// </summary>
        public override IconCodeParserError[] Errors
        {
            get
            {
                IconCodeParserError[] result;
                lock (SyncRoot)
                {
                    result = errors;
                }
                return result;
            }
        }

        public override InlineCodeCommand[] InlineCommentCommands
        {
            get
            {
                return EmptyInlineCodeCommands;
            }
        }

        public IconMethodHeader IconMethodHeader
        {
            get
            {
                return (IconMethodHeader)this.IconCode;
            }
        }

        public override int[][] StickedRegions
        {
            get
            {
                int[][] result;
                lock (SyncRoot)
                {
                    result = stickedRegions;
                }
                return result;
            }
        }

        /// <summary>
        /// Copies the field into a local first, because the finally block in ThreadProcess sets
        /// parser to null.
        /// </summary>
        protected override void OnRestartSignalledChanged()
        {
            MethodHeaderParser currentParser = parser;
            if (currentParser != null)
            {
                currentParser.Terminate = RestartSignalled;
            }
        }

        /// <summary>
        /// Runs the parse synchronously on the calling thread.
        /// </summary>
        public void Run() {
            this.ThreadProcess();
        }

        /// <summary>
        /// Throws UpdaterCannotUpdateException when there is no header or no method. Holds
        /// builderSync for the whole parse, so the parser's AddError and AddStickedRegion calls
        /// re-enter the lock on the same thread. RestartSignalled is cleared before parsing, so
        /// only a restart signalled during this parse discards the results.
        /// </summary>
        protected override void ThreadProcess()
        {
            IconMethodHeader iconCode = IconMethodHeader;
            if (iconCode == null || iconCode.Method == null)
            {
                throw new UpdaterCannotUpdateException();
            }

            parser = new MethodHeaderParser(this, iconCode, iconCode.Method);
            try
            {
                lock (builderSync)
                {
                    errorsBuilder = new FastArray<IconCodeParserError>();
                    stickedRegionsBuilder = new FastArray<int[]>();

                    RestartSignalled = false;

                    if (parser != null)
                    {
                        parser.Parse();
                    }

                    // A restart during parsing leaves Errors and StickedRegions at their previous
                    // values.
                    if (!RestartSignalled)
                    {
                        if (errorsBuilder != null)
                        {
                            errors = errorsBuilder.ToArray();
                            errorsBuilder.Clear(false);
                        }
                        else
                        {
                            errors = new IconCodeParserError[0];
                        }
                        if (stickedRegionsBuilder != null)
                        {
                            stickedRegions = stickedRegionsBuilder.ToArray();
                            stickedRegionsBuilder.Clear(false);
                        }
                        else
                        {
                            stickedRegions = new int[0][];
                        }
                    }
                }
            }
            finally
            {
                // Runs on success, restart and exception alike, so the builders and the parser
                // never outlive a run.
                lock (builderSync)
                {
                    errorsBuilder = null;
                    stickedRegionsBuilder = null;
                    parser = null;
                }
            }
        }
    }
}
