/*
 * Supplies the stage-specific hooks and helpers for an IconCode parser, switching on the
 * IconCodeParserStage of each run (GenerateCode, Updater, TypeExpression, RenameField). In updater
 * mode, ResetUpdaterMode must run first: it builds a fresh code tree and context record, and
 * AddNode then attaches nodes whose regions are relative to parentTextLocation. Context save and
 * restore, CloseLocalVarContext and OnFinished later stretch node regions to where parsing ended,
 * and pop a shared stack of local variables to set where each stops being visible. The rank
 * checkers report array dimension sizes that are misplaced or missing, and in generation they
 * rewrite the affected generated text into error text. Static helpers turn tags, fonts and
 * DateTime parts into C# source strings.
 */
namespace MELMEREN.Baltie4.IconCode
{
    using System;
    using System.Collections;
	using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Drawing;
	using MELMEREN.Localization;
    using MELMEREN.Tools.Utility;
	using MELMEREN.Localization;
    using MELMEREN.SourceCode;
    using MELMEREN.SourceCode.Languages;
    using MELMEREN.Parser;
    using MELMEREN.CodeCompletion;
    using MELMEREN.CSharpParser.CodeCompletion;
    using MELMEREN.CSharpParser;
	using MELMEREN.Baltie4.IconCode.Xml;

    /// <summary>
    /// Parses IconCode and provides the facility for retrieving a code tree using the code completion API.
    /// The code trees can be retrieved by using the ResultCodeTree and ResultThreadCodeTrees properties.
    /// </summary>
    public partial class IconCodeParser : IconCodeParserBase
    {
        #region Fields
        /// <summary>
        /// Provider handed to the ExternalParentCodeNode root; set only by ResetUpdaterMode.
        /// </summary>
        private IParentObjectProvider parentObjectProvider;
        /// <summary>
        /// Base location that every FixedTextLocation and FixedTextRegion built in updater mode is
        /// relative to.
        /// </summary>
        private TextLocation parentTextLocation;

        // updater mode
        private ExtensionCodeNode resultCodeTree;
		/// <summary>
		/// Null means no thread trees; ResultThreadCodeTrees then returns EmptyConnectionCodeNodes
		/// instead of an array copy.
		/// </summary>
		private List<ThreadConnectionCodeNode> resultThreadCodeTrees;

        /// <summary>
        /// Local variable nodes whose visibility end is still open, newest on top; created lazily
        /// by the first push. A ContextRecord's VisibleToNodesTop is the depth to pop back to when
        /// that context closes.
        /// </summary>
        private Stack openVisibleToNodes;
        #endregion

        #region Utility Methods
        /// <summary>
        /// Copies the parse location's line and character unchanged; every region built below goes
        /// through it.
        /// </summary>
        protected static TextCoordinates ToTextCoordinates(ParseLocation loc)
        {
            return new TextCoordinates(loc.Line, loc.Character);
        }
        #endregion

        #region Constructors
        public IconCodeParser()
        {
        }
        #endregion

        #region Stack Utility Methods
        /// <summary>
        /// Error from the latest OnErrorOccurred; OnFinished resets it to a blank ParserError.
        /// </summary>
        private ParserError occurredError;

        /// <summary>
        /// Lets the base class handle the error first, then keeps it in occurredError.
        /// </summary>
        protected override void OnErrorOccurred(Parser.ParseRun run, ParserErrorArgs e)
        {
            base.OnErrorOccurred(run, e);
            this.occurredError = e.Error;
            switch (((IconCodeParseRun)run).Stage)
            {
            }
        }

        /// <summary>
        /// The cast assumes every run is an IconCodeParseRun and throws InvalidCastException
        /// otherwise.
        /// </summary>
        protected override void OnFinished(Parser.ParseRun run, object data, bool accept)
        {
            base.OnFinished(run, data, accept);
            this.occurredError = new ParserError();
            switch (((IconCodeParseRun)run).Stage)
            {
                case IconCodeParserStage.GenerateCode:
                    IconCodeGenerateRun generateRun = (IconCodeGenerateRun)run;
					break;
                // Keeps the root's region start and moves its end to where input stopped;
                // resultCodeTree is null unless ResetUpdaterMode ran before this run.
                case IconCodeParserStage.Updater:
					//
					// Fix end text coordinates
					//
					resultCodeTree.Region = new FixedTextRegion(
						 resultCodeTree.Region.Start, 
						 new FixedTextLocation(
						 parentTextLocation,
						 ToTextCoordinates(run.CurrentInputLocation)));

                    break;
                case IconCodeParserStage.RenameField:
                    break;
            }
        }

