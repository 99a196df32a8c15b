/*
 * Builds a tree of code-completion nodes (namespaces, types, members, parameters, blocks and local
 * variables) from the reductions of the C# grammar, and gives every node a text region anchored to
 * parentLocation. ResetResult must run first: it creates the root node and the first
 * ContextRecord, and the hooks OnStarting, ReduceAction, OnContextSaved, OnContextRestored and
 * OnFinished then all work on the shared currentContext. Declarations are added as children of the
 * current record's node, and containers also become the node of a fresh record. The CurrentContext
 * property lets the base parser read and replace records, and restoring one ends its node's
 * region. Local variables are pushed on openVisibleToNodes when declared and popped, with a
 * visibility end, when the record or block that owns them closes.
 */
using System.Collections;
using MELMEREN.CodeCompletion;
using MELMEREN.Localization;
using MELMEREN.Parser;
using MELMEREN.SourceCode;

namespace MELMEREN.CSharpParser.CodeCompletion
{
    /// <summary>
    /// Extends the type-building C# parser with reduce actions and parse hooks that grow the tree
    /// exposed through ResultCodeTree. Each run needs a prior ResetResult call, because OnStarting
    /// and OnFinished read currentContext.CodeNode without a null check on currentContext.
    /// </summary>
    public class CodeCompletionCSharpParser : TypeBuildingCSharpParser
    {
        /// <summary>
        /// One parsing context: the node that new children go under, the input location saved with
        /// it, and how many open local-variable nodes existed when it was made. Records are
        /// mutable. Closing-brace reductions set CodeNode to null, so later additions through the
        /// same record are dropped by the null checks in AddNode and AddContextNode, and
        /// OnContextRestored skips it.
        /// </summary>
        private sealed class ContextRecord
        {
            /// <summary>
            /// Written by OnContextSaved. AddContextNode(node) uses it as the start point of a
            /// member node, and records made by AddContextNode copy it forward unchanged.
            /// </summary>
            public ParseLocation Location;
            /// <summary>
            /// Node that receives children. It is null once its closing brace has been reduced.
            /// </summary>
            public CodeNode CodeNode;
            /// <summary>
            /// Height of openVisibleToNodes when the record was made. CloseVisibleToNodes pops back
            /// to this height: with 5 open locals and a top of 3, the two newest get their
            /// visibility end. int.MaxValue makes closing pop nothing.
            /// </summary>
            public int VisibleToNodesTop;

            public ContextRecord(CodeNode codeNode) : this(codeNode, new ParseLocation(0, 0), 0) { }
            /// <summary>
            /// Keeps the node and location of an existing record but starts a new visibility top,
            /// so locals declared after this point belong to the copy and close with it.
            /// </summary>
            public ContextRecord(ContextRecord rec, int localVarTop) : this(rec.CodeNode, rec.Location, localVarTop) { }
            /// <summary>
            /// Full constructor, used by AddContextNode to start a record for a newly added node at
            /// the current stack height.
            /// </summary>
            public ContextRecord(CodeNode codeNode, ParseLocation location, int visibleToNodesTop)
            {
                CodeNode = codeNode;
                Location = location;
                VisibleToNodesTop = visibleToNodesTop;
            }
        }

        /// <summary>
        /// Operator member whose displayed name is computed on each read from the stored operator
        /// and the current parameter count, not fixed at construction.
        /// </summary>
        private sealed class PrivateSymbolOperatorCodeNode : SymbolOperatorCodeNode
        {
            private readonly Operator op;
            public PrivateSymbolOperatorCodeNode(Operator @operator, CodeCompletionAdditionals additionals, ITypeLiteral type) : base(additionals, type)
            {
                op = @operator;
            }

            /// <summary>
            /// The second argument is true when more than one formal parameter is present, so the
            /// name depends on whether the operator is binary or unary. Because Count is read at
            /// access time, the answer is only right once the parameter nodes have been added under
            /// this node by the parameter reductions.
            /// </summary>
            public override string Name { get { return ToFrameworkName(op, (FormalParameters.Count > 1), false); } }
        }

        /// <summary>
        /// Copies line and character one to one with no offset. Anchoring happens only where the
        /// result is paired with parentLocation.
        /// </summary>
        protected static TextCoordinates ToTextCoordinates(ParseLocation loc)
        {
            return new TextCoordinates(loc.Line, loc.Character);
        }

        protected static CodeCompletionAdditionals TranslateAdditionalsReadonly(CodeCompletionAdditionals additionals, Modifiers modifiers)
        {
            if ((modifiers & Modifiers.Readonly) != 0) additionals |= CodeCompletionAdditionals.Readonly;
            return additionals;
        }

        /// <summary>
        /// Public wins: when it is present, no other visibility flag is added. Otherwise Protected
        /// and Internal are each added on their own, so protected internal yields both. A member
        /// with neither, such as a private one, gets no visibility flag at all.
        /// </summary>
        protected static CodeCompletionAdditionals TranslateAdditionalsVisibility(CodeCompletionAdditionals additionals, Modifiers modifiers)
        {
            if ((modifiers & Modifiers.Public) != 0)
            {
                additionals |= CodeCompletionAdditionals.Public;
            }
            else
            {
                if ((modifiers & Modifiers.Protected) != 0) additionals |= CodeCompletionAdditionals.Protected;
                if ((modifiers & Modifiers.Internal) != 0) additionals |= CodeCompletionAdditionals.Internal;
            }
            return additionals;
        }

        /// <summary>
        /// Sets InstanceMember when Static is absent, so a member written with no modifiers counts
        /// as an instance member.
        /// </summary>
        protected static CodeCompletionAdditionals TranslateAdditionalsInstanceMember(CodeCompletionAdditionals additionals, Modifiers modifiers)
        {
            if ((modifiers & Modifiers.Static) == 0) additionals |= CodeCompletionAdditionals.InstanceMember;
            return additionals;
        }

        /// <summary>
        /// Each single-flag translator ORs one CodeCompletionAdditionals bit into the accumulator
        /// when its modifier bit is set, and otherwise returns the value unchanged. That is why the
        /// reductions can chain them in any order.
        /// </summary>
        protected static CodeCompletionAdditionals TranslateAdditionalsAbstract(CodeCompletionAdditionals additionals, Modifiers modifiers)
        {
            if ((modifiers & Modifiers.Abstract) != 0) additionals |= CodeCompletionAdditionals.Abstract;
            return additionals;
        }

        protected static CodeCompletionAdditionals TranslateAdditionalsVirtual(CodeCompletionAdditionals additionals, Modifiers modifiers)
        {
            if ((modifiers & Modifiers.Virtual) != 0) additionals |= CodeCompletionAdditionals.Virtual;
            return additionals;
        }

        protected static CodeCompletionAdditionals TranslateAdditionalsOverriden(CodeCompletionAdditionals additionals, Modifiers modifiers)
        {
            if ((modifiers & Modifiers.Override) != 0) additionals |= CodeCompletionAdditionals.Overriden;
            return additionals;
        }

        protected static CodeCompletionAdditionals TranslateAdditionalsSealed(CodeCompletionAdditionals additionals, Modifiers modifiers)
        {
            if ((modifiers & Modifiers.Sealed) != 0) additionals |= CodeCompletionAdditionals.Sealed;
            return additionals;
        }

        protected static CodeCompletionAdditionals TranslateAdditionalsUnsafe(CodeCompletionAdditionals additionals, Modifiers modifiers)
        {
            if ((modifiers & Modifiers.Unsafe) != 0) additionals |= CodeCompletionAdditionals.Unsafe;
            return additionals;
        }

        /// <summary>
        /// Reads the same Static bit as TranslateAdditionalsInstanceMember but yields StaticClass.
        /// Only the class header applies it, while members use the instance-member translation.
        /// </summary>
        protected static CodeCompletionAdditionals TranslateAdditionalsStaticClass(CodeCompletionAdditionals additionals, Modifiers modifiers)
        {
            if ((modifiers & Modifiers.Static) != 0) additionals |= CodeCompletionAdditionals.StaticClass;
            return additionals;
        }

        protected static CodeCompletionAdditionals TranslateAdditionalsNew(CodeCompletionAdditionals additionals, Modifiers modifiers)
        {
            if ((modifiers & Modifiers.New) != 0) additionals |= CodeCompletionAdditionals.New;
            return additionals;
        }

        protected static CodeCompletionAdditionals TranslateAdditionalsExternal(CodeCompletionAdditionals additionals, Modifiers modifiers)
        {
            if ((modifiers & Modifiers.Extern) != 0) additionals |= CodeCompletionAdditionals.External;
            return additionals;
        }

        /// <summary>
        /// Root of the tree built during a run. Each ResetResult replaces it, and ResultCodeTree
        /// returns it.
        /// </summary>
        private ExtensionCodeNode resultCodeTree;
        /// <summary>
        /// Anchor paired with every parse location whenever a node region is created.
        /// </summary>
        private TextLocation parentLocation;
        /// <summary>
        /// Record whose CodeNode receives new children. AddContextNode, the *_ENTERED statement
        /// rules and the CurrentContext setter replace it.
        /// </summary>
        private ContextRecord currentContext;
        /// <summary>
        /// Local-variable nodes whose visibility end is not known yet, newest on top. The stack is
        /// created on first push, so a null stack counts as height 0 everywhere.
        /// </summary>
        private Stack openVisibleToNodes;