        /// <summary>
        /// Runs the base preprocessing first, so the INLINECOMMENT comparison sees the already
        /// preprocessed symbol.
        /// </summary>
        protected override ParseSymbol OnPreprocessRawInputSymbol(Parser.ParseRun run, ParseSymbol symbol)
        {
            ParseSymbol parseSymbol = base.OnPreprocessRawInputSymbol(run, symbol);
            if (parseSymbol.Symbol.Equals(GetSymbol(SymbolConstants.INLINECOMMENT)))
            {
                // Inline comments are reported to OnInlineComment only in the Updater stage; in
                // every other stage they are simply swallowed.
                IconCodeParserStage stage = ((IconCodeParseRun)run).Stage;
                if (stage == IconCodeParserStage.Updater)
                {
                    this.OnInlineComment(run, ((InlineCodeParseResults)parseSymbol.Data).Command);
                }
                // Null is returned in place of any inline comment symbol, whatever the stage; all
                // other symbols go back as the base produced them.
                return null;
            }
            return parseSymbol;
        }

        /// <summary>
        /// Empty by default; derived classes override it.
        /// </summary>
        protected virtual void OnStickRegion(Parser.ParseRun run, int regionStart, int regionEnd)
        {
        }

        /// <summary>
        /// Empty by default; receives the command carried in an inline comment's
        /// InlineCodeParseResults during updater runs.
        /// </summary>
        protected virtual void OnInlineComment(Parser.ParseRun run, InlineCodeCommand inlineCommentCommand)
        {
        }

        /// <summary>
        /// In the Updater stage, stamps the current context record with the input location reached
        /// at save time; with no record there is nothing to stamp.
        /// </summary>
        protected override void OnContextSaved(Parser.ParseRun run)
        {
            switch (((IconCodeParseRun)run).Stage)
            {
                case IconCodeParserStage.Updater:
                    ContextRecord updaterContext = this.UpdaterContext;
                    if (updaterContext == null)
                    {
                        return;
                    }
                    updaterContext.Location = run.CurrentInputLocation;
                    return;
            }
        }

        /// <summary>
        /// previous is the context record being left. Its node and any additional nodes keep their
        /// start and get an end at the input location, and locals opened since that record was made
        /// stop being visible there, inclusive.
        /// </summary>
        protected override void OnContextRestored(object previous, Parser.ParseRun run)
        {
            switch (((IconCodeParseRun)run).Stage)
            {
                case IconCodeParserStage.Updater:
                    ContextRecord updaterContext = (ContextRecord)previous;


                    //
                    // Fix end text coordinates
                    //
                    if (updaterContext != null && updaterContext.CodeNode != null)
                    {
                        // the shifted input location if lost after error recovering, therefore use the current input location
                        TextLocation endTextLocation = run.ErrorRecovering
                            ? new FixedTextLocation(parentTextLocation, ToTextCoordinates(run.CurrentInputLocation))
                            : new FixedTextLocation(parentTextLocation, ToTextCoordinates(run.ShiftedInputLocation));

                        // Only the end changes; the start set when the node was added is kept.
                        updaterContext.CodeNode.Region = new FixedTextRegion(updaterContext.CodeNode.Region.Start, endTextLocation);

                        // Additional nodes share the same end as the record's main node.
                        IEnumerable<CodeNode> additionalCodeNodes = updaterContext.AdditionalCodeNodes;
                        if (additionalCodeNodes != null)
                        {
                            foreach (CodeNode codeNode in additionalCodeNodes)
                            {
                                codeNode.Region = new FixedTextRegion(codeNode.Region.Start, endTextLocation);
                            }
                        }

                        // close visible to contexts

                        this.CloseVisibleToNodes(updaterContext.VisibleToNodesTop, endTextLocation, true);
                    }
                    break;
            }
        }
        #endregion

        #region Parser Action Methods
        #region Support Methods

        #region IsValidCharacter

        /// <summary>
        /// Returns false only for a null character. In GenerateCode it reports
        /// InvalidCharacterOrTemplate at the symbol and replaces the symbol's data with error text,
        /// so generated output carries the error where the code would have been. In TypeExpression
        /// it clears the data; other stages leave the symbol untouched.
        /// </summary>
        private bool IsValidCharacter(Parser.ParseRun run, object responsibleObject, AbstractCharacter character, ParseSymbol symbol, bool generateExpressionData)
        {
            if (character == null)
            {
                GenerationText errorGenText;

                switch (((IconCodeParseRun)run).Stage)
                {
                    case IconCodeParserStage.GenerateCode:
                        IconCodeGenerateRun generateRun = (IconCodeGenerateRun)run;

                        ReportError(run, new ParserError(InvalidCharacterOrTemplate, symbol.Region, symbol.RegionStart, symbol.RegionEnd), true);

                        // An outer GenerationText with no responsible object wraps the localized
                        // error text, attributed to responsibleObject, followed by
                        // GeneratorWriter.NL.
                        errorGenText = new GenerationText(
                            null,
                            new GenerationText(
                                responsibleObject,
                                String.Format(LocalizationManager.CurrentUICulture, ErrorText, InvalidCharacterOrTemplate)),
                            GeneratorWriter.NL);

                        // Expression contexts expect ExpressionData, so the error text is wrapped
                        // as type Other; elsewhere the raw GenerationText is stored.
                        if (generateExpressionData)
                        {
                            symbol.Data = new ExpressionData(ExpressionDataType.Other, errorGenText);
                        }
                        else
                        {
                            symbol.Data = errorGenText;
                        }
                        break;
                    // Type-expression runs only need to know the character is invalid, so the data
                    // is cleared without reporting.
                    case IconCodeParserStage.TypeExpression:
                        symbol.Data = null;
                        break;
                }

                return false;
            }

			return true;
        }
		#endregion