        public CodeCompletionCSharpParser()
        {
            CatchComments = true;
        }

        /// <summary>
        /// Filled during parsing once ResetResult has created it. OnFinished gives it its final
        /// region.
        /// </summary>
        public ExtensionCodeNode ResultCodeTree { get { return resultCodeTree; } }

        /// <summary>
        /// Prepares a run. With a parent object provider, the root is an ExternalParentCodeNode
        /// wrapping it; otherwise it is a plain ExtensionCodeNode. A non-null initialStackNode
        /// becomes a child of the root and the starting context, so parsing continues inside it.
        /// With null, the root itself is the starting context.
        /// </summary>
        public void ResetResult(IParentObjectProvider parentObjectProvider, TextLocation parentLocation, CodeNode initialStackNode)
        {
            ExtensionCodeNode result = parentObjectProvider is not null ? new ExternalParentCodeNode(parentObjectProvider) : new ExtensionCodeNode();
            if (initialStackNode is not null) result.Add(initialStackNode);
            else initialStackNode = result;
            currentContext = new ContextRecord(initialStackNode);
            this.parentLocation = parentLocation;
            resultCodeTree = result;
        }

        /// <summary>
        /// Lets the base parser read and replace the record. The setter casts, so only a
        /// ContextRecord or null may be assigned.
        /// </summary>
        protected override object CurrentContext
        {
            get { return currentContext; }
            set { currentContext = (ContextRecord)value; }
        }

        /// <summary>
        /// Stamps the current input location on the record being saved; AddContextNode(node) later
        /// uses it as a node start. Without a record there is nothing to stamp, and the base hook
        /// is skipped as well.
        /// </summary>
        protected override void OnContextSaved(Parser.Parser.ParseRun run)
        {
            if (currentContext == null) return;
            currentContext.Location = run.CurrentInputLocation;
            base.OnContextSaved(run);
        }

        /// <summary>
        /// Finishes the record passed as previous. Its node keeps the region start and gets an end,
        /// and every local opened since that record was made gets the same end with included set to
        /// true. Records whose node was set to null by a closing brace are skipped, because their
        /// region was already set there.
        /// </summary>
        protected override void OnContextRestored(object previous, Parser.Parser.ParseRun run)
        {
            ContextRecord rec = (ContextRecord)previous;
            if (rec is not null && rec.CodeNode is not null)
            {
                FixedTextLocation endLoc = run.ErrorRecovering ?
                    new FixedTextLocation(parentLocation, ToTextCoordinates(run.CurrentInputLocation)) :
                    new FixedTextLocation(parentLocation, ToTextCoordinates(run.ShiftedInputLocation));
                // end location is the current location while recovering from an error, otherwise the shift location
                rec.CodeNode.Region=new FixedTextRegion(rec.CodeNode.Region.Start, endLoc);
                CloseVisibleToNodes(rec.VisibleToNodesTop, endLoc, true);
            }
            base.OnContextRestored(previous, run);
        }

        /// <summary>
        /// Pushes a local whose visibility end is still unknown, creating the stack on first use.
        /// </summary>
        private void OpenVisibleToNode(LocalVariableCodeNode node)
        {
            if (openVisibleToNodes is null) openVisibleToNodes = new Stack();
            openVisibleToNodes.Push(node);
        }

        /// <summary>
        /// Pops until the height equals newTop and gives each popped local the end loc. Nothing
        /// happens when the stack was never created or is already at or below newTop, which is
        /// always so for int.MaxValue.
        /// </summary>
        private void CloseVisibleToNodes(int newTop, TextLocation loc, bool included)
        {
            if (openVisibleToNodes is not null)
                while (openVisibleToNodes.Count > newTop) ((LocalVariableCodeNode)(openVisibleToNodes.Pop())).SetVisibleTo(loc, included);
        }

        /// <summary>
        /// After the base start hook, sets the current context node and each ancestor up to the
        /// root to one point region at the current input location. OnFinished later extends this
        /// point, keeping its start.
        /// </summary>
        protected override void OnStarting(Parser.Parser.ParseRun run)
        {
            base.OnStarting(run);
            // Select a single point location for the current left context
            FixedTextRegion region = new FixedTextRegion(new FixedTextLocation(parentLocation, ToTextCoordinates(run.CurrentInputLocation)));

            // Update the region from the current context node up to the top node
            CodeNode node = currentContext.CodeNode;
            // Walks upward from the context node. When an initialStackNode was given, this covers
            // it and then the root.
            do
            {
                node.Region = region;
                // Stops at resultCodeTree even if it has a ParentNode, so nothing above the result
                // tree is changed. The null test ends the walk for a node not under the root.
                if (node == resultCodeTree) break;
                node = node.ParentNode;
            } while (node is not null);
        }

        /// <summary>
        /// Ends the run. Locals still open above the current record's top get the current input
        /// location as their visibility end, included. Then the current node and every ancestor up
        /// to the root get a region from the root's start, set in OnStarting, to that location.
        /// </summary>
        protected override void OnFinished(Parser.Parser.ParseRun run, object data, bool accept)
        {
            base.OnFinished(run, data, accept);
            FixedTextLocation endLoc = new FixedTextLocation(parentLocation, ToTextCoordinates(run.CurrentInputLocation));
            CloseVisibleToNodes(currentContext.VisibleToNodesTop, endLoc, true);

            // Update only the end of the region, since the position hasn't been read and processed yet (spaces must be ignored for proper result)
            FixedTextRegion region = new FixedTextRegion(resultCodeTree.Region.Start, endLoc);
            
            // Update the region from the current context node up to the top node
            CodeNode node = currentContext.CodeNode;
            do
            {
                node.Region = region;
                if (node == resultCodeTree) break;
                node = node.ParentNode;
            } while (node is not null);
        }

        /// <summary>
        /// Starts the new context node at the first character of the given symbol; the type headers
        /// use this.
        /// </summary>
        private CodeNode AddContextNode(CodeNode node, ParseSymbol symbol)
        {
            return AddContextNode(node, symbol.Region.Start);
        }

        /// <summary>
        /// Starts the new context node at the location last saved into the current record by
        /// OnContextSaved. Member markers such as METHOD_INTRODUCED use this. It returns null when
        /// there is no record.
        /// </summary>
        private CodeNode AddContextNode(CodeNode node)
        {
            if (currentContext is null) return null;
            return AddContextNode(node, currentContext.Location);
        }

        /// <summary>
        /// Adds node under the current context node with a point region at loc, then makes it the
        /// current context. The new record keeps the old Location and takes the present height of
        /// openVisibleToNodes as its top, so locals declared inside close with it. The old record
        /// is not kept here; only the CurrentContext setter brings an earlier one back. It returns
        /// null and adds nothing when there is no record or its node was closed.
        /// </summary>
        private CodeNode AddContextNode(CodeNode node, ParseLocation loc)
        {
            if (currentContext is null || currentContext.CodeNode is null) return null;
            node.Region = new FixedTextRegion(new FixedTextLocation(parentLocation, ToTextCoordinates(loc)));
            currentContext.CodeNode.Add(node);
            currentContext = new ContextRecord(node, currentContext.Location, (openVisibleToNodes is null) ? 0 : openVisibleToNodes.Count);
            return node;
        }

        /// <summary>
        /// Adds a leaf child covering the symbol's full region. The current context stays
        /// unchanged.
        /// </summary>
        private CodeNode AddNode(CodeNode node, ParseSymbol symbol)
        {
            if (currentContext is null || currentContext.CodeNode is null) return null;
            node.Region = new FixedTextRegion(parentLocation, ToTextCoordinates(symbol.Region.Start), ToTextCoordinates(symbol.Region.End));
            currentContext.CodeNode.Add(node);
            return node;
        }

        /// <summary>
        /// Adds a leaf child with a point region at loc. Parameters recovered from syntax errors,
        /// which have no name symbol to span, are added this way.
        /// </summary>
        private CodeNode AddNode(CodeNode node, ParseLocation loc, int pos)
        {
            if (currentContext is null || currentContext.CodeNode is null) return null;
            node.Region = new FixedTextRegion(new FixedTextLocation(parentLocation, ToTextCoordinates(loc)));
            currentContext.CodeNode.Add(node);
            return node;
        }