		#region CheckTypeRanks
		/// <summary>
		/// Type contexts allow no dimension sizes in any rank: every non-null size symbol is
		/// reported, and the method returns false if any rank in the Next chain has one. Example: a
		/// rank whose DimensionSizeSymbols are [sym, null] gives one error at sym and false. A null
		/// rankAST ends the recursion with true.
		/// </summary>
		private bool CheckTypeRanks(Parser.ParseRun run, RankSpecifierAST rankAST)
		{
			if (rankAST == null)
			{
				return true;
			}

			GenRankSpecifierAST genRankAST = rankAST as GenRankSpecifierAST;

			string errorString = null;
			string errorTextString = null;
			bool retVal = true;

			for (int i = 0, count = rankAST.DimensionSizeSymbols.Count; i < count; i++)
			{
				ParseSymbol symbol = (ParseSymbol)rankAST.DimensionSizeSymbols[i];
				if (symbol != null)
				{
					// The localized message is loaded once per rank and reused for each offending
					// dimension.
					if (errorString == null) errorString = LocalizationManager.GetString(
						"MELMEREN.Baltie4.IconCode.IconCodeParser.DimensionSizeNotAllowed");

					ReportError(run, new ParserError(
						errorString,
						symbol.Region,
						symbol.RegionStart,
						symbol.RegionEnd), true);

					// Only GenRankSpecifierAST carries DimensionSizeGenTexts, so plain rank ASTs
					// get the error report alone.
					if (genRankAST != null) // generating code only
					{
						if (errorTextString == null)
						{
							errorTextString = String.Format(LocalizationManager.CurrentUICulture, ErrorText, errorString);
						}

						GenerationText errorGenText = genRankAST.DimensionSizeGenTexts[i];
						GenerationText repeatResult = null;
						// Each responsible object wraps the previous result, starting from the
						// error text. For objects A and B this gives GenerationText(B,
						// GenerationText(A, text)), so the attribution survives while the size
						// text is replaced.
						foreach (object obj in errorGenText.GetResponsibleObjects())
						{
							repeatResult = new GenerationText(
								obj, (object)repeatResult ?? errorTextString);
						}
						// Old size text is dropped; if there were no responsible objects, the bare
						// error text takes its place.
						errorGenText.Clear();
						if (repeatResult != null)
						{
							errorGenText.Add(repeatResult);
						}
						else
						{
							errorGenText.Add(errorTextString);
						}
					}
					retVal = false;
				}
			}

			// The non-short-circuit & makes the recursion run even after a failure, so errors in
			// later ranks are still reported.
			retVal = retVal & CheckTypeRanks(run, rankAST.Next);
			return retVal;
		}
		#endregion
		#region CheckDeclRanks
		/// <summary>
		/// Declarations may give sizes only when there is a single rank, and then every dimension
		/// of it needs one. The following ranks are checked first with anotherRank true, and retVal
		/// starts from their result. Only the first dimension symbol decides the branch, as both
		/// branches end with break.
		/// </summary>
		private bool CheckDeclRanks(Parser.ParseRun run, RankSpecifierAST rankAST, bool anotherRank)
		{
			if (rankAST == null)
			{
				return true;
			}

			// Every rank after the first is checked as anotherRank, so sizes there are never
			// accepted.
			bool isSet = CheckDeclRanks(run, rankAST.Next, true);

			GenRankSpecifierAST genRankAST = (rankAST as GenRankSpecifierAST);

			string errorString = null;
			string errorTextString = null;
			bool retVal = isSet;
			bool specifierAbsent = false;

			foreach (ParseSymbol symbol in rankAST.DimensionSizeSymbols)
			{
				if (symbol != null)
				{
					// A size when another rank exists before or after is reported as
					// DimensionSizeNotAllowed. Example: a declaration with ranks [3] then [] fails
					// here.
					if (anotherRank || rankAST.Next != null)
					{
						retVal = false;
						specifierAbsent = true;
						break;
					}
					else
					{
						// Single rank with a first size: any missing size makes it incomplete.
						// Example: [3,] fails because dimension 1 is null.
						foreach (ParseSymbol symbol1 in rankAST.DimensionSizeSymbols)
						{
							if (symbol1 == null)
							{
								retVal = false;
								break;
							}
						}
					}
					break;
				}
				else
				{
					// First dimension has no size, so any later size makes the rank incomplete.
					// Example: [,3] fails at index 1.
					foreach (ParseSymbol symbol1 in rankAST.DimensionSizeSymbols)
					{
						if (symbol1 != null)
						{
							retVal = false;
							break;
						}
					}
					break;
				}
			}

			// Errors go on the non-null size symbols only; the message is DimensionSizeNotAllowed
			// when specifierAbsent was set, else DimensionSizesIncomplete.
			if (retVal == false && rankAST.DimensionSizeSymbols.Count > 0)
			{
				for (int i = 0, count = rankAST.DimensionSizeSymbols.Count; i < count; i++)
				{
					ParseSymbol symbol = (ParseSymbol)rankAST.DimensionSizeSymbols[i];
					if (symbol != null)
					{
						if (errorString == null) errorString = specifierAbsent ?
							LocalizationManager.GetString(
							"MELMEREN.Baltie4.IconCode.IconCodeParser.DimensionSizeNotAllowed") :
							LocalizationManager.GetString(
							"MELMEREN.Baltie4.IconCode.IconCodeParser.DimensionSizesIncomplete");
							
						ReportError(run, new ParserError(
							errorString,
							symbol.Region,
							symbol.RegionStart,
							symbol.RegionEnd), true);

						if (genRankAST != null) // generation only
						{
							if (errorTextString == null)
							{
								errorTextString = String.Format(LocalizationManager.CurrentUICulture, ErrorText, errorString);
							}

							GenerationText errorGenText = (genRankAST).DimensionSizeGenTexts[i];
							GenerationText repeatResult = null;
							foreach (object obj in errorGenText.GetResponsibleObjects())
							{
								repeatResult = new GenerationText(
									obj, (object)repeatResult ?? errorTextString);
							}
							errorGenText.Clear();
							if (repeatResult != null)
							{
								errorGenText.Add(repeatResult);
							}
							else
							{
								errorGenText.Add(errorTextString);
							}
						}
					}
				}
			}

			return retVal;
		}
		#endregion
		#region CheckNewArrayRanks
		/// <summary>
		/// New-array expressions need a size in every dimension of the first rank, while all later
		/// ranks are checked by CheckTypeRanks and must have none. Example: new int[2,][] reports
		/// the missing size at separator index 1 and passes the trailing [] rank.
		/// </summary>
		private bool CheckNewArrayRanks(Parser.ParseRun run, RankSpecifierAST rankAST)
		{
			if (rankAST == null)
			{
				return true;
			}

			GenRankSpecifierAST genRankAST = rankAST as GenRankSpecifierAST;

			string errorString = null;
			string errorTextString = null;
			bool retVal = true;

			for (int i = 0, count = rankAST.DimensionSizeSymbols.Count; i < count; i++)
			{
				ParseSymbol symbol = (ParseSymbol)rankAST.DimensionSizeSymbols[i];
				if (symbol == null)
				{
					if (errorString == null) errorString = LocalizationManager.GetString(
						"MELMEREN.Baltie4.IconCode.IconCodeParser.DimensionSizesIncomplete");

					// A missing size has no symbol of its own, so the error is placed on the
					// dimension separator at the same index.
					ParseSymbol separatorSymbol = (ParseSymbol)rankAST.DimensionDimSepSymbols[i];
					ReportError(run, new ParserError(
						errorString,
						separatorSymbol.Region,
						separatorSymbol.RegionStart,
						separatorSymbol.RegionEnd), true);

					if (genRankAST != null) // generating code only
					{
						if (errorTextString == null)
						{
							errorTextString = String.Format(LocalizationManager.CurrentUICulture, ErrorText, errorString);
						}

						// Error text is appended, followed by "1" as the size, so the generated
						// expression still has a value in that dimension.
						GenerationText errorGenText = genRankAST.DimensionSizeGenTexts[i];
						errorGenText.Add(errorTextString);
						errorGenText.Add("1");
					}
					retVal = false;
				}
			}

			retVal = retVal & CheckTypeRanks(run, rankAST.Next);
			return retVal;
		}
		#endregion
		#endregion

		#region BuildCCType
		/// <summary>
		/// Recurses down the Next chain, so each rank wraps the type built from the rest and the
		/// item type parsed by CodeTypeBuilder sits innermost. Example: "int" with ranks of 2 and
		/// then 1 dimensions gives DefaultTypeLiteralArray(2, DefaultTypeLiteralArray(1, int)).
		/// </summary>
		private static ITypeLiteral BuildCCType(string itemType, RankSpecifierAST rankData)
		{
			if (rankData == null)
			{
				return CodeTypeBuilder.ParseType(itemType);
			}

			return new DefaultTypeLiteralArray(rankData.Dimensions, BuildCCType(itemType, rankData.Next));
		}
        #endregion

		#region BuildTypeExpressionAST
		/// <summary>
		/// Tokenizes the text as C# through a StringReader and lets TypeExpressionCSharpParser
		/// build the AST, chained after precedingExpr.
		/// </summary>
		private static TypeExpression BuildTypeExpressionAST(TypeExpression precedingExpr, string text)
        {
            CSharpTokenizer tokenizer = new CSharpTokenizer(new ScannerReader(new StringReader(text)));
            return TypeExpressionCSharpParser.BuildTypeExpressionAST(precedingExpr, tokenizer);
        }
        #endregion

		#region TranslateAdditionalsReadonly, TranslateAdditionalsVisibility, TranslateAdditionalsInstanceMember
		/// <summary>
		/// ORs into the given flags; modifiers other than ReadOnly and WriteOnly leave them
		/// unchanged.
		/// </summary>
		protected static CodeCompletionAdditionals TranslateAdditionalsReadonly(CodeCompletionAdditionals additionals, FieldModifier modifier)
		{
			switch (modifier)
			{
				case FieldModifier.ReadOnly:
					additionals |= CodeCompletionAdditionals.ReadOnly;
					break;
				case FieldModifier.WriteOnly:
					additionals |= CodeCompletionAdditionals.WriteOnly;
					break;
			}

			return additionals;
		}