        /// <summary>
        /// Runs after the base action has filled the symbol data. Non-negative Stack offsets pick
        /// symbols of the rule's right-hand side, where rule.RhsCount - 1 is the last. Negative
        /// offsets read symbols already on the stack to its left, which is how marker rules such as
        /// *_INTRODUCED reach modifiers, types and names. Rules without a case get no tree work
        /// here.
        /// </summary>
        protected override void ReduceAction(Parser.Parser.ParseRun run, Rule rule, ParseSymbol lhsSymbol)
        {
            // Call the C# parser's reduce action to build lists, identifiers etc.
            base.ReduceAction(run, rule, lhsSymbol);

            switch (rule.RuleIndex)
            {
            #region Structure declarations
            // Opens an ExtensionCodeNode as the context for the unit's or namespace body's
            // content, starting at the saved record location.
            case (int)RuleConstants.COMPILATION_UNIT_ENTERED:
            case (int)RuleConstants.NAMESPACE_BODY_CONTENT_STANDALONE_ENTERED:
                AddContextNode(new ExtensionCodeNode());
                break;

            // Namespace nodes start at the first right-hand symbol. When the data at offset 1 is
            // not a GeneralName, as the error variant can leave it, the namespace gets an empty
            // name.
            case (int)RuleConstants.NAMESPACE_DECLARATION_NAMESPACE:
            case (int)RuleConstants.NAMESPACE_DECLARATION_HEADER_NAMESPACE:
            case (int)RuleConstants.NAMESPACE_DECLARATION_HEADER_NAMESPACE_ERROR:
                {
                    GeneralName name = run.Stack[rule, 1].Data as GeneralName;
                    AddContextNode((name is not null) ? new NamespaceCodeNode(name) : new NamespaceCodeNode(string.Empty), run.Stack[rule, 0]);
                    break;
                }

            // Type headers read modifiers at offset 1, the identifier at 4 and the type-parameter
            // list at 5.
            case (int)RuleConstants.CLASS_DECLARATION_HEADER_CLASS_IDENTIFIER:
                {
                    Modifiers modifiers = (Modifiers)run.Stack[rule, 1].Data;
                    // Directly inside a namespace, a type without Public has its written
                    // visibility replaced by Internal, so 'protected class A' there ends as
                    // Internal only. Nested types keep their modifiers, so a nested type written
                    // with none carries no visibility flag.
                    if ((currentContext is not null) && (currentContext.CodeNode is not null) && (currentContext.CodeNode is NamespaceCodeNode))
                    {
                        if ((modifiers & Modifiers.Public) == 0) modifiers = (modifiers & ~Modifiers.Visibility) | Modifiers.Internal;
                    }

                    // Only the class header also translates Abstract, Sealed and StaticClass. The
                    // struct, interface, enum and delegate headers below translate New, visibility
                    // and Unsafe only.
                    CodeCompletionAdditionals additionals = 0;
                    additionals = TranslateAdditionalsNew(additionals, modifiers);
                    additionals = TranslateAdditionalsVisibility(additionals, modifiers);
                    additionals = TranslateAdditionalsAbstract(additionals, modifiers);
                    additionals = TranslateAdditionalsSealed(additionals, modifiers);
                    additionals = TranslateAdditionalsUnsafe(additionals, modifiers);
                    additionals = TranslateAdditionalsStaticClass(additionals, modifiers);
                    // The type becomes the current context, so the type parameters added next, its
                    // base types and its later members all attach to it.
                    AddContextNode(new TypeCodeNode((string)run.Stack[rule, 4].Data, CodeCompletionClassification.Class, additionals), lhsSymbol);
                    // The list holds ParseSymbol objects, not names, so each parameter node can
                    // span its identifier. A type without parameters leaves it null.
                    ArrayList tpsList = (ArrayList)run.Stack[rule, 5].Data;
                    if (tpsList is not null)
                    {
                        for (int i = 0, icnt = tpsList.Count; i < icnt; i++)
                        {
                            ParseSymbol tps = (ParseSymbol)tpsList[i];
                            AddNode(new TypeParameterCodeNode((string)tps.Data), tps);
                        }
                    }
                    break;
                }

            // Each base-list entry is sent to AddBaseType, which looks at the symbol before it.
            case (int)RuleConstants.BASE_TYPE:
            case (int)RuleConstants.BASE_TYPE2:
                AddBaseType(run, rule, (ITypeLiteral)run.Stack[rule, 0].Data);
                break;

            // Closing brace of a class body. The type's region ends at the start of the brace, and
            // the record's node is set to null, so nothing more is added through this record until
            // it is replaced.
            case (int)RuleConstants.CLASS_BODY_LBRACE_RBRACE:
            case (int)RuleConstants.CLASS_BODY_LBRACE_RBRACE2:
            case (int)RuleConstants.CLASS_BODY_LBRACE_RBRACE3:
                if ((currentContext is null) || (currentContext.CodeNode is null)) break;
                // The brace is the last right-hand symbol in all three variants.
                ParseSymbol rbraceSymbol = run.Stack[rule, rule.RhsCount - 1];
                currentContext.CodeNode.Region = new FixedTextRegion(currentContext.CodeNode.Region.Start,
                    new FixedTextLocation(parentLocation, ToTextCoordinates(rbraceSymbol.Region.Start)));
                currentContext.CodeNode = null;
                break;

            // Same steps as the class header, classified as Structure, without Abstract, Sealed or
            // StaticClass.
            case (int)RuleConstants.STRUCT_DECLARATION_HEADER_STRUCT_IDENTIFIER:
                {
                    Modifiers modifiers = (Modifiers)run.Stack[rule, 1].Data;
                    if ((currentContext is not null) && (currentContext.CodeNode is not null) && (currentContext.CodeNode is NamespaceCodeNode))
                    {
                        if ((modifiers & Modifiers.Public) == 0) modifiers = (modifiers & ~Modifiers.Visibility) | Modifiers.Internal;
                    }

                    CodeCompletionAdditionals additionals = 0;
                    additionals = TranslateAdditionalsNew(additionals, modifiers);
                    additionals = TranslateAdditionalsVisibility(additionals, modifiers);
                    additionals = TranslateAdditionalsUnsafe(additionals, modifiers);
                    AddContextNode(new TypeCodeNode((string)run.Stack[rule, 4].Data, CodeCompletionClassification.Structure, additionals), lhsSymbol);
                    ArrayList tpsList = (ArrayList)run.Stack[rule, 5].Data;
                    if (tpsList is not null)
                    {
                        for (int i = 0, icnt = tpsList.Count; i < icnt; i++)
                        {
                            ParseSymbol tps = (ParseSymbol)tpsList[i];
                            AddNode(new TypeParameterCodeNode((string)tps.Data), tps);
                        }
                    }
                    break;
                }

            // Ends a struct the way a class body ends: the region ends at the brace start, then
            // the node is taken off the record.
            case (int)RuleConstants.STRUCT_BODY_LBRACE_RBRACE:
            case (int)RuleConstants.STRUCT_BODY_LBRACE_RBRACE2:
            case (int)RuleConstants.STRUCT_BODY_LBRACE_RBRACE3:
                if ((currentContext is null) || (currentContext.CodeNode is null)) break;
                rbraceSymbol = run.Stack[rule, rule.RhsCount - 1];
                currentContext.CodeNode.Region = new FixedTextRegion(currentContext.CodeNode.Region.Start,
                    new FixedTextLocation(parentLocation, ToTextCoordinates(rbraceSymbol.Region.Start)));
                currentContext.CodeNode = null;
                break;

            // Interface header, with the same offsets and namespace-level Internal default as
            // classes.
            case (int)RuleConstants.INTERFACE_DECLARATION_HEADER_INTERFACE_IDENTIFIER:
                {
                    Modifiers modifiers = (Modifiers)run.Stack[rule, 1].Data;
                    if ((currentContext is not null) && (currentContext.CodeNode is not null) && (currentContext.CodeNode is NamespaceCodeNode))
                    {
                        if ((modifiers & Modifiers.Public) == 0) modifiers = (modifiers & ~Modifiers.Visibility) | Modifiers.Internal;
                    }

                    CodeCompletionAdditionals additionals = 0;
                    additionals = TranslateAdditionalsNew(additionals, modifiers);
                    additionals = TranslateAdditionalsVisibility(additionals, modifiers);
                    additionals = TranslateAdditionalsUnsafe(additionals, modifiers);
                    AddContextNode(new TypeCodeNode((string)run.Stack[rule, 4].Data, CodeCompletionClassification.Interface, additionals), lhsSymbol);
                    ArrayList tpsList = (ArrayList)run.Stack[rule, 5].Data;
                    if (tpsList is not null)
                    {
                        for (int i = 0, icnt = tpsList.Count; i < icnt; i++)
                        {
                            ParseSymbol tps = (ParseSymbol)tpsList[i];
                            AddNode(new TypeParameterCodeNode((string)tps.Data), tps);
                        }
                    }
                    break;
                }

            // Interface body end, handled like class and struct bodies.
            case (int)RuleConstants.INTERFACE_BODY_LBRACE_RBRACE:
            case (int)RuleConstants.INTERFACE_BODY_LBRACE_RBRACE2:
            case (int)RuleConstants.INTERFACE_BODY_LBRACE_RBRACE3:
                if ((currentContext is null) || (currentContext.CodeNode is null)) break;
                rbraceSymbol = run.Stack[rule, rule.RhsCount - 1];
                currentContext.CodeNode.Region = new FixedTextRegion(currentContext.CodeNode.Region.Start,
                    new FixedTextLocation(parentLocation, ToTextCoordinates(rbraceSymbol.Region.Start)));
                currentContext.CodeNode = null;
                break;

            // Enum headers have no type-parameter list, and the identifier sits at offset 3, one
            // earlier than in the other headers.
            case (int)RuleConstants.ENUM_DECLARATION_HEADER_ENUM_IDENTIFIER:
                {
                    Modifiers modifiers = (Modifiers)run.Stack[rule, 1].Data;
                    if ((currentContext is not null) && (currentContext.CodeNode is not null) && (currentContext.CodeNode is NamespaceCodeNode))
                    {
                        if ((modifiers & Modifiers.Public) == 0) modifiers = (modifiers & ~Modifiers.Visibility) | Modifiers.Internal;
                    }

                    CodeCompletionAdditionals additionals = 0;
                    additionals = TranslateAdditionalsNew(additionals, modifiers);
                    additionals = TranslateAdditionalsVisibility(additionals, modifiers);
                    additionals = TranslateAdditionalsUnsafe(additionals, modifiers);
                    AddContextNode(new TypeCodeNode((string)run.Stack[rule, 3].Data, CodeCompletionClassification.Enumeration, additionals), lhsSymbol);
                    break;
                }

            // Also covers the trailing-comma form; the last right-hand symbol is still the closing
            // brace.
            case (int)RuleConstants.ENUM_BODY_LBRACE_RBRACE:
            case (int)RuleConstants.ENUM_BODY_LBRACE_COMMA_RBRACE:
            case (int)RuleConstants.ENUM_BODY_LBRACE_RBRACE2:
                if ((currentContext is null) || (currentContext.CodeNode is null)) break;
                rbraceSymbol = run.Stack[rule, rule.RhsCount - 1];
                currentContext.CodeNode.Region = new FixedTextRegion(currentContext.CodeNode.Region.Start,
                    new FixedTextLocation(parentLocation, ToTextCoordinates(rbraceSymbol.Region.Start)));
                currentContext.CodeNode = null;
                break;

            // Delegate header. The data at offset 3 goes to the TypeCodeNode as its extra type
            // argument, and type parameters follow at offset 5 as for classes.
            case (int)RuleConstants.DELEGATE_DECLARATION_HEADER_DELEGATE_IDENTIFIER:
            case (int)RuleConstants.DELEGATE_DECLARATION_HEADER_DELEGATE_IDENTIFIER2:
                {
                    Modifiers modifiers = (Modifiers)run.Stack[rule, 1].Data;
                    if ((currentContext is not null) && (currentContext.CodeNode is not null) && (currentContext.CodeNode is NamespaceCodeNode))
                    {
                        if ((modifiers & Modifiers.Public) == 0) modifiers = (modifiers & ~Modifiers.Visibility) | Modifiers.Internal;
                    }

                    CodeCompletionAdditionals additionals = 0;
                    additionals = TranslateAdditionalsNew(additionals, modifiers);
                    additionals = TranslateAdditionalsVisibility(additionals, modifiers);
                    additionals = TranslateAdditionalsUnsafe(additionals, modifiers);
                    AddContextNode(new TypeCodeNode((string)run.Stack[rule, 4].Data, CodeCompletionClassification.Delegate, additionals,
                        (ITypeLiteral)run.Stack[rule, 3].Data), lhsSymbol);
                    ArrayList tpsList = (ArrayList)run.Stack[rule, 5].Data;
                    if (tpsList is not null)
                    {
                        for (int i = 0, icnt = tpsList.Count; i < icnt; i++)
                        {
                            ParseSymbol tps = (ParseSymbol)tpsList[i];
                            AddNode(new TypeParameterCodeNode((string)tps.Data), tps);
                        }
                    }
                    break;
                }
            #endregion

            #region Type parameters
            // Passes the inner list at offset 1, between the angle brackets, up as the data of the
            // list symbol, in every closing variant.
            case (int)RuleConstants.TYPE_PARAMETER_LIST_LT_GT:
            case (int)RuleConstants.TYPE_PARAMETER_LIST_LT_GT_BEFORE_GT:
            case (int)RuleConstants.TYPE_PARAMETER_LIST_LT_GT_BEFORE_GTEQ:
                lhsSymbol.Data = run.Stack[rule, 1].Data;
                break;

            // Starts the list with the whole ParseSymbol at offset 1 rather than its data, so its
            // region is still there when nodes are created.
            case (int)RuleConstants.TYPE_PARAMETERS:
                {
                    ArrayList list = new ArrayList();
                    list.Add(run.Stack[rule, 1]);
                    lhsSymbol.Data = list;
                    break;
                }
            // Appends the symbol at offset 3 to the same ArrayList built by the left part, so '<T,
            // U>' ends as [T, U] in source order.
            case (int)RuleConstants.TYPE_PARAMETERS_COMMA:
                {
                    ArrayList list = (ArrayList)run.Stack[rule, 0].Data;
                    list.Add(run.Stack[rule, 3]);
                    lhsSymbol.Data = list;
                    break;
                }

            // These reductions need no tree work here.
            case (int)RuleConstants.TYPE_PARAMETER_IDENTIFIER:
            case (int)RuleConstants.TYPE_PARAMETER_CONSTRAINTS_CLAUSES_OPT:
            case (int)RuleConstants.TYPE_PARAMETER_CONSTRAINTS_CLAUSES_OPT2:
            case (int)RuleConstants.TYPE_PARAMETER_CONSTRAINTS_CLAUSES:
            case (int)RuleConstants.TYPE_PARAMETER_CONSTRAINTS_CLAUSES2:
            case (int)RuleConstants.TYPE_PARAMETER_CONSTRAINTS_CLAUSE__COLON:
            case (int)RuleConstants.WHERE_KEYWORD_IDENTIFIER:
            case (int)RuleConstants.WHERE_KEYWORD_ERROR:
            case (int)RuleConstants.TYPE_PARAMETER_CONSTRAINTS__PRIMARY_SECONDARY:
                break;

            // Resolves the constrained name to a type parameter of the current type or method by a
            // linear scan, taking the first equal name. The match becomes the symbol's data for
            // the constraint rules below. With no match, or no stub node as context, the data left
            // by the base action stays, and those rules ignore it unless it is a
            // TypeParameterCodeNode.
            case (int)RuleConstants.TYPE_PARAMETER_CONSTRAINTS_NAME:
                {
                    ObjectStubCodeNode stubNode = currentContext.CodeNode as ObjectStubCodeNode;
                    if (stubNode is null) break;
                    ICodeCompletionParameters tps = stubNode.TypeParameters;
                    string name = (string)run.Stack[rule, 0].Data;
                    for (int i = 0, icnt = tps.Count; i < icnt; i++)
                    {
                        ICodeCompletionObject tp = tps[i];
                        if (tp.Name == name)
                        {
                            lhsSymbol.Data = tp;
                            break;
                        }
                    }
                    break;
                }

            // Constraint rules find the type parameter two symbols to the left, where the name
            // reduction stored it, and update it. Anything else there makes them do nothing.
            case (int)RuleConstants.TYPE_PARAMETER_CONSTRAINTS__CONSTRUCTOR:
            case (int)RuleConstants.TYPE_PARAMETER_CONSTRAINTS__PRIMARY_SECONDARY_CONSTRUCTOR:
                {
                    TypeParameterCodeNode typeParameter = run.Stack[rule, -2].Data as TypeParameterCodeNode;
                    if (typeParameter is null) break;
                    typeParameter.ConstructorConstraint = true;
                    break;
                }

            // Constraint types go through OnTypeReferenceTypeName before being stored. The
            // single-type form reads offset 0, the list forms offset 2.
            case (int)RuleConstants.PRIMARY_SECONDARY_CONSTRAINTS__TYPE_NAME:
                {
                    TypeParameterCodeNode typeParameter = run.Stack[rule, -2].Data as TypeParameterCodeNode;
                    if (typeParameter is null) break;
                    typeParameter.AddConstraintType((ITypeLiteral)OnTypeReferenceTypeName(run.Stack[rule, 0].Data));
                    break;
                }

            // The class and struct constraints set the TypeConstraint kind. A later one on the
            // same parameter overwrites an earlier one.
            case (int)RuleConstants.PRIMARY_SECONDARY_CONSTRAINTS__CLASS:
                {
                    TypeParameterCodeNode typeParameter = run.Stack[rule, -2].Data as TypeParameterCodeNode;
                    if (typeParameter is null) break;
                    typeParameter.TypeConstraint = TypeConstraint.Class;
                    break;
                }
            case (int)RuleConstants.PRIMARY_SECONDARY_CONSTRAINTS__STRUCT:
                {
                    TypeParameterCodeNode typeParameter = run.Stack[rule, -2].Data as TypeParameterCodeNode;
                    if (typeParameter is null) break;
                    typeParameter.TypeConstraint = TypeConstraint.Structure;
                    break;
                }

            case (int)RuleConstants.PRIMARY_SECONDARY_CONSTRAINTS__LIST:
                {
                    TypeParameterCodeNode typeParameter = run.Stack[rule, -2].Data as TypeParameterCodeNode;
                    if (typeParameter is null) break;
                    typeParameter.AddConstraintType((ITypeLiteral)OnTypeReferenceTypeName(run.Stack[rule, 2].Data));
                    break;
                }

            // The error-recovery list form still adds the type found at offset 2.
            case (int)RuleConstants.PRIMARY_SECONDARY_CONSTRAINTS__LIST_ERROR_TYPE_NAME:
                {
                    TypeParameterCodeNode typeParameter = run.Stack[rule, -2].Data as TypeParameterCodeNode;
                    if (typeParameter is null) break;
                    typeParameter.AddConstraintType((ITypeLiteral)OnTypeReferenceTypeName(run.Stack[rule, 2].Data));
                    break;
                }
            #endregion

            #region Enumeration body
            // Enum members are leaves named by the symbol just left of the marker and spanning its
            // region.
            case (int)RuleConstants.ENUM_MEMBER_INTRODUCED:
                {
                    ParseSymbol d = run.Stack[rule, -1];
                    AddNode(new EnumMemberCodeNode((string)d.Data), d);
                    break;
                }

            #endregion

            #region Struct body
            // A constant declarator finds its type from the symbol before the name. If that symbol
            // is a terminal, as a separator before a later declarator is, the type is three back;
            // otherwise it is directly before. In 'const int A = 1, B = 2', A sees the type at -1
            // and modifiers at -3, while B sees a terminal at -1, the type at -3 and modifiers at
            // -5.
            case (int)RuleConstants.CONSTANT_DECLARATOR_NAME_IDENTIFIER:
                {
                    ParseSymbol nameSymbol = run.Stack[rule, 0];
                    int modifPos = (run.Stack[rule, -1].Symbol.Type == SymbolType.Terminal) ? -3 : -1;
                    Modifiers modifiers = (Modifiers)run.Stack[rule, modifPos - 2].Data;
                    // Constants start with the Constant flag and never get InstanceMember.
                    CodeCompletionAdditionals additionals = CodeCompletionAdditionals.Constant;
                    additionals = TranslateAdditionalsNew(additionals, modifiers);
                    additionals = TranslateAdditionalsVisibility(additionals, modifiers);
                    additionals = TranslateAdditionalsUnsafe(additionals, modifiers);
                    AddNode(new FieldCodeNode((string)nameSymbol.Data, (ITypeLiteral)run.Stack[rule, modifPos].Data, additionals), nameSymbol);
                    break;
                }
            #endregion

            #region Class/Struct body
            // Fields use the same type lookup, but modifiers sit one symbol before the type
            // instead of two. Each name of a multi-name field gets its own FieldCodeNode with the
            // same flags.
            case (int)RuleConstants.FIELD_DECLARATOR_FIRST_NAME:
            case (int)RuleConstants.FIELD_DECLARATOR_NAME_IDENTIFIER:
                {
                    ParseSymbol nameSymbol = run.Stack[rule, 0];
                    int modifPos = (run.Stack[rule, -1].Symbol.Type == SymbolType.Terminal) ? -3 : -1;
                    Modifiers modifiers = (Modifiers)run.Stack[rule, modifPos - 1].Data;
                    CodeCompletionAdditionals additionals = 0;
                    additionals = TranslateAdditionalsNew(additionals, modifiers);
                    additionals = TranslateAdditionalsInstanceMember(additionals, modifiers);
                    additionals = TranslateAdditionalsVisibility(additionals, modifiers);
                    additionals = TranslateAdditionalsUnsafe(additionals, modifiers);
                    AddNode(new FieldCodeNode((string)nameSymbol.Data, (ITypeLiteral)run.Stack[rule, modifPos].Data, additionals), nameSymbol);
                    break;
                }

            // Method marker: name at -1, return type at -2, modifiers at -3. The method becomes
            // the context, starting at the saved record location, so its parameters and body nest
            // under it.
            case (int)RuleConstants.METHOD_INTRODUCED:
                {
                    ParseSymbol nameSymbol = run.Stack[rule, -1];
                    Modifiers modifiers = (Modifiers)run.Stack[rule, -3].Data;
                    CodeCompletionAdditionals additionals = 0;
                    additionals = TranslateAdditionalsNew(additionals, modifiers);
                    additionals = TranslateAdditionalsInstanceMember(additionals, modifiers);
                    additionals = TranslateAdditionalsVisibility(additionals, modifiers);
                    additionals = TranslateAdditionalsAbstract(additionals, modifiers);
                    additionals = TranslateAdditionalsVirtual(additionals, modifiers);
                    additionals = TranslateAdditionalsOverriden(additionals, modifiers);
                    additionals = TranslateAdditionalsSealed(additionals, modifiers);
                    additionals = TranslateAdditionalsExternal(additionals, modifiers);
                    additionals = TranslateAdditionalsUnsafe(additionals, modifiers);
                    AddContextNode(new MethodCodeNode((GeneralName)nameSymbol.Data, (ITypeLiteral)run.Stack[rule, -2].Data, additionals));
                    break;
                }

            // Generic form: the type-parameter list sits at -1 and the other offsets move one
            // further left. The parameters are added after AddContextNode, so they land under the
            // method node.
            case (int)RuleConstants.GENERIC_METHOD_INTRODUCED:
                {
                    ParseSymbol nameSymbol = run.Stack[rule, -2];
                    Modifiers modifiers = (Modifiers)run.Stack[rule, -4].Data;
                    CodeCompletionAdditionals additionals = 0;
                    additionals = TranslateAdditionalsNew(additionals, modifiers);
                    additionals = TranslateAdditionalsInstanceMember(additionals, modifiers);
                    additionals = TranslateAdditionalsVisibility(additionals, modifiers);
                    additionals = TranslateAdditionalsAbstract(additionals, modifiers);
                    additionals = TranslateAdditionalsVirtual(additionals, modifiers);
                    additionals = TranslateAdditionalsOverriden(additionals, modifiers);
                    additionals = TranslateAdditionalsSealed(additionals, modifiers);
                    additionals = TranslateAdditionalsExternal(additionals, modifiers);
                    additionals = TranslateAdditionalsUnsafe(additionals, modifiers);
                    AddContextNode(new MethodCodeNode((GeneralName)nameSymbol.Data, (ITypeLiteral)run.Stack[rule, -3].Data, additionals));
                    ArrayList tpsList = (ArrayList)run.Stack[rule, -1].Data;
                    for (int i = 0, icnt = tpsList.Count; i < icnt; i++)
                    {
                        ParseSymbol tps = (ParseSymbol)tpsList[i];
                        AddNode(new TypeParameterCodeNode((string)tps.Data), tps);
                    }
                    break;
                }

            // Property marker, with the same offsets and flags as a method. The node becomes the
            // context so the accessor reductions can find it.
            case (int)RuleConstants.PROPERTY_INTRODUCED:
                {
                    ParseSymbol nameSymbol = run.Stack[rule, -1];
                    Modifiers modifiers = (Modifiers)run.Stack[rule, -3].Data;
                    CodeCompletionAdditionals additionals = 0;
                    additionals = TranslateAdditionalsNew(additionals, modifiers);
                    additionals = TranslateAdditionalsInstanceMember(additionals, modifiers);
                    additionals = TranslateAdditionalsVisibility(additionals, modifiers);
                    additionals = TranslateAdditionalsAbstract(additionals, modifiers);
                    additionals = TranslateAdditionalsVirtual(additionals, modifiers);
                    additionals = TranslateAdditionalsOverriden(additionals, modifiers);
                    additionals = TranslateAdditionalsSealed(additionals, modifiers);
                    additionals = TranslateAdditionalsExternal(additionals, modifiers);
                    additionals = TranslateAdditionalsUnsafe(additionals, modifiers);
                    AddContextNode(new PropertyCodeNode((GeneralName)nameSymbol.Data, (ITypeLiteral)run.Stack[rule, -2].Data, additionals));
                    break;
                }

            // Events: when the name symbol is not a MEMBER_NAME, the event is a leaf spanning that
            // identifier, with the string wrapped into a single-part GeneralName. A MEMBER_NAME
            // becomes a context node keeping its GeneralName.
            case (int)RuleConstants.EVENT_INTRODUCED:
                {
                    ParseSymbol nameSymbol = run.Stack[rule, -1];
                    // The terminal check is one symbol earlier than for fields. A terminal at -2
                    // puts the type at -4 and modifiers at -6; otherwise the type is at -2 and
                    // modifiers at -4.
                    int modifPos = (run.Stack[rule, -2].Symbol.Type == SymbolType.Terminal) ? -3 : -1;
                    Modifiers modifiers = (Modifiers)run.Stack[rule, modifPos - 3].Data;
                    CodeCompletionAdditionals additionals = 0;
                    additionals = TranslateAdditionalsNew(additionals, modifiers);
                    additionals = TranslateAdditionalsInstanceMember(additionals, modifiers);
                    additionals = TranslateAdditionalsVisibility(additionals, modifiers);
                    additionals = TranslateAdditionalsAbstract(additionals, modifiers);
                    additionals = TranslateAdditionalsVirtual(additionals, modifiers);
                    additionals = TranslateAdditionalsOverriden(additionals, modifiers);
                    additionals = TranslateAdditionalsSealed(additionals, modifiers);
                    additionals = TranslateAdditionalsExternal(additionals, modifiers);
                    additionals = TranslateAdditionalsUnsafe(additionals, modifiers);
                    ITypeLiteral type = (ITypeLiteral)run.Stack[rule, modifPos - 1].Data;
                    if (nameSymbol.Symbol != GetCSharpSymbol(SymbolConstants.MEMBER_NAME))
                        AddNode(new EventCodeNode(new GeneralName(new SimpleName((string)nameSymbol.Data)), type, additionals), nameSymbol);
                    else
                        AddContextNode(new EventCodeNode((GeneralName)nameSymbol.Data, type, additionals));
                    break;
                }

            // Indexers translate no InstanceMember flag. A null name selects the IndexerCodeNode
            // constructor without a name.
            case (int)RuleConstants.INDEXER_INTRODUCED:
                {
                    ParseSymbol nameSymbol = run.Stack[rule, -1];
                    Modifiers modifiers = (Modifiers)run.Stack[rule, -3].Data;
                    CodeCompletionAdditionals additionals = 0;
                    additionals = TranslateAdditionalsNew(additionals, modifiers);
                    additionals = TranslateAdditionalsVisibility(additionals, modifiers);
                    additionals = TranslateAdditionalsAbstract(additionals, modifiers);
                    additionals = TranslateAdditionalsVirtual(additionals, modifiers);
                    additionals = TranslateAdditionalsOverriden(additionals, modifiers);
                    additionals = TranslateAdditionalsSealed(additionals, modifiers);
                    additionals = TranslateAdditionalsExternal(additionals, modifiers);
                    additionals = TranslateAdditionalsUnsafe(additionals, modifiers);
                    ITypeLiteral type = (ITypeLiteral)run.Stack[rule, -2].Data;
                    AddContextNode((nameSymbol.Data is not null) ?
                        new IndexerCodeNode((GeneralName)nameSymbol.Data, additionals, type) :
                        new IndexerCodeNode(additionals, type));
                    break;
                }

            // Accessor names are compared as strings, and the flags are ORed, so get and set
            // reductions add up while any other identifier changes neither. The current property
            // is used if there is one, else the current indexer, else nothing.
            case (int)RuleConstants.GET_SET_ACCESSOR_IDENTIFIER:
                {
                    string name = (string)run.Stack[rule, 0].Data;
                    PropertyCodeNode property = currentContext.CodeNode as PropertyCodeNode;
                    if (property is not null)
                    {
                        property.HasGetter |= name == "get";
                        property.HasSetter |= name == "set";
                    }
                    else
                    {
                        IndexerCodeNode indexer = currentContext.CodeNode as IndexerCodeNode;
                        if (indexer is null) break;
                        indexer.HasGetter |= name == "get";
                        indexer.HasSetter |= name == "set";
                    }
                    break;
                }

            // Operators use the private subclass so their name follows the parameter count. The
            // operator is at -1, the return type at -3, modifiers at -4.
            case (int)RuleConstants.OPERATOR_INTRODUCED:
                {
                    // Translate AdditionalsExternal and Unsafe only
                    Modifiers modifiers = (Modifiers)run.Stack[rule, -4].Data;
                    CodeCompletionAdditionals additionals = 0;
                    additionals = TranslateAdditionalsExternal(additionals, modifiers);
                    additionals = TranslateAdditionalsUnsafe(additionals, modifiers);
                    AddContextNode(new PrivateSymbolOperatorCodeNode((Operator)run.Stack[rule, -1].Data, additionals, (ITypeLiteral)run.Stack[rule, -3].Data));
                    break;
                }

            // Conversion operators pass the type at -1 and the boolean at -3 through unchanged.
            case (int)RuleConstants.CONVERSION_OPERATOR_INTRODUCED:
                {
                    // Translate AdditionalsExternal and Unsafe only
                    Modifiers modifiers = (Modifiers)run.Stack[rule, -4].Data;
                    CodeCompletionAdditionals additionals = 0;
                    additionals = TranslateAdditionalsExternal(additionals, modifiers);
                    additionals = TranslateAdditionalsUnsafe(additionals, modifiers);
                    AddContextNode(new CastOperatorCodeNode(additionals, (ITypeLiteral)run.Stack[rule, -1].Data, (bool)run.Stack[rule, -3].Data));
                    break;
                }

            // A static constructor becomes a TypeInitializerCodeNode with no visibility flags. An
            // instance constructor also gets its visibility.
            case (int)RuleConstants.CONSTRUCTOR_INTRODUCED:
                {
                    // Translate AdditionalsExternal and Unsafe only
                    Modifiers modifiers = (Modifiers)run.Stack[rule, -2].Data;
                    CodeCompletionAdditionals additionals = 0;
                    additionals = TranslateAdditionalsExternal(additionals, modifiers);
                    additionals = TranslateAdditionalsUnsafe(additionals, modifiers);
                    if ((modifiers & Modifiers.Static) != 0)
                    {
                        AddContextNode(new TypeInitializerCodeNode(additionals));
                    }
                    else
                    {
                        additionals = TranslateAdditionalsVisibility(additionals, modifiers);
                        AddContextNode(new ConstructorCodeNode(additionals));
                    }
                    break;
                }

            // Constructor-initializer arguments get their own ExtensionCodeNode context, starting
            // right after the symbol at -2.
            case (int)RuleConstants.CONSTRUCTOR_INITIALIZER_ARGUMENTS_ENTERED:
                {
                    ParseSymbol left = run.Stack[rule, -2];
                    AddContextNode(new ExtensionCodeNode(), left.Region.End);
                    break;
                }

            // Destructor marker: modifiers at -3, and only External and Unsafe are translated.
            case (int)RuleConstants.DESTRUCTOR_INTRODUCED:
                {
                    Modifiers modifiers = (Modifiers)run.Stack[rule, -3].Data;
                    CodeCompletionAdditionals additionals = 0;
                    additionals = TranslateAdditionalsExternal(additionals, modifiers);
                    additionals = TranslateAdditionalsUnsafe(additionals, modifiers);
                    AddContextNode(new DestructorCodeNode(additionals));
                    break;
                }
            #endregion

            #region Interface body 
            // Interface members always carry Public and otherwise only New, since no other
            // modifier is translated for them. The name string is wrapped into a single-part
            // GeneralName.
            case (int)RuleConstants.INTERFACE_METHOD_INTRODUCED:
                {
                    ParseSymbol nameSymbol = run.Stack[rule, -1];
                    Modifiers modifiers = (Modifiers)run.Stack[rule, -3].Data;
                    CodeCompletionAdditionals additionals = CodeCompletionAdditionals.Public;
                    additionals = TranslateAdditionalsNew(additionals, modifiers);
                    AddContextNode(new MethodCodeNode(new GeneralName(new SimpleName((string)nameSymbol.Data)), (ITypeLiteral)run.Stack[rule, -2].Data, additionals));
                    break;
                }

            // Generic interface method: offsets move one to the left, and the type parameters at
            // -1 are added under the method node.
            case (int)RuleConstants.INTERFACE_GENERIC_METHOD_INTRODUCED:
                {
                    ParseSymbol nameSymbol = run.Stack[rule, -2];
                    Modifiers modifiers = (Modifiers)run.Stack[rule, -4].Data;
                    CodeCompletionAdditionals additionals = CodeCompletionAdditionals.Public;
                    additionals = TranslateAdditionalsNew(additionals, modifiers);
                    AddContextNode(new MethodCodeNode(new GeneralName(new SimpleName((string)nameSymbol.Data)), (ITypeLiteral)run.Stack[rule, -3].Data, additionals));
                    ArrayList tpsList = (ArrayList)run.Stack[rule, -1].Data;
                    for (int i = 0, icnt = tpsList.Count; i < icnt; i++)
                    {
                        ParseSymbol tps = (ParseSymbol)tpsList[i];
                        AddNode(new TypeParameterCodeNode((string)tps.Data), tps);
                    }
                    break;
                }

            case (int)RuleConstants.INTERFACE_PROPERTY_INTRODUCED:
                {
                    ParseSymbol nameSymbol = run.Stack[rule, -1];
                    Modifiers modifiers = (Modifiers)run.Stack[rule, -3].Data;
                    CodeCompletionAdditionals additionals = CodeCompletionAdditionals.Public;
                    additionals = TranslateAdditionalsNew(additionals, modifiers);
                    AddContextNode(new PropertyCodeNode(new GeneralName(new SimpleName((string)nameSymbol.Data)), (ITypeLiteral)run.Stack[rule, -2].Data, additionals));
                    break;
                }

            // Interface events are leaves, never contexts: modifiers at -4, type at -2.
            case (int)RuleConstants.INTERFACE_EVENT_INTRODUCED:
                {
                    ParseSymbol nameSymbol = run.Stack[rule, -1];
                    CodeCompletionAdditionals additionals = CodeCompletionAdditionals.Public;
                    Modifiers modifiers = (Modifiers)run.Stack[rule, -4].Data;
                    additionals = TranslateAdditionalsNew(additionals, modifiers);
                    AddNode(new EventCodeNode(new GeneralName(new SimpleName((string)nameSymbol.Data)), (ITypeLiteral)run.Stack[rule, -2].Data, additionals), nameSymbol);
                    break;
                }

            // Interface indexers always use the constructor without a name.
            case (int)RuleConstants.INTERFACE_INDEXER_INTRODUCED:
                {
                    Modifiers modifiers = (Modifiers)run.Stack[rule, -3].Data;
                    CodeCompletionAdditionals additionals = CodeCompletionAdditionals.Public;
                    additionals = TranslateAdditionalsNew(additionals, modifiers);
                    AddContextNode(new IndexerCodeNode(additionals, (ITypeLiteral)run.Stack[rule, -2].Data));
                    break;
                }
            #endregion

            #region Formal parameters
            // The parameter modifier comes from the symbol at -2: a PARAMS symbol means Params, a
            // PARAMETER_MODIFIER symbol carries its own value, and anything else means None. A
            // type symbol that is ERROR2 gets the shared error type literal.
            case (int)RuleConstants.PARAMETER_NAME_IDENTIFIER:
                {
                    ParseSymbol modifierSymbol = run.Stack[rule, -2];
                    ParameterModifier modifier = (modifierSymbol.Symbol == GetCSharpSymbol(SymbolConstants.PARAMS)) ?
                        ParameterModifier.Params : (modifierSymbol.Symbol == GetCSharpSymbol(SymbolConstants.PARAMETER_MODIFIER)) ?
                        (ParameterModifier)modifierSymbol.Data : ParameterModifier.None;
                    ParseSymbol nameSymbol = run.Stack[rule, 0];
                    ParseSymbol typeSymbol = run.Stack[rule, -1];
                    // The three flags are: not Out, Out or Ref, and Params. 'ref int x' gives
                    // true, true, false. 'out int x' gives false, true, false. 'params int[] a'
                    // gives true, false, true. 'int x' gives true, false, false.
                    AddNode(new ParameterCodeNode((string)nameSymbol.Data, (typeSymbol.Symbol != GetCSharpSymbol(SymbolConstants.ERROR2)) ?
                        (ITypeLiteral)typeSymbol.Data : DefaultTypeLiteralError.Instance,
                        modifier != ParameterModifier.Out, modifier == ParameterModifier.Out || modifier == ParameterModifier.Ref, modifier == ParameterModifier.Params), nameSymbol);
                    break;
                }

            // Recovered parameter with no usable name: empty name, type at offset 3, modifier at
            // offset 2, and a point region at the start of the symbol at offset 4.
            case (int)RuleConstants.FIXED_PARAMETER_ERROR:
                {
                    ParseSymbol modifierSymbol = run.Stack[rule, 2];
                    ParameterModifier modifier = (modifierSymbol.Symbol == GetCSharpSymbol(SymbolConstants.PARAMETER_MODIFIER)) ? (ParameterModifier)modifierSymbol.Data : ParameterModifier.None;
                    ParseSymbol leftSymbol = run.Stack[rule, 4];
                    AddNode(new ParameterCodeNode(string.Empty, (ITypeLiteral)run.Stack[rule, 3].Data,
                        modifier != ParameterModifier.Out, modifier == ParameterModifier.Out || modifier == ParameterModifier.Ref, modifier == ParameterModifier.Params),
                        leftSymbol.Region.Start, leftSymbol.RegionStart);
                    break;
                }

            // Like the case above but with no readable type, so the error type literal is used and
            // the start comes from offset 3.
            case (int)RuleConstants.FIXED_PARAMETER_ERROR3:
                {
                    ParseSymbol modifierSymbol = run.Stack[rule, 2];
                    ParameterModifier modifier = (modifierSymbol.Symbol == GetCSharpSymbol(SymbolConstants.PARAMETER_MODIFIER)) ? (ParameterModifier)modifierSymbol.Data : ParameterModifier.None;
                    ParseSymbol leftSymbol = run.Stack[rule, 3];
                    AddNode(new ParameterCodeNode(string.Empty, DefaultTypeLiteralError.Instance,
                        modifier != ParameterModifier.Out, modifier == ParameterModifier.Out || modifier == ParameterModifier.Ref, modifier == ParameterModifier.Params),
                        leftSymbol.Region.Start, leftSymbol.RegionStart);
                    break;
                }

            // Bare error parameter: plain by-value flags and the error type, starting at the first
            // right-hand symbol.
            case (int)RuleConstants.FIXED_PARAMETER_ERROR4:
                {
                    ParseSymbol leftSymbol = run.Stack[rule, 0];
                    AddNode(new ParameterCodeNode(string.Empty, DefaultTypeLiteralError.Instance,
                        true, false, false), leftSymbol.Region.Start, leftSymbol.RegionStart);
                    break;
                }

            // Recovered params array, flagged as Params; the type is at offset 3 here, and the
            // next case uses the error type.
            case (int)RuleConstants.PARAMETER_ARRAY_PARAMS_ERROR:
                {
                    ParseSymbol leftSymbol = run.Stack[rule, 4];
                    AddNode(new ParameterCodeNode(string.Empty, (ITypeLiteral)run.Stack[rule, 3].Data, true, false, true),
                       leftSymbol.Region.Start, leftSymbol.RegionStart);
                    break;
                }

            case (int)RuleConstants.PARAMETER_ARRAY_PARAMS_ERROR3:
                {
                    ParseSymbol leftSymbol = run.Stack[rule, 3];
                    AddNode(new ParameterCodeNode(string.Empty, DefaultTypeLiteralError.Instance,
                        true, false, true), leftSymbol.Region.Start, leftSymbol.RegionStart);
                    break;
                }

            // Operator parameters are always plain by-value parameters, recovered with an empty
            // name.
            case (int)RuleConstants.OPERATOR_PARAMETER_ERROR:
                {
                    ParseSymbol leftSymbol = run.Stack[rule, 2];
                    AddNode(new ParameterCodeNode(string.Empty, (ITypeLiteral)run.Stack[rule, 1].Data, true, false, false), leftSymbol.Region.Start, leftSymbol.RegionStart);
                    break;
                }
            case (int)RuleConstants.OPERATOR_PARAMETER_ERROR3:
                {
                    ParseSymbol leftSymbol = run.Stack[rule, 0];
                    AddNode(new ParameterCodeNode(string.Empty, DefaultTypeLiteralError.Instance,
                        true, false, false), leftSymbol.Region.Start, leftSymbol.RegionStart);

                    break;
                }
            #endregion

            #region Statements
            // End of a block, routine body or statement with its own variables. Locals opened
            // since the record was made get a visibility end at the end of the last right-hand
            // symbol, the record's node region ends there too, and the node is taken off the
            // record. For for, foreach, using and fixed, the record's node is the enclosing one,
            // shared by the copy made at *_ENTERED.
            case (int)RuleConstants.BLOCK_LBRACE_RBRACE:
            case (int)RuleConstants.BLOCK_LBRACE_RBRACE2:
            case (int)RuleConstants.BLOCK_STATEMENT_LBRACE_RBRACE:
            case (int)RuleConstants.BLOCK_STATEMENT_LBRACE_RBRACE2:
            case (int)RuleConstants.ROUTINE_BODY_LBRACE_RBRACE:
            case (int)RuleConstants.ROUTINE_BODY_LBRACE_RBRACE2:
            case (int)RuleConstants.EMBEDDED_STATEMENT_NO_BLOCK_FOR_LPARAN_SEMI_SEMI_RPARAN:
            case (int)RuleConstants.EMBEDDED_STATEMENT_NO_BLOCK_FOREACH_LPARAN_IN_RPARAN:
            case (int)RuleConstants.EMBEDDED_STATEMENT_NO_BLOCK_USING_LPARAN_RPARAN:
            case (int)RuleConstants.UNSAFE_EMBEDDED_STATEMENT_NO_BLOCK_FIXED_LPARAN_RPARAN:
                {
                    if ((currentContext is null) || (currentContext.CodeNode is null)) break;
                    rbraceSymbol = run.Stack[rule, rule.RhsCount - 1];
                    FixedTextLocation endLoc = new FixedTextLocation(parentLocation, ToTextCoordinates(rbraceSymbol.Region.End));
                    // Included is false here, while OnContextRestored and OnFinished pass true.
                    CloseVisibleToNodes(currentContext.VisibleToNodesTop, endLoc, false);
                    currentContext.CodeNode.Region = new FixedTextRegion(currentContext.CodeNode.Region.Start,
                        new FixedTextLocation(parentLocation, endLoc.Coordinates));
                    currentContext.CodeNode = null;
                    break;
                }

                // Context opening statements
            case (int)RuleConstants.BLOCK_ENTERED:
            case (int)RuleConstants.BLOCK_STATEMENT_ENTERED:
            case (int)RuleConstants.ROUTINE_BODY_ENTERED:
            case (int)RuleConstants.SWITCH_BLOCK_ENTERED:
                {
                    // Blocks, routine bodies and switch blocks open a BlockCodeNode starting right
                    // after the symbol at -2.
                    ParseSymbol left = run.Stack[rule, -2];
                    AddContextNode(new BlockCodeNode(), left.Region.End);
                    break;
                }
            // These statements declare variables in their header but get no node of their own. A
            // copy of the record, with the current stack height as its top, makes those variables
            // close when the statement's record closes.
            case (int)RuleConstants.FOR_STATEMENT_ENTERED:
            case (int)RuleConstants.FOREACH_STATEMENT_ENTERED:
            case (int)RuleConstants.USING_STATEMENT_ENTERED:
            case (int)RuleConstants.FIXED_STATEMENT_ENTERED:
            case (int)RuleConstants.CATCH_CLAUSE_ENTERED:
                {
                    currentContext = new ContextRecord(currentContext, (openVisibleToNodes is null) ? 0 : openVisibleToNodes.Count);
                    break;
                }
            // Switch sections take int.MaxValue as top, so closing a section pops nothing. Their
            // locals stay open until an enclosing record with a real top closes them.
            case (int)RuleConstants.SWITCH_SECTION_ENTERED:
                {
                    currentContext = new ContextRecord(currentContext, int.MaxValue);
                    break;
                }


            case (int)RuleConstants.LOCK_EXPRESSION:
            case (int)RuleConstants.FOREACH_TYPE:
            case (int)RuleConstants.FOREACH_EXPRESSION:
            case (int)RuleConstants.GENERAL_CATCH_CLAUSE_CATCH:
                break;

            // Empty statements
            case (int)RuleConstants.EMBEDDED_STATEMENT_NO_BLOCK_LOCK_LPARAN_RPARAN:
            case (int)RuleConstants.UNSAFE_EMBEDDED_STATEMENT_NO_BLOCK__UNSAFE_STATEMENT:

            case (int)RuleConstants.STATEMENT_LIST_RECOVERED:
            case (int)RuleConstants.STATEMENT_LIST_RECOVERED2:
            case (int)RuleConstants.STATEMENT_LIST_RECOVERED_ERROR:
            case (int)RuleConstants.STATEMENT_LIST_RECOVERED_ERROR2:

            case (int)RuleConstants.EMPTY_STATEMENT_SEMI:
            case (int)RuleConstants.LABELED_STATEMENT_COLON:
            case (int)RuleConstants.DECLARATION_STATEMENT:
            case (int)RuleConstants.DECLARATION_STATEMENT2:
            case (int)RuleConstants.LOCAL_VARIABLE_DECLARATION:
            case (int)RuleConstants.LOCAL_VARIABLE_DECLARATORS:
            case (int)RuleConstants.LOCAL_VARIABLE_DECLARATORS_COMMA:
            case (int)RuleConstants.LOCAL_VARIABLE_DECLARATOR_ERROR2:
            case (int)RuleConstants.LOCAL_CONSTANT_DECLARATOR_ERROR2:

                break;

            // Once the whole declarator, initializer included, is reduced, the local created at
            // its name reduction is widened so its region ends at the declarator's end. The data
            // at offset 0 is the node that reduction stored.
            case (int)RuleConstants.LOCAL_VARIABLE_DECLARATOR:
            case (int)RuleConstants.LOCAL_VARIABLE_DECLARATOR_EQ:
            case (int)RuleConstants.LOCAL_VARIABLE_DECLARATOR_ERROR:
            case (int)RuleConstants.LOCAL_CONSTANT_DECLARATOR_EQ:
            case (int)RuleConstants.LOCAL_CONSTANT_DECLARATOR_ERROR:
            case (int)RuleConstants.UNSAFE_FIXED_POINTER_DECLARATOR_EQ:
            case (int)RuleConstants.UNSAFE_FIXED_POINTER_DECLARATOR_ERROR:
                {
                    LocalVariableCodeNode d = (LocalVariableCodeNode)run.Stack[rule, 0].Data;
                    d.Region = new FixedTextRegion(d.Region.Start, new FixedTextLocation(parentLocation, ToTextCoordinates(lhsSymbol.Region.End)));
                    break;
                }

            // Constant locals find their type as fields do, where a terminal at -1 means the type
            // is at -3. The node is stored as the symbol's data for the declarator rule above and
            // pushed as open. If AddNode returns null, the data is null and nothing is pushed.
            case (int)RuleConstants.LOCAL_CONSTANT_DECLARATOR_NAME_IDENTIFIER:
                {
                    int modifPos = (run.Stack[rule, -1].Symbol.Type == SymbolType.Terminal) ? -3 : -1;
                    ParseSymbol nameSymbol = run.Stack[rule, 0];
                    ParseSymbol typeSymbol = run.Stack[rule, modifPos];
                    // The third argument is true for constant locals; the variable, foreach and
                    // catch declarators pass false.
                    LocalVariableCodeNode d = new LocalVariableCodeNode((string)nameSymbol.Data, (ITypeLiteral)typeSymbol.Data, true);
                    // Visibility ends at the end of the initialization, which is set later
                    if ((lhsSymbol.Data = AddNode(d, lhsSymbol)) is not null)
                        OpenVisibleToNode(d);
                    break;
                }

            // Variable and fixed-pointer locals, handled as above with the constant flag false.
            case (int)RuleConstants.LOCAL_VARIABLE_DECLARATOR_NAME_IDENTIFIER:
            case (int)RuleConstants.UNSAFE_FIXED_POINTER_DECLARATOR_NAME_IDENTIFIER:
                {
                    int modifPos = (run.Stack[rule, -1].Symbol.Type == SymbolType.Terminal) ? -3 : -1;
                    ParseSymbol nameSymbol = run.Stack[rule, 0];
                    ParseSymbol typeSymbol = run.Stack[rule, modifPos];
                    LocalVariableCodeNode d = new LocalVariableCodeNode((string)nameSymbol.Data, (ITypeLiteral)typeSymbol.Data, false);
                    // Visibility ends at the end of the initialization, which is set later
                    if ((lhsSymbol.Data = AddNode(d, lhsSymbol)) is not null)
                        OpenVisibleToNode(d);
                    break;
                }

            // foreach and catch variables have their type directly before the name. They are
            // pushed as open and close with the statement's record.
            case (int)RuleConstants.FOREACH_IDENTIFIER_IDENTIFIER:
            case (int)RuleConstants.CATCH_IDENTIFIER_IDENTIFIER:
                {
                    ParseSymbol nameSymbol = run.Stack[rule, 0];
                    ParseSymbol typeSymbol = run.Stack[rule, -1];
                    LocalVariableCodeNode d = new LocalVariableCodeNode((string)nameSymbol.Data, (ITypeLiteral)typeSymbol.Data, false);
                    if ((lhsSymbol.Data = AddNode(d, lhsSymbol)) is not null)
                        OpenVisibleToNode(d);
                    break;
                }
            #endregion

            #region Using namespace/alias
            // using-namespace directive: a leaf spanning the symbol at offset 0, with the name
            // from offset 1.
            case (int)RuleConstants.USING_NAMESPACE_DIRECTIVE_USING_SEMI:
                AddNode(new UsingNamespaceCodeNode((GeneralName)run.Stack[rule, 1].Data), run.Stack[rule, 0]);
                break;

            // The alias node spans the alias identifier and holds the target name from offset 3.
            case (int)RuleConstants.USING_ALIAS_DIRECTIVE_USING_IDENTIFIER_EQ_SEMI:
                {
                    ParseSymbol aliasSymbol = run.Stack[rule, 1];
                    AddNode(new UsingAliasCodeNode((string)aliasSymbol.Data, (GeneralName)run.Stack[rule, 3].Data), aliasSymbol);
                    break;
                }

            // extern alias: the identifier is at offset 2.
            case (int)RuleConstants.EXTERN_ALIAS_DIRECTIVE_EXTERN_IDENTIFIER_SEMI:
                {
                    ParseSymbol aliasSymbol = run.Stack[rule, 2];
                    AddNode(new ExternAliasCodeNode((string)aliasSymbol.Data), aliasSymbol);
                    break;
                }
            #endregion
            }
        }

        /// <summary>
        /// Places a base-list entry on the current type. For a class, an entry whose left neighbour
        /// is the COLON symbol becomes BaseType, and all others become interface names. For every
        /// other type kind, each entry is an interface name. 'class A : B, IC' sets B as the base
        /// and adds IC. Nothing happens when the context is not a type or the type is null.
        /// </summary>
        private void AddBaseType(Parser.Parser.ParseRun run, Rule rule, ITypeLiteral type)
        {
            TypeCodeNode node = currentContext.CodeNode as TypeCodeNode;
            if ((node is not null) && (type is not null))
            {
                if ((node.Classification == CodeCompletionClassification.Class) && 
                    (run.Stack[rule, -1].Symbol == MELMEREN.CSharpParser.CSharpParser.GetCSharpSymbol(SymbolConstants.COLON)))
                    node.BaseType = type;
                else
                    node.AddInterfaceName(type);
            }
        }
    }

}