		/// <summary>
		/// Static wins: when the Static bit is set, Public and Internal are not translated.
		/// Example: Static|Public adds only Static.
		/// </summary>
		protected static CodeCompletionAdditionals TranslateAdditionalsVisibility(CodeCompletionAdditionals additionals, MemberAccess access)
		{

			if ((MemberAccess.Static & access) != 0)
			{
				additionals |= CodeCompletionAdditionals.Static;
			}
			else
			{
				if ((MemberAccess.Public & access) != 0)
				{
					additionals |= CodeCompletionAdditionals.Public;
				}

				if ((MemberAccess.Internal & access) != 0)
				{
					additionals |= CodeCompletionAdditionals.Internal;
				}
			}

			return additionals;
		}

		/// <summary>
		/// Only the Instance scope adds a flag.
		/// </summary>
		protected static CodeCompletionAdditionals TranslateAdditionalsInstanceMember(CodeCompletionAdditionals additionals, MemberScope scope)
		{
			if (scope == MemberScope.Instance)
			{
				additionals |= CodeCompletionAdditionals.InstanceMember;
			}
			return additionals;
		}
		#endregion //TranslateAdditionalsXXX

		#endregion

		#region Updater Methods
		/// <summary>
		/// Must be called before an updater run. It builds a fresh tree of an
		/// ExternalParentCodeNode root holding one BlockCodeNode, and points the current context at
		/// the block so AddNode attaches nodes there. A null provider throws; parentTextLocation is
		/// not checked.
		/// </summary>
		public void ResetUpdaterMode(
			IParentObjectProvider parentObjectProvider, 
			TextLocation parentTextLocation)
		{
			if (parentObjectProvider == null) throw new ArgumentNullException("parentObjectProvider");

			this.parentObjectProvider = parentObjectProvider;
			this.parentTextLocation = parentTextLocation;

			ExtensionCodeNode root = new ExternalParentCodeNode(parentObjectProvider);

			BlockCodeNode block = new BlockCodeNode();
			root.Add(block);

            this.currentContext = new ContextRecord(block);

			this.resultCodeTree = root;
		}

		/// <summary>
		/// Views the base currentContext as a ContextRecord; the cast throws if another kind of
		/// context is stored.
		/// </summary>
		private ContextRecord UpdaterContext
		{
			get
			{
				return (ContextRecord)this.currentContext;
			}
			set
			{
				this.currentContext = value;
			}
		}

		public ExtensionCodeNode ResultCodeTree
		{
			get
			{
				return this.resultCodeTree;
			}
		}
		/// <summary>
		/// Returns a new array copy on each call, so callers cannot change the internal list
		/// through it.
		/// </summary>
		public ExtensionCodeNode[] ResultThreadCodeTrees
		{
			get
			{
				if (this.resultThreadCodeTrees == null)
				{
					return EmptyConnectionCodeNodes;
				}
				return this.resultThreadCodeTrees.ToArray();
			}
		}

		#region OpenVisibleToNode, CloseVisibleToNodes
		/// <summary>
		/// Depth-first walk that pushes every LocalVariableCodeNode reachable through nested
		/// ExtensionCodeNodes, in child order; other node kinds, and children of local variable
		/// nodes, are not searched.
		/// </summary>
		private void OpenVisibleToNode(ExtensionCodeNode node)
		{
			if (node == null) throw new ArgumentNullException("node");

			for (int i = 0, count = node.Count; i < count; i++)
			{
				CodeNode child = node[i];

				ExtensionCodeNode extChild = child as ExtensionCodeNode;
				if (extChild != null)
				{
					this.OpenVisibleToNode(extChild);
				}
				else
				{
					LocalVariableCodeNode localChild = child as LocalVariableCodeNode;
					if (localChild != null)
					{
						this.OpenVisibleToNode(localChild);
					}
				}
			}
		}

		/// <summary>
		/// Creates the stack on first use, which is why CloseVisibleToNodes tolerates a null stack.
		/// </summary>
		private void OpenVisibleToNode(LocalVariableCodeNode node)
		{
			if (this.openVisibleToNodes == null)
			{
				this.openVisibleToNodes = new Stack();
			}
			this.openVisibleToNodes.Push(node);
		}
		/// <summary>
		/// Pops until the depth equals newTop and sets each popped local's visibility end to loc,
		/// passing included through. When newTop is not below the current depth, nothing is popped.
		/// Example: depth 5 with newTop 3 closes the two newest locals.
		/// </summary>
		private void CloseVisibleToNodes(int newTop, TextLocation loc, bool included)
		{
			if (this.openVisibleToNodes != null)
			{
				while (this.openVisibleToNodes.Count > newTop)
				{
					((LocalVariableCodeNode)this.openVisibleToNodes.Pop()).SetVisibleTo(loc, included);
				}
			}
		}
		#endregion

		#region AddNode, AddInlineNode
		/// <summary>
		/// Adds nothing and returns null when there is no record, or when CloseLocalVarContext
		/// already cleared the record's node. Otherwise the node gets the symbol's start and end
		/// relative to parentTextLocation and goes under the context node.
		/// </summary>
		private CodeNode AddNode(CodeNode node, ParseSymbol symbol)
		{
			ContextRecord record = this.UpdaterContext;
			if (record == null || record.CodeNode == null)
			{
				return null;
			}

			node.Region = new FixedTextRegion(
				parentTextLocation,
				ToTextCoordinates(symbol.Region.Start),
				ToTextCoordinates(symbol.Region.End));

			record.CodeNode.Add(node);

			return node;
		}

		/// <summary>
		/// Same behaviour as AddNode; inline nodes need no extra handling.
		/// </summary>
		private CodeNode AddInlineNode(ExtensionCodeNode inlineNode, ParseSymbol symbol)
		{
			return this.AddNode(inlineNode, symbol);
		}
		#endregion

		#region CloseLocalVarContext
		/// <summary>
		/// Called when a node might have been built and other context records have been stored.
		/// </summary>
		/// <param name="run">The run that was responsible.</param>
		private void CloseLocalVarContext(Parser.ParseRun run)
		{
			// Passes false for included when closing the locals.
			this.CloseLocalVarContext(run, false);
		}

		/// <summary>
		/// Called when a node might have been built and other context records have been stored.
		/// </summary>
		/// <param name="run">The run that was responsible.</param>
		private void CloseLocalVarContext(Parser.ParseRun run, bool included)
		{
			// The end is taken from the symbol on top of the parse stack. Setting CodeNode to null
			// afterwards makes later AddNode calls for this record return null and makes
			// OnContextRestored skip its region fix.
			ContextRecord record = this.UpdaterContext;
			if (record != null && record.CodeNode != null)
			{
				ParseSymbol symbol = run.Stack[run.Stack.Count - 1];

				// fix end text coordinates

				TextLocation endTextLocation = new FixedTextLocation(
					parentTextLocation,
					ToTextCoordinates(symbol.Region.End));

				this.CloseVisibleToNodes(record.VisibleToNodesTop, endTextLocation, included);

				record.CodeNode.Region = new FixedTextRegion(record.CodeNode.Region.Start, endTextLocation);

				// clear updater-mode code node, not longer needed

				record.CodeNode = null;
			}


		}

		#endregion

		#region ToExpressionDataType
		/// <summary>
		/// The four expression classifications map one to one; every other classification becomes
		/// Other.
		/// </summary>
		private static ExpressionDataType ToExpressionDataType(InlineCodeParseClassification classification)
		{
			switch (classification)
			{
				case InlineCodeParseClassification.ExpressionAssignment:
					return ExpressionDataType.Assignment;
				case InlineCodeParseClassification.ExpressionInvocation:
					return ExpressionDataType.Invocation;
				case InlineCodeParseClassification.ExpressionIncrementDecrement:
					return ExpressionDataType.IncrementDecrement;
				case InlineCodeParseClassification.ExpressionNewObject:
					return ExpressionDataType.NewObject;
			}

			return ExpressionDataType.Other;
		}
		#endregion

		#region SetHeadTail
		/// <summary>This is a vital convenience method to set a complete head-tail pair with synbols with one call.</summary>
		private void SetHeadTail(Parser.ParseRun run, Rule rule, ParseSymbol head, ParseSymbol tail)
		{
			// Passes false for both leave flags, so both the head and the tail are always
			// replaced.
			this.SetHeadTail(run, rule, head, false, tail, false);
		}

		/// <summary>This is a vital convenience method to set a complete head-tail pair with synbols with one call
		/// while options can be specified whether to leave the head or tail currently on the stack.</summary>
		private void SetHeadTail(Parser.ParseRun run, 
		                         Rule rule, 
		                         ParseSymbol head, bool headLeaveCurrent, 
		                         ParseSymbol tail, bool tailLeaveCurrent)
		{
			// Acts only when the stack holds a symbol below the rule's right-hand side;
			// Stack[rule, -1] is the symbol just before it. If that is HEAD_TAIL with
			// ParseSymbolHeadTail data, a head is kept only when headLeaveCurrent is true and one
			// is already set, and the tail works the same way. Example: with headLeaveCurrent true
			// and Head null, the new head is stored.
			if (run.Stack.Count > rule.RhsCount)
			{
				ParseSymbol prevHeadTailSymbol = run.Stack[rule, -1];
				if (GetSymbol(SymbolConstants.HEAD_TAIL).Equals(prevHeadTailSymbol.Symbol))
				{
					ParseSymbolHeadTail prevHeadTail = prevHeadTailSymbol.Data as ParseSymbolHeadTail;
					if (prevHeadTail != null)
					{
						// try to figure out which head to use

						if (prevHeadTail.Head == null || !headLeaveCurrent) prevHeadTail.Head = head;

						// try to figure out which tail to use

						if (prevHeadTail.Tail == null || !tailLeaveCurrent) prevHeadTail.Tail = tail;
					}
				}
			}
		}
		#endregion

		#region GenerateCharacterVariableName
		/// <summary>
		/// Class content passes false to GenerateVariableName; all other content passes true.
		/// </summary>
		private string GenerateCharacterVariableName(Parser.ParseRun run, AbstractCharacter character)
		{
			if (((IconCodeParseRun)run).IsClassContent)
			{
				return character.GenerateVariableName(false);
			}

			return character.GenerateVariableName(true);
		}
		#endregion

		#region XML tag formatting methods
		/// <summary>
		/// Formats an extended XML tag as opening tag without closing '>' character and converts it to lower case. 
		/// For example the tag "FONT" gets converted 
		/// to C# string "&lt;font".
		/// </summary>
		/// <param name="tag">The tag to be formatted.</param>
		/// <returns>The formatted, not yet closed opening XML tag as string.</returns>
		public static string FormatOpeningExtTag(AbstractXmlTagCommand tag)
		{
			// ToLower uses the current culture's casing rules, as do the three formatters below.
			return "<" + tag.TagName.ToLower();
		}

		/// <summary>
		/// Formats a simple XML tag as opening and closing tag by appending a '/>' character and converting it to lower case. 
		/// For example the C# string "@<br@" gets converted 
		/// to C# string "&lt;br/&gt;".
		/// </summary>
		/// <param name="tag">The tag to be formatted.</param>
		/// <returns>The formatted opening and closing XML tag as string.</returns>
		public static string FormatOpeningAndClosingTag(AbstractXmlTagCommand tag)
		{
			return "<" + tag.TagName.ToLower() + "/>";
		}

		/// <summary>
		/// Formats an XML tag as opening tag by appending a '>' character and converting it to lower case. 
		/// For example the C# string "@<font@" gets converted 
		/// to C# string "&lt;font&gt;".
		/// </summary>
		/// <param name="tag">The tag to be formatted.</param>
		/// <returns>The formatted opening XML tag as string.</returns>
		public static string FormatOpeningTag(AbstractXmlTagCommand tag)
		{
			return "<" + tag.TagName.ToLower() + ">";
		}

		/// <summary>
		/// Formats an XML tag as closing tag by prepending a '/' character and converting it to lower case. 
		/// For example the C# string "@<font@" gets converted 
		/// to C# string "&lt;/font&gt;".
		/// </summary>
		/// <param name="tag">The tag to be formatted.</param>
		/// <returns>The formatted closing XML tag as string.</returns>
		public static string FormatClosingTag(AbstractXmlTagCommand tag)
		{
			return "</" + tag.TagName.ToLower() + ">";
		}
		#endregion
		#region FormatFont
		/// <summary>
		/// Casts the int to FontStyle. Zero gives Regular; otherwise the set bits are appended in
		/// the fixed order Bold, Italic, Strikeout, Underline, joined with "|". Example: 3 (Bold 1
		/// | Italic 2) gives "System.Drawing.FontStyle.Bold|System.Drawing.FontStyle.Italic". Bits
		/// outside these four leave the style text empty.
		/// </summary>
		public static string FormatFont(string fontFamily, float size, int style)
		{
			FontStyle fontStyle = (FontStyle) style;

			string styleString = string.Empty;
			if (fontStyle == FontStyle.Regular)
			{
				styleString = "System.Drawing.FontStyle.Regular";
			}
			else
			{
				if ((fontStyle & FontStyle.Bold) != 0)
				{
					styleString = "System.Drawing.FontStyle.Bold";
				}
				if ((fontStyle & FontStyle.Italic) != 0)
				{
					if (styleString.Length != 0)
					{
						styleString += "|";
					}
					styleString += "System.Drawing.FontStyle.Italic";
				}
				if ((fontStyle & FontStyle.Strikeout) != 0)
				{
					if (styleString.Length != 0)
					{
						styleString += "|";
					}
					styleString += "System.Drawing.FontStyle.Strikeout";
				}
				if ((fontStyle & FontStyle.Underline) != 0)
				{
					if (styleString.Length != 0)
					{
						styleString += "|";
					}
					styleString += "System.Drawing.FontStyle.Underline";
				}
			}

			// The call text is formatted with the invariant culture, while family and size are
			// rendered as literals by the current language's formatter.
			return string.Format(
				CultureInfo.InvariantCulture,
				"MELMEREN.XUtility.XFontUtility.CreateFont({0},{1},{2})",
                LanguageManager.CurrentLanguage.CreateFormatter().FormatValue(fontFamily),
                LanguageManager.CurrentLanguage.CreateFormatter().FormatValue(size),
				styleString);
		}
		#endregion

		#region GetGenerationText
		/// <summary>
		/// Accepts either ExpressionData, returning its GenText, or a GenerationText itself. Any
		/// other type fails the second cast too, and its InvalidCastException escapes.
		/// </summary>
		private static GenerationText GetGenerationText(object obj)
		{
			try
			{
				return ((ExpressionData)obj).GenText;
			}
			catch (InvalidCastException ex)
			{
				return (GenerationText)obj;
			}
		}
		#endregion

		/// <summary>
		/// If the Enumeration is DateTimePropertyEnum.Parse, then the format looks as follows : System.DateTime.Parse({0,})
		/// the System.DateTime.Parse function supports various DateTime formats (if no error occurred while parsing the string) 
		/// For Informations on supported DateTime formats : Look at System.DateTime.Parse function in the .NetFramework SDK Help.
		/// For the other DateTimePropertyEnums this function returns a data string, defining the 
		/// format to get the value of one the value fields.
		/// i.e. : DateTimePropertyEnum.Day -> "new System.DateTime(0,0,{0},0,0,0,0)")
		/// </summary>
		/// <param name="enm"></param>
		/// <returns></returns>
		public static string FormatConvertToDateTime(DateTimePropertyEnum enm)
		{
			// Returns a format template whose {0} is filled by the caller; enum values not listed
			// return null.
			string convertType = null;
			switch (enm)
			{
				case DateTimePropertyEnum.Parse:
					convertType = "System.DateTime.Parse({0,})"; break;
				case DateTimePropertyEnum.CompleteDateTime:
					convertType = "new System.DateTime({0,})"; break;
				case DateTimePropertyEnum.Year:
					convertType = "new System.DateTime({0},0,0,0,0,0,0)"; break;
				case DateTimePropertyEnum.Month:
					convertType = "new System.DateTime(0,{0},0,0,0,0,0)"; break;
				case DateTimePropertyEnum.Day:
					convertType = "new System.DateTime(0,0,{0},0,0,0,0)"; break;
				case DateTimePropertyEnum.HourBig:
					convertType = "new System.DateTime(0,0,0,{0},0,0,0)"; break;
				case DateTimePropertyEnum.Minute:
					convertType = "new System.DateTime(0,0,0,0,{0},0,0)"; break;
				case DateTimePropertyEnum.Second:
					convertType = "new System.DateTime(0,0,0,0,0,{0},0)"; break;
				case DateTimePropertyEnum.Milisecond:
					convertType = "new System.DateTime(0,0,0,0,0,0,{0})"; break;

			}
			return convertType;
		}
		#endregion
	}
}
