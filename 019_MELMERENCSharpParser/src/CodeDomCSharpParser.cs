using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Reflection;

using MELMEREN.CodeCompletion;
using MELMEREN.CSharpParser.CodeCompletion;
using MELMEREN.Parser;
using MELMEREN.SourceCode;

namespace MELMEREN.CSharpParser
{
    /// <summary>
    /// Needs a resolution-context provider from its constructor. All parse state lives in instance
    /// fields that reductions update as they run: the context record, the locals list and its saved
    /// heads, and the two results. After a parse, ResultStatements and ResultCompilationUnit hold
    /// what was built.
    /// </summary>
    public class CodeDomCSharpParser : NameBuildingCSharpParser
    {
        /// <summary>
        /// Maps a text position to the resolution context used for name lookup. Each ContextRecord
        /// asks it at most once, on first use.
        /// </summary>
        private readonly ICodeDomResolutionContextProvider resolutionContextProvider;

        #region MyRegion

        #region Local/static classes

        /// <summary>
        /// Describes the syntactic container that the reductions at the current point belong to.
        /// Each subclass overrides just the properties for the CodeDom object it holds, and every
        /// other property returns null. Callers can therefore probe the kind of container with null
        /// checks, as AddTypeDeclaration does, or with an 'as' cast, as ROUTINE_BODY_ENTERED does.
        /// </summary>
        private abstract class ContextRecord
        {
            private readonly CodeDomCSharpParser parser;
            /// <summary>
            /// Taken from the run's shifted input location when the record is created. The
            /// resolution context therefore reflects the point where the header or body was
            /// entered, not the position of a later expression inside it.
            /// </summary>
            private readonly ParseLocation location;
            /// <summary>
            /// Cache for the ResolutionContext property; it stays null until the first request.
            /// </summary>
            private ResolutionContext resolutionContext;

            public ContextRecord(CodeDomCSharpParser parser, Parser.Parser.ParseRun run)
            {
                this.parser = parser;
                location = run.ShiftedInputLocation;
            }

            public virtual CodeNamespace Namespace { get { return null; } }
            public virtual CodeTypeDeclaration TypeDeclaration { get { return null; } }
            public virtual CodeTypeParameterCollection TypeParameterCollection { get { return null; } }
            public virtual CodeStatementCollection StatementCollection { get { return null; } }
            public virtual CodeMemberMethod Method { get { return null; } }
            public virtual CodeMemberProperty Property { get { return null; } }

            /// <summary>
            /// Fetched lazily and cached, so creating a record costs nothing when no expression
            /// inside it needs resolving. The parse location's line and character are converted to
            /// TextCoordinates for the provider.
            /// </summary>
            public virtual ResolutionContext ResolutionContext
            {
                get
                {
                    // The cache is filled at most once; any later request returns the same
                    // context, even if the provider would give a different one by then.
                    if (resolutionContext == null)
                        resolutionContext = parser.resolutionContextProvider.GetResolutionContext(
                            new TextCoordinates(location.Line, location.Character));

                    return resolutionContext;
                }
            }
        }

        /// <summary>
        /// Used for a standalone statement list, whose statements go to resultStatements rather
        /// than into a CodeDom collection. It exposes no container and serves only to give
        /// expressions a resolution context.
        /// </summary>
        private class GeneralContextRecord : ContextRecord
        {
            private readonly CodeStatementCollection statementCollection;
            public GeneralContextRecord(CodeDomCSharpParser parser, Parser.Parser.ParseRun run) : base(parser, run) {}
        }

        /// <summary>
        /// Current while inside a namespace declaration. Type headers add their declarations to its
        /// Types, and a nested namespace header reads its Name to build a dotted name.
        /// </summary>
        private class NamespaceContextRecord : ContextRecord
        {
            private readonly CodeNamespace codeNamespace;
            public NamespaceContextRecord(CodeDomCSharpParser parser, Parser.Parser.ParseRun run, CodeNamespace codeNamespace)
                : base(parser, run)
            { this.codeNamespace = codeNamespace; }

            public override CodeNamespace Namespace { get { return codeNamespace; } }
        }

        /// <summary>
        /// Current inside a class, interface, struct or enum body. Fields, methods, properties,
        /// events, constructors and nested types are added to its declaration, base-type clauses
        /// add to BaseTypes, and constraint clauses look up names in the type's own parameters.
        /// </summary>
        private class TypeContextRecord : ContextRecord
        {
            private readonly CodeTypeDeclaration codeTypeDeclaration;
            public TypeContextRecord(CodeDomCSharpParser parser, Parser.Parser.ParseRun run, CodeTypeDeclaration codeTypeDeclaration)
                : base(parser, run)
            { this.codeTypeDeclaration = codeTypeDeclaration; }

            public override CodeTypeDeclaration TypeDeclaration { get { return codeTypeDeclaration; } }
            /// <summary>
            /// Constraint clauses on the type header search this collection by name to find the
            /// parameter they constrain.
            /// </summary>
            public override CodeTypeParameterCollection TypeParameterCollection { get { return codeTypeDeclaration.TypeParameters; } }
        }

        /// <summary>
        /// Current inside a method, constructor or accessor body. When the body has been reduced,
        /// ROUTINE_BODY_LBRACE_RBRACE appends its statements to this collection.
        /// </summary>
        private class CodeContextRecord : ContextRecord
        {
            private readonly CodeStatementCollection statementCollection;
            public CodeContextRecord(CodeDomCSharpParser parser, Parser.Parser.ParseRun run, CodeStatementCollection statementCollection)
                : base(parser, run)
            { this.statementCollection = statementCollection; }

            public override CodeStatementCollection StatementCollection { get { return statementCollection; } }
        }

        /// <summary>
        /// Current between a method or constructor header and its body. It offers the method's type
        /// parameters to constraint clauses, and ROUTINE_BODY_ENTERED replaces it with a
        /// CodeContextRecord over the method's Statements.
        /// </summary>
        private class MethodContextRecord : ContextRecord
        {
            private readonly CodeMemberMethod codeMethod;
            public MethodContextRecord(CodeDomCSharpParser parser, Parser.Parser.ParseRun run, CodeMemberMethod codeMethod)
                : base(parser, run)
            { this.codeMethod = codeMethod; }

            /// <summary>
            /// A generic method's where clauses resolve their parameter names here, not in the
            /// enclosing type's parameters.
            /// </summary>
            public override CodeTypeParameterCollection TypeParameterCollection { get { return codeMethod.TypeParameters; } }
            public override CodeMemberMethod Method { get { return codeMethod; } }
        }

        /// <summary>
        /// Current while a property's or indexer's accessors are parsed. Entering each accessor
        /// body marks HasGet or HasSet and switches to a CodeContextRecord over the matching
        /// statement collection.
        /// </summary>
        private class PropertyContextRecord : ContextRecord
        {
            private readonly CodeMemberProperty codeProperty;
            public PropertyContextRecord(CodeDomCSharpParser parser, Parser.Parser.ParseRun run, CodeMemberProperty codeProperty)
                : base(parser, run)
            { this.codeProperty = codeProperty; }

            public override CodeMemberProperty Property { get { return codeProperty; } }
        }

        /// <summary>
        /// An immutable node in a singly linked list of locals, newest first. Adding a local
        /// creates a new head that points to the old one. Holding on to an earlier head is
        /// therefore enough to forget every local declared after it, which is what the
        /// saved-context stack relies on.
        /// </summary>
        private class LocalVariableEntry
        {
            public readonly LocalVariableEntry Previous;
            public readonly ITypeLiteral Type;
            public readonly string LocalName;

            public LocalVariableEntry(LocalVariableEntry previous, ITypeLiteral type, string localName)
            {
                // Both the type and the name are required, so every node in the chain can be
                // looked up and typed without null checks.
                if (type == null)
                    throw new ArgumentNullException("type");
                if (localName == null)
                    throw new ArgumentNullException("localName");

                Previous = previous;
                Type = type;
                LocalName = localName;
            }

            /// <summary>
            /// Walks from this node towards older entries and returns the first one whose name
            /// matches, or null when the chain runs out. Because newer entries come first, the
            /// latest declaration of a name wins. Example: for the chain c -&gt; b -&gt; a,
            /// Lookup("a") visits c, then b, then returns a.
            /// </summary>
            public LocalVariableEntry Lookup(string localName)
            {
                if (localName == null)
                    throw new ArgumentNullException("localName");

                LocalVariableEntry entry = this;

                while (entry != null && localName != entry.LocalName)
                    entry = entry.Previous;

                return entry;
            }
        }

        /// <summary>
        /// Semantic value of an expression: its CodeDom form together with the code-completion
        /// resolution of its value. Member access, invocation, element access, casts and unary
        /// operators change the record they receive and pass the same instance on as the parent's
        /// value, instead of copying it.
        /// </summary>
        private class ExprRec
        {
            public ICodeCompletionObjectResolution Resolution;
            /// <summary>
            /// ResolveName builds a record with a null expression for the first part of a name.
            /// UpdateCodeExpression reads null as an unqualified name and fills it in.
            /// </summary>
            public CodeExpression CodeExpression;

            public ExprRec(ICodeCompletionObjectResolution resolution, CodeExpression codeExpression)
            {
                Resolution = resolution;
                CodeExpression = codeExpression;
            }
        }

        /// <summary>
        /// An expression node private to this parser for `target.Event += listener`. CodeDom offers
        /// event attachment only as a statement, so the ASSIGNMENT reduction builds this node and
        /// EXPRESSION_STATEMENT_SEMI converts it into a CodeAttachEventStatement.
        /// </summary>
        private class CodeAttachEventExpression : CodeExpression
        {
            private readonly CodeExpression targetObject;
            private readonly string eventName;
            private readonly CodeExpression listener;

            public CodeAttachEventExpression(CodeExpression targetObject, string eventName, CodeExpression listener)
            {
                // All three parts are required, because the statement later built from this node
                // copies them unchanged.
                if (targetObject == null)
                    throw new ArgumentNullException("targetObject");
                if (eventName == null)
                    throw new ArgumentNullException("eventName");
                if (listener == null)
                    throw new ArgumentNullException("listener");

                this.targetObject = targetObject;
                this.eventName = eventName;
                this.listener = listener;
            }

            public CodeExpression TargetObject { get { return targetObject; } }
            public string EventName { get { return eventName; } }
            public CodeExpression Listener { get { return listener; } }
        }

        #endregion

        #region Data fields

        /// <summary>
        /// Name given to the namespace created when a namespace header fails to parse, so that the
        /// types that follow still have a namespace to go into.
        /// </summary>
        private static readonly string ErrorMissingNamespaceName = string.Empty;

        /// <summary>
        /// Shared nodes reused for every this or base reference and as the implicit target of
        /// unqualified members. Several parts of the tree may therefore hold the same instance.
        /// </summary>
        private static readonly CodeThisReferenceExpression ThisExpression = new CodeThisReferenceExpression();
        private static readonly CodeBaseReferenceExpression BaseExpression = new CodeBaseReferenceExpression();

        /// <summary>
        /// A single shared empty list, used for empty argument lists and empty array initializers.
        /// It must only be read: adding to it would put items into every later empty list.
        /// </summary>
        private static readonly List<ExprRec> EmptyList_ExprRec = new List<ExprRec>(0);

        /// <summary>
        /// Returned for a null statement value and used as the initial ResultStatements, so callers
        /// get an empty array instead of null.
        /// </summary>
        private static readonly CodeStatement[] EmptyCodeStatements = new CodeStatement[0];

        /// <summary>
        /// Type literal for global::System.Type. Every typeof expression gets a value resolution of
        /// this type.
        /// </summary>
        private static readonly ITypeLiteral SystemTypeObject =
            new DefaultTypeLiteralName(new GeneralName("global", new SimpleName("System"), new QualName(new SimpleName("Type"))));

        /// <summary>
        /// Statements of the last standalone statement list reduced. Each STATEMENT_LIST_SEPARATED
        /// reduction replaces it rather than appending to it.
        /// </summary>
        private CodeStatement[] resultStatements;
        /// <summary>
        /// Receives every namespace created, including the unnamed one for types declared outside
        /// any namespace.
        /// </summary>
        private CodeCompileUnit resultCompilationUnit;

        /// <summary>
        /// Unnamed namespace that AddTypeDeclaration creates on first need. It is reused for every
        /// later type that has no namespace or type around it.
        /// </summary>
        private CodeNamespace topLevelNamespace;

        // stack

        private ContextRecord currentContext;

        /// <summary>
        /// Head of the list of locals visible at the current point, or null when none have been
        /// declared. ResolveLocalVariable searches it, AddLocalVariableEntry prepends to it, and
        /// OnContextRestored resets it.
        /// </summary>
        private LocalVariableEntry localVariableEntries;

        /// <summary>
        /// Holds one saved head per open saved context: OnContextSaved pushes and OnContextRestored
        /// pops. The pushes and pops must pair up for the visible locals to match the block
        /// structure.
        /// </summary>
        private readonly Stack<LocalVariableEntry> savedLocalVariableEntries = new Stack<LocalVariableEntry>();

        #endregion

        #region Stack helpers

        private static int GetPrevEnd(MELMEREN.Parser.ParseStack stack, int ruleCount)
        {
            if (stack.Count <= ruleCount)
                return 0;
            else
                return stack[stack.Count - ruleCount - 1].RegionEnd;
        }

        /// <summary>
        /// Copies the CodeDom expressions out of a list of records, keeping their order. The loop
        /// index counts down from Count - 1 to 0, and an empty list gives an empty array.
        /// </summary>
        private static CodeExpression[] GetCodeExpressions(List<ExprRec> items)
        {
            CodeExpression[] codeExpressions = new CodeExpression[items.Count];

            for (int i = codeExpressions.Length; i --> 0;)
                codeExpressions[i] = items[i].CodeExpression;

            return codeExpressions;
        }

        /// <summary>
        /// Copies the resolutions in the same order as GetCodeExpressions, so the argument
        /// resolutions passed to indexer lookup line up with the argument expressions.
        /// </summary>
        private static ICodeCompletionObjectResolution[] GetResolutions(List<ExprRec> items)
        {
            ICodeCompletionObjectResolution[] resolutions = new ICodeCompletionObjectResolution[items.Count];

            for (int i = resolutions.Length; i-- > 0;)
                resolutions[i] = items[i].Resolution;

            return resolutions;
        }

        /// <summary>
        /// Statement values are stored as null, as a single CodeStatement or as a
        /// List&lt;CodeStatement&gt;, which avoids building a list for the common single statement.
        /// This turns any of the three into an array: null gives the shared empty array, a single
        /// statement gives a one-element array, and a list gives a copy as an array.
        /// </summary>
        private static CodeStatement[] GetCodeStatements(object stmts) // stmts is CodeStatement or List<CodeStatement>
        {
            if (stmts == null)
                return EmptyCodeStatements;

            // The 'as' test decides the shape. Anything that is neither a list nor null must be a
            // CodeStatement, or the cast below throws.
            List<CodeStatement> stmtList = stmts as List<CodeStatement>;

            if (stmtList == null)
                return new CodeStatement[] { (CodeStatement)stmts };

            return stmtList.ToArray();
        }

        /// <summary>
        /// Concatenates two statement values, each of the three shapes GetCodeStatements accepts.
        /// When the first value is already a list, the second is appended to it in place and that
        /// same list is returned; otherwise a new list is made. Example: a statement s1 followed by
        /// the list [s2, s3] gives the new list [s1, s2, s3].
        /// </summary>
        private static List<CodeStatement> JoinStatements(object stmts, object stmts2) // stmts and stmts2 are CodeStatement or List<CodeStatement>
        {
            List<CodeStatement> stmtList = stmts as List<CodeStatement>;

            // A null first value also takes this path and produces an empty list, so the result is
            // never null.
            if (stmtList == null)
            {
                stmtList = new List<CodeStatement>();
                if (stmts != null)
                    stmtList.Add((CodeStatement)stmts);
            }

            // A null second value adds nothing. A statement that failed to build is simply left
            // out of the sequence.
            if (stmts2 != null)
            {
                List<CodeStatement> stmts2List = stmts2 as List<CodeStatement>;

                if (stmts2List == null)
                    stmtList.Add((CodeStatement)stmts2);
                else
                    stmtList.AddRange(stmts2List);
            }

            return stmtList;
        }

        /// <summary>
        /// Adds a statement value to a CodeDom collection. Null adds nothing, so an empty or failed
        /// body leaves the collection empty and the enclosing statement is still kept.
        /// </summary>
        private static void PutStatements(CodeStatementCollection coll, object stmts) // stmts is CodeStatement or List<CodeStatement>, stmts can be null
        {
            if (stmts == null)
                return;

            List<CodeStatement> stmtList = stmts as List<CodeStatement>;

            if (stmtList == null)
                coll.Add((CodeStatement)stmts);
            else
                coll.AddRange(stmtList.ToArray());
        }

        /// <summary>
        /// Converts a CodeDom type reference into the resolver's type literal, recursing through
        /// array element types. Example: a reference of rank 2 whose element is a named type gives
        /// a rank-2 array literal over the name parsed from the element's BaseType.
        /// </summary>
        private static ITypeLiteral ToTypeLiteral(CodeTypeReference typeRef)
        {
            if (typeRef.ArrayRank > 0)
                return new DefaultTypeLiteralArray(typeRef.ArrayRank, ToTypeLiteral(typeRef.ArrayElementType));
            else
                return new DefaultTypeLiteralName(TypeNameBuilder.Parse(typeRef.BaseType));
        }

        /// <summary>
        /// Builds a one-entry resolution for a value of the given type. The value is owned by the
        /// object of the current resolution context and has no type substitutions. Literals, locals
        /// and typeof use it so that a member access after them is resolved against that type.
        /// </summary>
        private ICodeCompletionObjectResolution GetValueResolution(ITypeLiteral type)
        {
            ValueCodeNode value = new ValueCodeNode(GetResolutionContext().Object, type);
            DefaultCodeCompletionObjectResolution resolution = new DefaultCodeCompletionObjectResolution();
            resolution.Add(value, TypeSubstitutionMap.EmptyMap);
            return resolution;
        }

        /// <summary>
        /// Turns the resolution just computed for member into the matching CodeDom reference,
        /// wrapping the previous expression as its target. It returns null when the resolution is
        /// empty or mixes classifications. It also returns null for an impossible shape: a
        /// parameter after a dot, or a type or namespace part following something that is not a
        /// type reference.
        /// </summary>
        private ExprRec UpdateCodeExpression(ExprRec baseExpr, SimpleName member) // does also some checks, fills baseExpr.CodeExpression
        {
            if (baseExpr.Resolution.Count == 0 || !baseExpr.Resolution.IsClassificationConsistent)
                return null;

            // The record's Resolution has already been replaced with the member's, so this is the
            // classification of member itself, not of the expression before the dot. The
            // consistency check above lets one representant stand for every entry.
            CodeCompletionClassification baseMemberClassification = baseExpr.Resolution.Representant.Object.Classification;

            switch (baseMemberClassification)
            {
                case CodeCompletionClassification.Field:
                case CodeCompletionClassification.EnumConstant:
                    // A null target means the name was unqualified, so the member is taken as
                    // this.member.
                    baseExpr.CodeExpression = new CodeFieldReferenceExpression(baseExpr.CodeExpression ?? ThisExpression, member.Identifier);
                    break;

                case CodeCompletionClassification.Property:
                    baseExpr.CodeExpression = new CodePropertyReferenceExpression(baseExpr.CodeExpression ?? ThisExpression, member.Identifier);
                    break;

                case CodeCompletionClassification.Event:
                    baseExpr.CodeExpression = new CodeEventReferenceExpression(baseExpr.CodeExpression ?? ThisExpression, member.Identifier);
                    break;

                // A parameter is a plain variable and can only be the first part of a name. A
                // dotted name whose later part resolves to a parameter is rejected.
                case CodeCompletionClassification.Parameter:
                    if (baseExpr.CodeExpression != null)
                        return null;
                    baseExpr.CodeExpression = new CodeVariableReferenceExpression(member.Identifier);
                    break;

                case CodeCompletionClassification.Method:
                    baseExpr.CodeExpression = new CodeMethodReferenceExpression(baseExpr.CodeExpression ?? ThisExpression, member.Identifier);
                    break;

                default:
                    // Namespaces and types build up one dotted CodeTypeReference. Example: System,
                    // then Text, then StringBuilder grows the same reference's BaseType from
                    // System to System.Text to System.Text.StringBuilder, since Type.Delimiter is
                    // a dot.
                    if (Utility.IsNamespaceOrTypeDeclaration(baseMemberClassification))
                    {
                        if (baseExpr.CodeExpression != null)
                        {
                            CodeTypeReferenceExpression typeRefExpr = baseExpr.CodeExpression as CodeTypeReferenceExpression;

                            // A type or namespace part after a field, property or method value
                            // cannot be expressed here, so the whole chain fails.
                            if (typeRefExpr == null)
                                return null;

                            typeRefExpr.Type.BaseType = string.Format(
                                System.Globalization.CultureInfo.InvariantCulture, "{0}{1}{2}", typeRefExpr.Type.BaseType, Type.Delimiter, member.Identifier);
                        }
                        else
                            baseExpr.CodeExpression = new CodeTypeReferenceExpression(member.Identifier);
                    }
                    else
                        return null;

                    break;
            }

            return baseExpr;
        }

        /// <summary>
        /// Resolves member in the current resolution context against the base's resolution and
        /// stores the result in the record. It then rebuilds the record's expression through
        /// UpdateCodeExpression, so the same record is returned changed, or null on failure.
        /// </summary>
        private ExprRec ResolveMember(ExprRec baseExpr, SimpleName member)
        {
            Resolver resolver = new Resolver(GetResolutionContext());

            baseExpr.Resolution = resolver.MemberAccess(baseExpr.Resolution, member, false);

            return UpdateCodeExpression(baseExpr, member);
        }

        /// <summary>
        /// Finds an unqualified name in the locals list and returns a variable reference typed by
        /// the declared type. A generic name such as x&lt;T&gt; is never a local; an empty list or
        /// an unknown name gives null.
        /// </summary>
        private ExprRec ResolveLocalVariable(SimpleName member)
        {
            // Locals carry no type arguments, so a name written with them cannot refer to one.
            if (member.TypeArguments.Count > 0)
                return null;

            if (localVariableEntries == null)
                return null;

            LocalVariableEntry entry = localVariableEntries.Lookup(member.Identifier);

            if (entry == null)
                return null;

            return new ExprRec(GetValueResolution(entry.Type), new CodeVariableReferenceExpression(member.Identifier));
        }

        /// <summary>
        /// Resolves a dotted name from left to right. The first part goes to the resolver, with
        /// aliases translated; if that gives nothing usable, the locals list is tried. Each further
        /// part goes through ResolveMember. Example: for a.B.C where a is a local, the resolver
        /// fails on a, the local lookup gives the variable reference a, then B and C are member
        /// accesses on it. A failing part anywhere makes the whole name null.
        /// </summary>
        private ExprRec ResolveName(GeneralName name)
        {
            ExprRec expr;
            Resolver resolver = new Resolver(GetResolutionContext());

            // A name with a non-empty alias part, as in alias::X, throws NotSupportedException
            // instead of returning null. The exception therefore leaves ReduceAction rather than
            // becoming a reported parse error.
            if (name.Alias.Length > 0)
                throw new NotSupportedException();

            // The resolver is asked first, so a member or type with the same name as a local is
            // found before the local.
            expr = new ExprRec(resolver.TranslateAliases(resolver.SimpleName(name.Name, false)), null);
            expr = UpdateCodeExpression(expr, name.Name);

            // The local lookup is a fallback and runs only when the member or type path gave no
            // record.
            if (expr == null)
                expr = ResolveLocalVariable(name.Name);

            if (expr == null)
                return null;

            // GeneralName is itself the first link of the QualName chain, so the first Tail step
            // lands on the second part of the name.
            QualName member = name;
            while ((member = member.Tail) != null)
            {
                expr = ResolveMember(expr, member.Name);

                if (expr == null)
                    return null;
            }

            return expr;
        }

        #endregion

        #region Other stuff

        private static ICodeCompletionObjectResolution ResolveOverloadsReturnType(ICodeCompletionObjectResolution methodsResolution, List<ExprRec> args)
        {
            if (methodsResolution.Count == 0 || !methodsResolution.IsClassificationConsistent)
                return DefaultResolutions.EmptyObjectResolution;

            CodeCompletionClassification rootClassification = methodsResolution.Representant.Object.Classification;

            if (rootClassification == CodeCompletionClassification.Method || rootClassification == CodeCompletionClassification.Indexer)
                return DefaultResolutions.EmptyObjectResolution;
            else
                return DefaultResolutions.EmptyObjectResolution;
        }

        /// <summary>
        /// Maps C# modifiers onto reflection type attributes. Static sets both Abstract and Sealed,
        /// the form the runtime uses for static classes. Accessibility is picked from the first of
        /// public, protected and internal that is present. A top-level type can only be Public or
        /// NotPublic, while nested types get the Nested* values. Example: protected internal on a
        /// nested type gives NestedFamORAssem; no modifier on a nested type gives NestedPrivate.
        /// </summary>
        private static TypeAttributes ToTypeAttributes(Modifiers modifiers, bool topLevel)
        {
            TypeAttributes attrs = TypeAttributes.NotPublic;

            if ((modifiers & Modifiers.Abstract) != 0)
                attrs |= TypeAttributes.Abstract;

            if ((modifiers & Modifiers.Sealed) != 0)
                attrs |= TypeAttributes.Sealed;

            if ((modifiers & Modifiers.Static) != 0)
                attrs |= TypeAttributes.Abstract | TypeAttributes.Sealed;

            // The else-if chain gives public precedence, so conflicting access modifiers on one
            // declaration resolve to the first match instead of combining.
            if ((modifiers & Modifiers.Public) != 0)
                attrs |= topLevel ? TypeAttributes.Public : TypeAttributes.NestedPublic;
            else if ((modifiers & Modifiers.Protected) != 0)
            {
                if ((modifiers & Modifiers.Internal) != 0)
                    attrs |= topLevel ? TypeAttributes.NotPublic : TypeAttributes.NestedFamORAssem;
                else
                    attrs |= topLevel ? TypeAttributes.NotPublic : TypeAttributes.NestedFamily;
            }
            else if ((modifiers & Modifiers.Internal) != 0)
                attrs |= topLevel ? TypeAttributes.NotPublic : TypeAttributes.NestedAssembly;
            else // (modifiers & Modifiers.Private) != 0 || modifiers == Modifiers.None
                attrs |= topLevel ? TypeAttributes.NotPublic : TypeAttributes.NestedPrivate;

            return attrs;
        }

        /// <summary>
        /// Maps modifiers onto CodeDom member attributes. A member that is not abstract, virtual or
        /// override is marked Final, CodeDom's way of saying non-virtual; sealed adds Final to an
        /// override. Accessibility follows the same order as in ToTypeAttributes, with no modifier
        /// meaning Private. Example: public override gives Override | Public, plain public gives
        /// Final | Public, and public virtual gives just Public.
        /// </summary>
        private static MemberAttributes ToMemberAttributes(Modifiers modifiers)
        {
            MemberAttributes attrs = 0;

            if ((modifiers & Modifiers.New) != 0)
                attrs |= MemberAttributes.New;

            if ((modifiers & Modifiers.Static) != 0)
                attrs |= MemberAttributes.Static;

            if ((modifiers & Modifiers.Abstract) != 0)
                attrs |= MemberAttributes.Abstract;

            // Virtual has no flag of its own in CodeDom; it shows only as the absence of Final.
            if ((modifiers & (Modifiers.Abstract | Modifiers.Virtual | Modifiers.Override)) == 0)
                attrs |= MemberAttributes.Final;

            if ((modifiers & Modifiers.Override) != 0)
                attrs |= MemberAttributes.Override;

            if ((modifiers & Modifiers.Sealed) != 0)
                attrs |= MemberAttributes.Final;

            if ((modifiers & Modifiers.Public) != 0)
                attrs |= MemberAttributes.Public;
            else if ((modifiers & Modifiers.Protected) != 0)
            {
                if ((modifiers & Modifiers.Internal) != 0)
                    attrs |= MemberAttributes.FamilyOrAssembly;
                else
                    attrs |= MemberAttributes.Family;
            }
            else if ((modifiers & Modifiers.Internal) != 0)
                attrs |= MemberAttributes.Assembly;
            else // (modifiers & Modifiers.Private) != 0 || modifiers == Modifiers.None
                attrs |= MemberAttributes.Private;

            return attrs;
        }

        /// <summary>
        /// Splits a declared member name into its last identifier and the qualifier in front of it,
        /// which names the interface of an explicit implementation. Example: IList.Count gives
        /// Count with implementationType IList; A.B.C gives C with implementationType A.B; a single
        /// identifier gives itself and null. The alias of the original name stays on the qualifier.
        /// </summary>
        private static string GetMemberName(GeneralName name, out GeneralName implementationType)
        {
            if (name.Tail != null)
            {
                QualName leadingName;
                string memberName = GetMemberName(name.Tail, out leadingName);
                implementationType = new GeneralName(name.Alias, name.Name, leadingName);
                return memberName;
            }
            else
            {
                implementationType = null;
                return name.Name.Identifier;
            }
        }

        /// <summary>
        /// The same split for the QualName tail. Recursion reaches the last link and returns its
        /// identifier, and the links before it are rebuilt into a new QualName on the way back.
        /// Example: B.C returns C with leadingName B.
        /// </summary>
        private static string GetMemberName(QualName name, out QualName leadingName)
        {
            if (name.Tail != null)
            {
                string memberName = GetMemberName(name.Tail, out leadingName);
                leadingName = new QualName(name.Name, leadingName);
                return memberName;
            }
            else
            {
                leadingName = null;
                return name.Name.Identifier;
            }
        }

        /// <summary>
        /// Starts with an empty statement result and an empty compile unit, so both result
        /// properties are non-null even before any parse.
        /// </summary>
        public CodeDomCSharpParser(ICodeDomResolutionContextProvider resolutionContextProvider)
        {
            if (resolutionContextProvider == null)
                throw new ArgumentNullException("resolutionContextProvider");

            this.resolutionContextProvider = resolutionContextProvider;

            resultStatements = EmptyCodeStatements;
            resultCompilationUnit = new CodeCompileUnit();
        }

        /// <summary>
        /// ResultStatements holds the last standalone statement list reduced; ResultCompilationUnit
        /// holds every namespace and type declared.
        /// </summary>
        public CodeStatement[] ResultStatements { get { return resultStatements; } }
        public CodeCompileUnit ResultCompilationUnit { get { return resultCompilationUnit; } }

        #endregion

        #endregion

        /// <summary>
        /// Needs a current context. Expressions are resolved against the record active when they
        /// are reduced, which is the innermost header or body that was entered.
        /// </summary>
        private ResolutionContext GetResolutionContext()
        {
            return currentContext.ResolutionContext;
        }

        /// <summary>
        /// Lets the base parser read, save and restore the context record around nested constructs.
        /// Any value it sets back must be a ContextRecord or null, or the cast throws.
        /// </summary>
        protected override object CurrentContext
        {
            get { return currentContext; }
            set { currentContext = (ContextRecord)value; }
        }

        /// <summary>
        /// A saved context brackets a block, a method body or a statement header, so the locals
        /// declared inside it go out of scope when it is restored.
        /// </summary>
        protected override void OnContextSaved(Parser.Parser.ParseRun run)
        {
            savedLocalVariableEntries.Push(localVariableEntries);
        }

        /// <summary>
        /// Pops the head saved by the matching OnContextSaved, which drops the locals declared
        /// since then. Example: with a declared before a block and b inside it, the list b -&gt; a
        /// becomes a again when the block's context is restored.
        /// </summary>
        protected override void OnContextRestored(object previous, Parser.Parser.ParseRun run)
        {
            localVariableEntries = savedLocalVariableEntries.Pop();
        }

        #region Stack helpers

        /// <summary>
        /// Places a new type under the innermost container: a namespace context's Types, or a type
        /// context's Members for a nested type. Otherwise it goes into the shared unnamed top-level
        /// namespace, which is added to the compile unit only once.
        /// </summary>
        private void AddTypeDeclaration(CodeTypeDeclaration codeTypeDeclaration)
        {
            // The namespace check comes first. A record overrides one of the two properties, so at
            // most one branch applies.
            if (currentContext != null)
            {
                if (currentContext.Namespace != null)
                {
                    currentContext.Namespace.Types.Add(codeTypeDeclaration);
                    return;
                }

                if (currentContext.TypeDeclaration != null)
                {
                    currentContext.TypeDeclaration.Members.Add(codeTypeDeclaration);
                    return;
                }
            }

            // The unnamed namespace is created lazily, so a compile unit whose types all sit in
            // named namespaces gets no extra empty namespace.
            if (topLevelNamespace == null)
            {
                topLevelNamespace = new CodeNamespace();
                resultCompilationUnit.Namespaces.Add(topLevelNamespace);
            }

            topLevelNamespace.Types.Add(codeTypeDeclaration);
        }

        /// <summary>
        /// Rejects a redeclaration of a name already on the list and returns false, so the
        /// declarator produces no statement. The list is put back when the enclosing saved context
        /// is restored, so locals stay visible to the end of their block.
        /// </summary>
        private bool AddLocalVariableEntry(ITypeLiteral type, string localName)
        {
            LocalVariableEntry localVar = localVariableEntries != null ? localVariableEntries.Lookup(localName) : null;

            if (localVar != null)
                return false;

            // The new head keeps the old list as Previous, so earlier locals stay reachable and a
            // saved head still marks the outer scope.
            localVariableEntries = new LocalVariableEntry(localVariableEntries, type, localName);
            return true;
        }

        #endregion

        /// <summary>
        /// Called for every reduction. run.Stack[rule, i] reads the value of the rule's i-th
        /// right-hand symbol, and negative indexes reach symbols to the left of the rule on the
        /// stack, such as the modifiers and type in front of a declarator. Each case either sets
        /// lhsSymbol.Data or replaces currentContext; rules with no case keep whatever the base
        /// action stored.
        /// </summary>
        protected override void ReduceAction(Parser.Parser.ParseRun run, Rule rule, ParseSymbol lhsSymbol)
        {
            #region Common reduce actions

            // The base action runs first, so any value it stores on lhsSymbol is in place before
            // the switch below overwrites or keeps it.
            base.ReduceAction(run, rule, lhsSymbol);

            #endregion

            switch ((RuleConstants)rule.RuleIndex)
            {
                // A standalone statement list ends here, and its statements replace
                // ResultStatements. A null value keeps the previous result.
                case RuleConstants.STATEMENT_LIST_SEPARATED:
                    {
                        object block = run.Stack[rule, 1].Data;

                        if (block == null)
                            break;

                        // AST
                        resultStatements = GetCodeStatements(block);
                    }
                    break;

                // Starts a general context so expressions in a standalone statement list have a
                // resolution context at the current position.
                case RuleConstants.STATEMENT_LIST_SEPARATED_ENTERED:
                    currentContext = new GeneralContextRecord(this, run);
                    break;

                // Runs when a body's opening brace is entered. The symbol three places before the
                // rule tells an accessor body from a method body: a GET_SET_ACCESSOR symbol
                // carries the accessor keyword as its data. The current context is replaced by a
                // code context over the right statement collection. In any other context, for
                // instance after an event, operator or destructor header, it becomes null and the
                // body's statements are dropped.
                case RuleConstants.ROUTINE_BODY_ENTERED:
                    {
                        // SymbolExists guards the negative index when the body starts too close to
                        // the bottom of the stack.
                        ParseSymbol declaratorHeaderObj = run.Stack.SymbolExists(rule, -3) ? run.Stack[rule, -3] : null;

                        if (declaratorHeaderObj != null && declaratorHeaderObj.Symbol.Equals(CSharpParser.GetCSharpSymbol(SymbolConstants.GET_SET_ACCESSOR)))
                        {
                            PropertyContextRecord propertyContext = currentContext as PropertyContextRecord;

                            // An accessor outside a property or indexer context, such as an
                            // event's add or remove, has nowhere to put its statements.
                            if (propertyContext == null)
                            {
                                currentContext = null;
                                break;
                            }

                            CodeStatementCollection targetStatements;

                            // Any accessor data other than get is treated as set.
                            if ("get".Equals(declaratorHeaderObj.Data))
                            {
                                propertyContext.Property.HasGet = true;
                                targetStatements = propertyContext.Property.GetStatements;
                            }
                            else
                            {
                                propertyContext.Property.HasSet = true;
                                targetStatements = propertyContext.Property.SetStatements;
                            }

                            currentContext = new CodeContextRecord(this, run, targetStatements);
                        }
                        else
                        {
                            MethodContextRecord methodContext = currentContext as MethodContextRecord;

                            if (methodContext == null)
                            {
                                currentContext = null;
                                break;
                            }

                            currentContext = new CodeContextRecord(this, run, methodContext.Method.Statements);
                        }
                    }
                    break;

                // The body's statements sit at position 3. A null context, meaning an ignored
                // body, or an empty body adds nothing; otherwise the statements go into the
                // collection chosen at ROUTINE_BODY_ENTERED.
                case RuleConstants.ROUTINE_BODY_LBRACE_RBRACE:
                    {
                        if (currentContext == null)
                            break;

                        object statements = run.Stack[rule, 3].Data; // may be null

                        if (statements == null)
                            break;

                        currentContext.StatementCollection.AddRange(GetCodeStatements(statements));
                    }
                    break;

                // Integer literal. The tokenizer returns a boxed value whose CLR type gives the C#
                // type: uint, long or ulong map directly, and any other value is taken as int.
                case RuleConstants.LITERAL2:
                    {
                        #region type conversion for literal

                        object literalValue = CSharpTokenizer.TranslateIntegerLiteral((string)run.Stack[rule, 0].Data);

                        ITypeLiteral resultType;

                        if (literalValue is uint)
                            resultType = DefaultTypeLiteralBuiltin.UInt;
                        else if (literalValue is long)
                            resultType = DefaultTypeLiteralBuiltin.Long;
                        else if (literalValue is ulong)
                            resultType = DefaultTypeLiteralBuiltin.ULong;
                        else
                            resultType = DefaultTypeLiteralBuiltin.Int;

                        #endregion

                        // AST
                        lhsSymbol.Data = new ExprRec(GetValueResolution(resultType), new CodePrimitiveExpression(literalValue));
                    }
                    break;

                // Real literal typed the same way: float or decimal by the boxed value's CLR type,
                // and double otherwise.
                case RuleConstants.LITERAL_REAL_LITERAL:
                    {
                        object literalValue = CSharpTokenizer.TranslateRealLiteral((string)run.Stack[rule, 0].Data);

                        ITypeLiteral resultType;

                        if (literalValue is float)
                            resultType = DefaultTypeLiteralBuiltin.Float;
                        else if (literalValue is decimal)
                            resultType = DefaultTypeLiteralBuiltin.Decimal;
                        else
                            resultType = DefaultTypeLiteralBuiltin.Double;

                        // AST
                        lhsSymbol.Data = new ExprRec(GetValueResolution(resultType), new CodePrimitiveExpression(literalValue));
                    }
                    break;

                case RuleConstants.LITERAL_CHARACTER_LITERAL: // AST
                    lhsSymbol.Data = new ExprRec(GetValueResolution(DefaultTypeLiteralBuiltin.Char), new CodePrimitiveExpression(CSharpTokenizer.TranslateCharacterLiteral((string)run.Stack[rule, 0].Data)));
                    break;

                case RuleConstants.LITERAL3: // AST
                    lhsSymbol.Data = new ExprRec(GetValueResolution(DefaultTypeLiteralBuiltin.String), new CodePrimitiveExpression(CSharpTokenizer.TranslateStringLiteral((string)run.Stack[rule, 0].Data)));
                    break;

                // The null literal gets a Void-typed value resolution, and its expression is a
                // primitive null.
                case RuleConstants.LITERAL4: // AST
                    lhsSymbol.Data = new ExprRec(GetValueResolution(DefaultTypeLiteralBuiltin.Void), new CodePrimitiveExpression(null));
                    break;

                case RuleConstants.BOOLEAN_LITERAL_TRUE: // AST
                    lhsSymbol.Data = new ExprRec(GetValueResolution(DefaultTypeLiteralBuiltin.Bool), new CodePrimitiveExpression(true));
                    break;

                case RuleConstants.BOOLEAN_LITERAL_FALSE: // AST
                    lhsSymbol.Data = new ExprRec(GetValueResolution(DefaultTypeLiteralBuiltin.Bool), new CodePrimitiveExpression(false));
                    break;

                // Parentheses and brackets only group, so the value is the inner list, which may
                // be null after an error.
                case RuleConstants.PARENTHESIZED_ARGUMENT_LIST_LPARAN_RPARAN: // AST
                case RuleConstants.BRACKETED_EXPRESSION_LIST_LBRACKET_RBRACKET:
                    lhsSymbol.Data = run.Stack[rule, 1].Data;
                    break;

                case RuleConstants.ARGUMENT:
                    lhsSymbol.Data = run.Stack[rule, 0].Data;
                    break;

                // Reports the error and yields null. The argument list containing it then becomes
                // null, so the whole invocation or object creation is dropped.
                case RuleConstants.ARGUMENT_REF:
                case RuleConstants.ARGUMENT_OUT:
                    {
                        ParseSymbol baseSym = run.Stack[rule, 0];

                        ReportError(run, new ParserError("'ref' and 'out' directives not supported", baseSym.Region, baseSym.RegionStart, baseSym.RegionEnd));
                        lhsSymbol.Data = null;
                    }
                    break;

                // An empty argument list is the shared empty list, not null, so f() is a valid
                // call with no arguments.
                case RuleConstants.ARGUMENT_LIST_OPT2:
                    lhsSymbol.Data = EmptyList_ExprRec;
                    break;

                case RuleConstants.ARGUMENT_LIST_OPT:
                    lhsSymbol.Data = run.Stack[rule, 0].Data;
                    break;

                // Starts a fresh list with the first item; a failed first item makes the list
                // null.
                case RuleConstants.ARGUMENT_LIST: // AST
                case RuleConstants.EXPRESSION_LIST:
                    {
                        ExprRec item = (ExprRec)run.Stack[rule, 0].Data;

                        if (item != null)
                        {
                            var list = new List<ExprRec>();
                            list.Add(item);

                            lhsSymbol.Data = list;
                        }
                        else
                            lhsSymbol.Data = null;
                    }
                    break;

                // Appends to the list in place. A null list stays null, and a null item turns the
                // list null, so one bad argument spoils the whole list. Example: for f(1, x, 2)
                // with an unknown x, the list becomes null at x and stays null after 2.
                case RuleConstants.ARGUMENT_LIST_COMMA:
                case RuleConstants.EXPRESSION_LIST_COMMA:
                    {
                        var list = (List<ExprRec>)run.Stack[rule, 0].Data;

                        if (list != null)
                        {
                            ExprRec item = (ExprRec)run.Stack[rule, 2].Data;

                            if (item != null)
                                list.Add(item);
                            else
                                list = null;
                        }

                        lhsSymbol.Data = list;
                    }
                    break;

                case RuleConstants.VARIABLE_INITIALIZER:
                    lhsSymbol.Data = run.Stack[rule, 0].Data;
                    break;

                // Reports nested initializer lists as unsupported and yields null, which drops the
                // enclosing array creation.
                case RuleConstants.VARIABLE_INITIALIZER2:
                    {
                        ParseSymbol baseSym = run.Stack[rule, 0];

                        ReportError(run, new ParserError("Multidimensional array initializers not supported", baseSym.Region, baseSym.RegionStart, baseSym.RegionEnd));
                        lhsSymbol.Data = null;
                    }
                    break;

                // The braces only group; the value is the inner initializer list, and a trailing
                // comma changes nothing.
                case RuleConstants.ARRAY_INITIALIZER_LBRACE_RBRACE:
                case RuleConstants.ARRAY_INITIALIZER_LBRACE_COMMA_RBRACE:
                    lhsSymbol.Data = run.Stack[rule, 1].Data;
                    break;

                case RuleConstants.ARRAY_INITIALIZER_LBRACE_RBRACE2:
                    lhsSymbol.Data = EmptyList_ExprRec;
                    break;

                // Starts an initializer list; a failed first element makes it null.
                case RuleConstants.VARIABLE_INITIALIZER_LIST: // AST
                    {
                        ExprRec item = (ExprRec)run.Stack[rule, 0].Data;

                        if (item != null)
                        {
                            var list = new List<ExprRec>();
                            list.Add(item);

                            lhsSymbol.Data = list;
                        }
                        else
                            lhsSymbol.Data = null;
                    }
                    break;

                // Both the list and the new element are checked before appending; either being
                // null yields null.
                case RuleConstants.VARIABLE_INITIALIZER_LIST_COMMA: // AST
                    {
                        var list = (List<ExprRec>)run.Stack[rule, 0].Data;
                        ExprRec item = (ExprRec)run.Stack[rule, 2].Data;

                        if (list != null && item != null)
                        {
                            list.Add(item);
                            lhsSymbol.Data = list;
                        }
                        else
                            lhsSymbol.Data = null;
                    }
                    break;

                // Parentheses add no node; the inner record is passed on unchanged.
                case RuleConstants.PARENTHESIZED_EXPRESSION_RPARAN:
                    lhsSymbol.Data = run.Stack[rule, 1].Data;
                    break;

                #region MEMBER_ACCESS_DOT

                #region lhs is constant/variable/field/etc. reference

                // x.y on a value: resolves the identifier at position 3 as a member of the left
                // record's resolution and extends its expression in place. A null base passes
                // through without a new error; a member that fails to resolve reports Unknown
                // member at the identifier.
                case RuleConstants.MEMBER_ACCESS_DOT_IDENTIFIER: // AST
                    {
                        ExprRec baseRec = (ExprRec)run.Stack[rule, 0].Data;

                        if (baseRec != null)
                        {
                            ParseSymbol baseSym = run.Stack[rule, 3];
                            SimpleName member = (SimpleName)baseSym.Data;

                            baseRec = ResolveMember(baseRec, member);

                            if (baseRec == null)
                                ReportError(run, new ParserError(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Unknown member '{0}'", member.Identifier), baseSym.Region, baseSym.RegionStart, baseSym.RegionEnd));
                        }

                        lhsSymbol.Data = baseRec;
                    }
                    break;

                #endregion

                #region lhs is namespace or type reference

                // The same handling when the left side was parsed as a namespace or type name. The
                // member's classification decides whether the type reference grows or a member
                // reference is built on top of it, as in Console.WriteLine.
                case RuleConstants.MEMBER_ACCESS_DOT_IDENTIFIER2: // AST
                    {
                        ExprRec baseRec = (ExprRec)run.Stack[rule, 0].Data;

                        if (baseRec != null)
                        {
                            ParseSymbol baseSym = run.Stack[rule, 3];
                            SimpleName member = (SimpleName)baseSym.Data;

                            baseRec = ResolveMember(baseRec, member);

                            if (baseRec == null)
                                ReportError(run, new ParserError(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Unknown member '{0}'", member.Identifier), baseSym.Region, baseSym.RegionStart, baseSym.RegionEnd));
                        }

                        lhsSymbol.Data = baseRec;
                    }
                    break;

                #endregion

                #endregion

                // A call on a computed expression, such as a.b(1). The base at position 0 must
                // already be a method reference, built earlier by member access.
                case RuleConstants.INVOCATION_EXPRESSION:
                    {
                        ParseSymbol baseSym = run.Stack[rule, 0]; // baseRec.CodeExpression is expected to be a method reference

                        ExprRec baseRec = (ExprRec)(baseSym.Data);
                        List<ExprRec> args = (List<ExprRec>)run.Stack[rule, 1].Data;

                        // AST

                        lhsSymbol.Data = ProcessInvocation(run, baseRec, baseSym, args);
                    }
                    break;

                // A call on a plain dotted name. The name is resolved here, so Foo(1) on an
                // unqualified method becomes this.Foo(1).
                case RuleConstants.INVOCATION_EXPRESSION2:
                    {
                        ParseSymbol baseSym = run.Stack[rule, 0]; // always qualified name
                        ExprRec baseRec;

                        baseRec = ResolveName((GeneralName)(baseSym.Data));

                        // AST

                        if (baseRec != null)
                            baseRec = ProcessInvocation(run, baseRec, baseSym, (List<ExprRec>)run.Stack[rule, 1].Data);
                        else
                            ReportError(run, new ParserError("Unknown method", baseSym.Region, baseSym.RegionStart, baseSym.RegionEnd));

                        lhsSymbol.Data = baseRec;
                    }
                    break;

                #region ELEMENT_ACCESS

                // Indexing on a computed expression; ProcessElement chooses between array indexing
                // and an indexer.
                case RuleConstants.ELEMENT_ACCESS: // AST
                    {
                        ParseSymbol baseSym = run.Stack[rule, 0]; // baseRec.CodeExpression is expected to be an array index expression
                        ExprRec baseRec = (ExprRec)(baseSym.Data);

                        if (baseRec != null)
                            baseRec = ProcessElement(baseRec, (List<ExprRec>)run.Stack[rule, 1].Data);
                        else
                            ReportError(run, new ParserError("Unknown indexer", baseSym.Region, baseSym.RegionStart, baseSym.RegionEnd));

                        lhsSymbol.Data = baseRec;
                    }
                    break;

                // Indexing on a plain dotted name, resolved here first; an unresolvable name
                // reports Unknown indexer.
                case RuleConstants.ELEMENT_ACCESS2:
                    {
                        ParseSymbol baseSym = run.Stack[rule, 0]; // always qualified name
                        ExprRec baseRec;

                        baseRec = ResolveName((GeneralName)(baseSym.Data));

                        // AST

                        if (baseRec != null)
                            baseRec = ProcessElement(baseRec, (List<ExprRec>)run.Stack[rule, 1].Data);
                        else
                            ReportError(run, new ParserError("Unknown indexer", baseSym.Region, baseSym.RegionStart, baseSym.RegionEnd));

                        lhsSymbol.Data = baseRec;
                    }
                    break;

                #endregion

                // The resolution wraps a node for the current object, so member access after this
                // is resolved against the enclosing type.
                case RuleConstants.THIS_ACCESS_THIS:
                    lhsSymbol.Data = new ExprRec(new DefaultCodeCompletionObjectResolution { { new ThisCodeNode(GetResolutionContext().Object), TypeSubstitutionMap.EmptyMap }}, ThisExpression);
                    break;

                // base followed by brackets is an indexer access on the base object, so it goes
                // straight to ProcessElement.
                case RuleConstants.BASE_ACCESS_BASE:
                    {
                        ExprRec baseRec = new ExprRec(new DefaultCodeCompletionObjectResolution { { new BaseCodeNode(GetResolutionContext().Object), TypeSubstitutionMap.EmptyMap }}, BaseExpression);
                        lhsSymbol.Data = ProcessElement(baseRec, (List<ExprRec>)run.Stack[rule, 1].Data);
                    }
                    break;

                // base.member resolves the identifier at position 3 against a node for the base
                // object and uses the shared base expression as its target.
                case RuleConstants.BASE_ACCESS_BASE_DOT_IDENTIFIER:
                    {
                        ExprRec baseRec = new ExprRec(new DefaultCodeCompletionObjectResolution { { new BaseCodeNode(GetResolutionContext().Object), TypeSubstitutionMap.EmptyMap } }, BaseExpression);

                        ParseSymbol baseSym = run.Stack[rule, 3];
                        SimpleName member = (SimpleName)baseSym.Data;

                        baseRec = ResolveMember(baseRec, member);

                        if (baseRec == null)
                            ReportError(run, new ParserError(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Unknown member '{0}'", member.Identifier), baseSym.Region, baseSym.RegionStart, baseSym.RegionEnd));

                        lhsSymbol.Data = baseRec;
                    }
                    break;

                // Post-increment and post-decrement report an error at the operator symbol at
                // position 1 and yield null.
                case RuleConstants.POST_INCREMENT_EXPRESSION_PLUSPLUS:
                case RuleConstants.POST_INCREMENT_EXPRESSION_PLUSPLUS2:
                case RuleConstants.POST_DECREMENT_EXPRESSION_MINUSMINUS:
                case RuleConstants.POST_DECREMENT_EXPRESSION_MINUSMINUS2:
                    {
                        ParseSymbol baseSym = run.Stack[rule, 1];

                        ReportError(run, new ParserError("Unsupported operator", baseSym.Region, baseSym.RegionStart, baseSym.RegionEnd));
                        lhsSymbol.Data = null;
                    }
                    break;

                // new T(args). A single argument that resolves to a method and is a method
                // reference becomes a delegate creation: new EventHandler(OnClick) gives
                // CodeDelegateCreateExpression(EventHandler, this, OnClick). Anything else becomes
                // an object creation with the argument expressions. Either result carries an empty
                // resolution.
                case RuleConstants.OBJECT_CREATION_EXPRESSION_NEW: // AST
                    {
                        CodeTypeReference createType = (CodeTypeReference)run.Stack[rule, 1].Data;
                        List<ExprRec> recs = (List<ExprRec>)run.Stack[rule, 2].Data;

                        if (createType != null && recs != null)
                        {
                            ExprRec rec = null;
                            
                            // Only a one-argument call can be a delegate creation; with zero or
                            // several arguments the delegate check is skipped.
                            if (recs.Count == 1)
                            {
                                ExprRec argument = recs[0];
                                ICodeCompletionObjectResolution resolution = argument.Resolution;

                                // Count and consistency are checked before Representant is read.
                                if (resolution.IsClassificationConsistent && resolution.Count > 0 && resolution.Representant.Object.Classification == CodeCompletionClassification.Method)
                                {
                                    CodeMethodReferenceExpression methodRef;

                                    // A method name that resolved but did not yield a method
                                    // reference falls through to an ordinary object creation.
                                    if ((methodRef = argument.CodeExpression as CodeMethodReferenceExpression) != null)
                                        rec = new ExprRec(DefaultResolutions.EmptyObjectResolution, new CodeDelegateCreateExpression(createType, methodRef.TargetObject, methodRef.MethodName));
                                }
                            }

                            if (rec == null)
                                rec = new ExprRec(DefaultResolutions.EmptyObjectResolution, new CodeObjectCreateExpression(createType, GetCodeExpressions(recs)));

                            lhsSymbol.Data = rec;
                        }
                        else
                            lhsSymbol.Data = null;
                    }
                    break;

                // The positions of the type, the size list and the initializer differ among the
                // array-creation rules, so each case picks its own indexes before calling the
                // shared ProcessArrayCreation overloads.
                case RuleConstants.ARRAY_CREATION_EXPRESSION_NEW:
                    {
                        ParseSymbol dimsSym = run.Stack[rule, 2];

                        CodeTypeReference createType = (CodeTypeReference)run.Stack[rule, 3].Data;    // AST
                        List<ExprRec> dimSizes = (List<ExprRec>)dimsSym.Data;                         // AST
                        List<ExprRec> initializers = (List<ExprRec>)run.Stack[rule, 4].Data; // AST

                        lhsSymbol.Data = ProcessArrayCreation(run, createType, dimSizes, dimsSym, initializers);
                    }
                    break;

                // A form without an initializer: only the type and the size list are read.
                case RuleConstants.ARRAY_CREATION_EXPRESSION_NEW3:
                    {
                        ParseSymbol dimsSym = run.Stack[rule, 2];

                        CodeTypeReference createType = (CodeTypeReference)run.Stack[rule, 3].Data; // AST
                        List<ExprRec> dimSizes = (List<ExprRec>)dimsSym.Data;                      // AST

                        lhsSymbol.Data = ProcessArrayCreation(run, createType, dimSizes, dimsSym);
                    }
                    break;

                // The same form as the first rule, with the type at position 1 instead of 3.
                case RuleConstants.ARRAY_CREATION_EXPRESSION_NEW2:
                    {
                        ParseSymbol dimsSym = run.Stack[rule, 2];

                        CodeTypeReference createType = (CodeTypeReference)run.Stack[rule, 1].Data; // AST
                        List<ExprRec> dimSizes = (List<ExprRec>)dimsSym.Data;                      // AST
                        List<ExprRec> initializers = (List<ExprRec>)run.Stack[rule, 3].Data;       // AST

                        lhsSymbol.Data = ProcessArrayCreation(run, createType, dimSizes, dimsSym, initializers);
                    }
                    break;

                case RuleConstants.ARRAY_CREATION_EXPRESSION_NEW4:
                    {
                        ParseSymbol dimsSym = run.Stack[rule, 2];

                        CodeTypeReference createType = (CodeTypeReference)run.Stack[rule, 1].Data; // AST
                        List<ExprRec> dimSizes = (List<ExprRec>)dimsSym.Data;                      // AST

                        lhsSymbol.Data = ProcessArrayCreation(run, createType, dimSizes, dimsSym);
                    }
                    break;

                // A form with only an initializer list. The three-argument overload passes an
                // empty size list and no size symbol.
                case RuleConstants.ARRAY_CREATION_EXPRESSION_NEW5:
                    {
                        CodeTypeReference createType = (CodeTypeReference)run.Stack[rule, 2].Data;          // AST
                        List<ExprRec> initializers = (List<ExprRec>)run.Stack[rule, 3].Data; // AST

                        lhsSymbol.Data = ProcessArrayCreation(run, createType, initializers);
                    }
                    break;

                // The type at position 2 becomes a CodeTypeOfExpression; the value is typed as
                // System.Type.
                case RuleConstants.TYPEOF_EXPRESSION_TYPEOF_LPARAN_RPARAN: // AST
                    {
                        ParseSymbol baseSym = run.Stack[rule, 2];

                        if (baseSym.Data != null)
                            lhsSymbol.Data = new ExprRec(GetValueResolution(SystemTypeObject), new CodeTypeOfExpression((CodeTypeReference)baseSym.Data));
                        else
                            lhsSymbol.Data = null;
                    }
                    break;

                case RuleConstants.TYPEOF_EXPRESSION_TYPEOF_LPARAN_RPARAN2: // void type.  AST
                    // typeof(void) is represented by System.Void.
                    lhsSymbol.Data = new ExprRec(GetValueResolution(SystemTypeObject), new CodeTypeOfExpression(typeof(void)));
                    break;

                // A typeof whose argument failed to parse yields null without another error.
                case RuleConstants.TYPEOF_EXPRESSION_TYPEOF_LPARAN_ERROR_RPARAN:
                    lhsSymbol.Data = null;
                    break;

                // Here the argument arrives as a name, not a type reference, so it is converted
                // through OnTypeReferenceTypeName first.
                case RuleConstants.TYPEOF_EXPRESSION_TYPEOF_LPARAN_PSEUDO_TYPEOF_RPARAN: // AST
                    {
                        ParseSymbol baseSym = run.Stack[rule, 3];

                        if (baseSym.Data != null)
                            lhsSymbol.Data = new ExprRec(GetValueResolution(SystemTypeObject), new CodeTypeOfExpression((CodeTypeReference)OnTypeReferenceTypeName(baseSym.Data)));
                        else
                            lhsSymbol.Data = null;
                    }
                    break;

                #region UNARY

                // An int literal is negated in place, so -5 remains a single primitive holding -5.
                // Anything else becomes 0 - operand: -x gives (0 - x) and -2.5 gives (0 - 2.5).
                // The operand's resolution is kept.
                case RuleConstants.UNARY_EXPRESSION_MINUS:
                    {
                        ParseSymbol baseSym = run.Stack[rule, 1];
                        ExprRec rec = (ExprRec)baseSym.Data;

                        if (rec != null)
                        {
                            CodePrimitiveExpression literal = rec.CodeExpression as CodePrimitiveExpression;

                            if (literal != null && literal.Value is int)
                                literal.Value = -(int)literal.Value;
                            else
                                rec.CodeExpression = new CodeBinaryOperatorExpression(new CodePrimitiveExpression(0), CodeBinaryOperatorType.Subtract, rec.CodeExpression);
                        }

                        lhsSymbol.Data = rec;
                    }
                    break;

                // Unary plus adds no node; the operand is passed on.
                case RuleConstants.UNARY_EXPRESSION_PLUS:
                    lhsSymbol.Data = run.Stack[rule, 1].Data;
                    break;

                // A bare name used as an expression is resolved here. Failure reports Unknown
                // member and yields null.
                case RuleConstants.UNARY_EXPRESSION2:
                    {
                        ParseSymbol baseSym = run.Stack[rule, 0];

                        ExprRec baseRec = ResolveName((GeneralName)(baseSym.Data));

                        // AST

                        if (baseRec == null)
                            ReportError(run, new ParserError("Unknown member", baseSym.Region, baseSym.RegionStart, baseSym.RegionEnd));

                        lhsSymbol.Data = baseRec;
                    }
                    break;

                // !x is written as x == false, using ValueEquality.
                case RuleConstants.UNARY_EXPRESSION_EXCLAM:
                    {
                        ParseSymbol baseSym = run.Stack[rule, 1];

                        ExprRec baseRec = (ExprRec)baseSym.Data;

                        if (baseRec != null)
                            baseRec.CodeExpression = new CodeBinaryOperatorExpression(baseRec.CodeExpression, CodeBinaryOperatorType.ValueEquality, new CodePrimitiveExpression(false));

                        lhsSymbol.Data = baseRec;
                    }
                    break;

                // These operators report an error at the symbol at position 0 and yield null.
                case RuleConstants.UNARY_EXPRESSION_TILDE:
                case RuleConstants.PRE_INCREMENT_EXPRESSION_PLUSPLUS:
                case RuleConstants.PRE_DECREMENT_EXPRESSION_MINUSMINUS:
                    {
                        ParseSymbol baseSym = run.Stack[rule, 0];

                        ReportError(run, new ParserError("Unsupported operator", baseSym.Region, baseSym.RegionStart, baseSym.RegionEnd));
                        lhsSymbol.Data = null;
                    }
                    break;

                case RuleConstants.UNSAFE_UNARY_EXPRESSION_AMP:
                case RuleConstants.SIZEOF_EXPRESSION_SIZEOF_LPARAN_RPARAN:
                case RuleConstants.EXTERNAL_PRIMARY_EXPRESSION_EXTERNAL_PRIMARY_EXPR:
                case RuleConstants.EXPAND_VAR_EXPRESSION_EXPAND_VAR:
                    {
                        ParseSymbol baseSym = run.Stack[rule, 0];

                        ReportError(run, new ParserError("Unsupported operator", baseSym.Region, baseSym.RegionStart, baseSym.RegionEnd));
                        lhsSymbol.Data = null;
                    }
                    break;

                #endregion

                // checked and unchecked expressions are reported and yield null, dropping any
                // enclosing node.
                case RuleConstants.CHECKED_EXPRESSION_CHECKED:
                case RuleConstants.UNCHECKED_EXPRESSION_UNCHECKED:
                    {
                        ParseSymbol baseSym = run.Stack[rule, 0];

                        ReportError(run, new ParserError("Unsupported operator", baseSym.Region, baseSym.RegionStart, baseSym.RegionEnd));
                        lhsSymbol.Data = null;
                    }
                    break;

                #region CAST_EXPRESSION

                // (T)expr wraps the operand's expression in a cast to the type at position 0. A
                // null type leaves the operand unwrapped.
                case RuleConstants.CAST_EXPRESSION: // AST
                    {
                        ParseSymbol typeSym = run.Stack[rule, 0];
                        ParseSymbol baseSym = run.Stack[rule, 1];

                        ExprRec rec = (ExprRec)baseSym.Data;

                        if (rec != null && typeSym.Data != null)
                            rec.CodeExpression = new CodeCastExpression((CodeTypeReference)typeSym.Data, rec.CodeExpression);

                        lhsSymbol.Data = rec;
                    }
                    break;

                // These reductions need no action here and keep whatever value the base action
                // stored.
                case RuleConstants.CAST_TYPE_PSEUDO_CAST_RPARAN: // AST
                case RuleConstants.CAST_TYPE_PSEUDO_CAST_RPARAN2: // AST
                case RuleConstants.CAST_TYPE_PSEUDO_CAST_RPARAN3: // AST
                case RuleConstants.CAST_TYPE_PSEUDO_CAST_RPARAN4: // AST
                    break;

                case RuleConstants.UNSAFE_CAST_TYPE1: // AST
                case RuleConstants.UNSAFE_CAST_TYPE2: // AST
                    break;

                case RuleConstants.CAST_TEST_PARENTHESIS_LPARAN:
                    break;

                #endregion

                #region Multiplicative expressions

                // Each binary operator goes through ProcessOperator, which yields null if either
                // side failed.
                case RuleConstants.MULTIPLICATIVE_EXPRESSION_DIV: // AST
                    lhsSymbol.Data = ProcessOperator((ExprRec)run.Stack[rule, 0].Data, CodeBinaryOperatorType.Divide, (ExprRec)run.Stack[rule, 2].Data);
                    break;

                case RuleConstants.MULTIPLICATIVE_EXPRESSION_PERCENT: // AST
                    lhsSymbol.Data = ProcessOperator((ExprRec)run.Stack[rule, 0].Data, CodeBinaryOperatorType.Modulus, (ExprRec)run.Stack[rule, 2].Data);
                    break;

                case RuleConstants.MULTIPLICATIVE_EXPRESSION_TIMES: // AST
                    lhsSymbol.Data = ProcessOperator((ExprRec)run.Stack[rule, 0].Data, CodeBinaryOperatorType.Multiply, (ExprRec)run.Stack[rule, 2].Data);
                    break;

                #endregion

                #region Additive expressions

                // The operands are at positions 0 and 2, with the operator token in between.
                case RuleConstants.ADDITIVE_EXPRESSION_MINUS: // AST
                    lhsSymbol.Data = ProcessOperator((ExprRec)run.Stack[rule, 0].Data, CodeBinaryOperatorType.Subtract, (ExprRec)run.Stack[rule, 2].Data);
                    break;

                case RuleConstants.ADDITIVE_EXPRESSION_PLUS: // AST
                    lhsSymbol.Data = ProcessOperator((ExprRec)run.Stack[rule, 0].Data, CodeBinaryOperatorType.Add, (ExprRec)run.Stack[rule, 2].Data);
                    break;

                #endregion

                #region SHIFT_EXPRESSION

                // Shift operators report an error at the operator and yield null.
                case RuleConstants.SHIFT_EXPRESSION_LTLT:
                case RuleConstants.SHIFT_EXPRESSION_GTGT:
                    {
                        ParseSymbol baseSym = run.Stack[rule, 1];

                        ReportError(run, new ParserError("Unsupported operator", baseSym.Region, baseSym.RegionStart, baseSym.RegionEnd));
                        lhsSymbol.Data = null;
                    }
                    break;

                #endregion

                #region Relational expressions

                // Relational comparisons map one-to-one onto CodeDom comparison operators.
                case RuleConstants.RELATIONAL_EXPRESSION_GT: // AST
                    lhsSymbol.Data = ProcessOperator((ExprRec)run.Stack[rule, 0].Data, CodeBinaryOperatorType.GreaterThan, (ExprRec)run.Stack[rule, 2].Data);
                    break;

                case RuleConstants.RELATIONAL_EXPRESSION_GTEQ: // AST
                    lhsSymbol.Data = ProcessOperator((ExprRec)run.Stack[rule, 0].Data, CodeBinaryOperatorType.GreaterThanOrEqual, (ExprRec)run.Stack[rule, 2].Data);
                    break;

                case RuleConstants.RELATIONAL_EXPRESSION_LT: // AST
                    lhsSymbol.Data = ProcessOperator((ExprRec)run.Stack[rule, 0].Data, CodeBinaryOperatorType.LessThan, (ExprRec)run.Stack[rule, 2].Data);
                    break;

                case RuleConstants.RELATIONAL_EXPRESSION_LTEQ: // AST
                    lhsSymbol.Data = ProcessOperator((ExprRec)run.Stack[rule, 0].Data, CodeBinaryOperatorType.LessThanOrEqual, (ExprRec)run.Stack[rule, 2].Data);
                    break;

                // is and as report an error at the operator and yield null.
                case RuleConstants.RELATIONAL_EXPRESSION_IS:
                case RuleConstants.RELATIONAL_EXPRESSION_AS:
                    {
                        ParseSymbol baseSym = run.Stack[rule, 1];

                        ReportError(run, new ParserError("Unsupported operator", baseSym.Region, baseSym.RegionStart, baseSym.RegionEnd));
                        lhsSymbol.Data = null;
                    }
                    break;

                #endregion

                #region Conditional and/or expressions

                // && and || map to BooleanAnd and BooleanOr.
                case RuleConstants.CONDITIONAL_AND_EXPRESSION_AMPAMP: // AST
                    lhsSymbol.Data = ProcessOperator((ExprRec)run.Stack[rule, 0].Data, CodeBinaryOperatorType.BooleanAnd, (ExprRec)run.Stack[rule, 2].Data);
                    break;

                case RuleConstants.CONDITIONAL_OR_EXPRESSION_PIPEPIPE: // AST
                    lhsSymbol.Data = ProcessOperator((ExprRec)run.Stack[rule, 0].Data, CodeBinaryOperatorType.BooleanOr, (ExprRec)run.Stack[rule, 2].Data);
                    break;

                #endregion

                #region Equality expressions

                // C# == and != map to IdentityEquality and IdentityInequality; ValueEquality
                // appears only in the rewrite of !.
                case RuleConstants.EQUALITY_EXPRESSION_EQEQ: // AST
                    lhsSymbol.Data = ProcessOperator((ExprRec)run.Stack[rule, 0].Data, CodeBinaryOperatorType.IdentityEquality, (ExprRec)run.Stack[rule, 2].Data);
                    break;

                case RuleConstants.EQUALITY_EXPRESSION_EXCLAMEQ: // AST
                    lhsSymbol.Data = ProcessOperator((ExprRec)run.Stack[rule, 0].Data, CodeBinaryOperatorType.IdentityInequality, (ExprRec)run.Stack[rule, 2].Data);
                    break;

                #endregion

                #region Logical bitwise expressions

                // & and | map to the bitwise operators, and ^ is reported as unsupported.
                case RuleConstants.AND_EXPRESSION_AMP: // AST
                    lhsSymbol.Data = ProcessOperator((ExprRec)run.Stack[rule, 0].Data, CodeBinaryOperatorType.BitwiseAnd, (ExprRec)run.Stack[rule, 2].Data);
                    break;

                case RuleConstants.EXCLUSIVE_OR_EXPRESSION_CARET:
                    {
                        ParseSymbol baseSym = run.Stack[rule, 1];

                        ReportError(run, new ParserError("Unsupported operator", baseSym.Region, baseSym.RegionStart, baseSym.RegionEnd));
                        lhsSymbol.Data = null;
                    }
                    break;

                case RuleConstants.INCLUSIVE_OR_EXPRESSION_PIPE: // AST
                    lhsSymbol.Data = ProcessOperator((ExprRec)run.Stack[rule, 0].Data, CodeBinaryOperatorType.BitwiseOr, (ExprRec)run.Stack[rule, 2].Data);
                    break;

                #endregion

                // The conditional operator reports an error at the question mark and yields null.
                case RuleConstants.CONDITIONAL_EXPRESSION_QUESTION_COLON:
                    {
                        ParseSymbol baseSym = run.Stack[rule, 1];

                        ReportError(run, new ParserError("Unsupported operator", baseSym.Region, baseSym.RegionStart, baseSym.RegionEnd));
                        lhsSymbol.Data = null;
                    }
                    break;

                // The value of the operator symbol at position 1 decides the form. A
                // CodeBinaryOperatorType, from =, gives a binary Assign node; the Type object
                // typeof(CodeAttachEventExpression), from +=, marks an event attachment. Any other
                // operator value yields null.
                case RuleConstants.ASSIGNMENT: // AST
                    {
                        object op = run.Stack[rule, 1].Data;

                        if (op is CodeBinaryOperatorType)
                        {
                            lhsSymbol.Data = ProcessOperator((ExprRec)run.Stack[rule, 0].Data, (CodeBinaryOperatorType)op, (ExprRec)run.Stack[rule, 2].Data);
                        }
                        else if (op == typeof(CodeAttachEventExpression))
                        {
                            CodeEventReferenceExpression eventRef;

                            ExprRec leftRec = (ExprRec)run.Stack[rule, 0].Data;
                            ExprRec rightRec = (ExprRec)run.Stack[rule, 2].Data;

                            // The left side must have resolved to an event reference, so += on a
                            // field or a local yields null.
                            if (leftRec != null && rightRec != null && (eventRef = leftRec.CodeExpression as CodeEventReferenceExpression) != null)
                                lhsSymbol.Data = new ExprRec(DefaultResolutions.EmptyObjectResolution, new CodeAttachEventExpression(eventRef.TargetObject, eventRef.EventName, rightRec.CodeExpression));
                            else
                                lhsSymbol.Data = null;
                        }
                        else
                            lhsSymbol.Data = null;
                    }
                    break;

                // = is carried as an operator value so that ASSIGNMENT can reuse ProcessOperator.
                case RuleConstants.ASSIGNMENT_OPERATOR_EQ:
                    lhsSymbol.Data = CodeBinaryOperatorType.Assign;
                    break;

                // += is carried as a Type object used only as a marker; no instance is created
                // here.
                case RuleConstants.ASSIGNMENT_OPERATOR_PLUSEQ:
                    lhsSymbol.Data = typeof(CodeAttachEventExpression);
                    break;

                #region Statements

                #region Unsupported statements/expressions

                // These statements report an error at their keyword and yield null, so they
                // disappear from the enclosing statement list.
                case RuleConstants.EMBEDDED_STATEMENT_NO_BLOCK_FOREACH_LPARAN_IN_RPARAN:
                case RuleConstants.EMBEDDED_STATEMENT_NO_BLOCK_LOCK_LPARAN_RPARAN:
                case RuleConstants.SWITCH_STATEMENT_SWITCH_LPARAN_RPARAN:
                case RuleConstants.DO_STATEMENT_DO_WHILE_LPARAN_RPARAN_SEMI:
                case RuleConstants.CHECKED_STATEMENT_CHECKED:
                case RuleConstants.UNCHECKED_STATEMENT_UNCHECKED:
                    {
                        ParseSymbol baseSym = run.Stack[rule, 0];

                        ReportError(run, new ParserError("Statement not supported", baseSym.Region, baseSym.RegionStart, baseSym.RegionEnd));
                        lhsSymbol.Data = null;
                    }
                    break;

                // The error region spans from the goto keyword to the case or default symbol after
                // it.
                case RuleConstants.GOTO_STATEMENT_GOTO_CASE_SEMI:
                case RuleConstants.GOTO_STATEMENT_GOTO_DEFAULT_SEMI:
                    {
                        ParseSymbol caseDefSym = run.Stack[rule, 0];
                        ParseSymbol baseSym = run.Stack[rule, 1];

                        ReportError(run, new ParserError("Statement not supported", new MELMEREN.Parser.ParseRegion(caseDefSym.Region.Start, baseSym.Region.End), caseDefSym.RegionStart, baseSym.RegionEnd));
                        lhsSymbol.Data = null;
                    }
                    break;

                #endregion

                // Condition at position 3 and body at position 5; PutStatements accepts a single
                // statement or a block's list. A failed condition drops the whole if statement,
                // body included.
                case RuleConstants.EMBEDDED_STATEMENT_NO_BLOCK_IF_LPARAN_RPARAN:
                    {
                        ExprRec rec = (ExprRec)run.Stack[rule, 3].Data;
                        object trueStmts = run.Stack[rule, 5].Data;

                        if (rec != null)
                        {
                            CodeConditionStatement condStmt = new CodeConditionStatement(rec.CodeExpression, new CodeStatement[0]);
                            PutStatements(condStmt.TrueStatements, trueStmts);

                            lhsSymbol.Data = condStmt;
                        }
                        else
                            lhsSymbol.Data = null;
                    }
                    break;

                // As for a plain if, with the else body at position 8 going into FalseStatements.
                case RuleConstants.EMBEDDED_STATEMENT_NO_BLOCK_IF_LPARAN_RPARAN_ELSE:
                    {
                        ExprRec rec = (ExprRec)run.Stack[rule, 3].Data;
                        object trueStmts = run.Stack[rule, 5].Data;
                        object falseStmts = run.Stack[rule, 8].Data;

                        if (rec != null)
                        {
                            CodeConditionStatement condStmt = new CodeConditionStatement(rec.CodeExpression, new CodeStatement[0]);
                            PutStatements(condStmt.TrueStatements, trueStmts);
                            PutStatements(condStmt.FalseStatements, falseStmts);

                            lhsSymbol.Data = condStmt;
                        }
                        else
                            lhsSymbol.Data = null;
                    }
                    break;

                // CodeDom has no while statement, so the loop becomes an iteration statement with
                // only its test expression set.
                case RuleConstants.EMBEDDED_STATEMENT_NO_BLOCK_WHILE_LPARAN_RPARAN:
                    {
                        ExprRec rec = (ExprRec)run.Stack[rule, 3].Data;
                        object stmts = run.Stack[rule, 5].Data;

                        if (rec != null)
                        {
                            CodeIterationStatement iterStmt = new CodeIterationStatement();
                            iterStmt.TestExpression = rec.CodeExpression;
                            PutStatements(iterStmt.Statements, stmts);

                            lhsSymbol.Data = iterStmt;
                        }
                        else
                            lhsSymbol.Data = null;
                    }
                    break;

                // Init at position 4, condition at 6, iterator at 8 and body at 10. Empty parts
                // arrive as null and leave the matching property unset. Unlike if and while, a for
                // loop is built even when its parts are missing.
                case RuleConstants.EMBEDDED_STATEMENT_NO_BLOCK_FOR_LPARAN_SEMI_SEMI_RPARAN:
                    {
                        CodeStatement initStmt = (CodeStatement)run.Stack[rule, 4].Data;
                        CodeExpression testedExpression = (CodeExpression)run.Stack[rule, 6].Data;
                        CodeStatement incrStmt = (CodeStatement)run.Stack[rule, 8].Data;
                        object stmts = run.Stack[rule, 10].Data;

                        CodeIterationStatement iterStmt = new CodeIterationStatement();

                        if (testedExpression != null)
                            iterStmt.TestExpression = testedExpression;
                        if (initStmt != null)
                            iterStmt.InitStatement = initStmt;
                        if (incrStmt != null)
                            iterStmt.IncrementStatement = incrStmt;

                        PutStatements(iterStmt.Statements, stmts);

                        lhsSymbol.Data = iterStmt;
                    }
                    break;

                // The initializer may be one statement or a list from a declaration with several
                // declarators, such as int i = 0, j = 0. CodeDom holds a single init statement, so
                // more than one reports an error, one is unwrapped, and an empty list gives null.
                case RuleConstants.FOR_INITIALIZER2:
                    {
                        ParseSymbol baseSym = run.Stack[rule, 0];
                        object expr = baseSym.Data;

                        CodeStatement stmt = expr as CodeStatement; // AST

                        if (stmt == null && expr != null)
                        {
                            List<CodeStatement> list = (List<CodeStatement>)expr;

                            if (list.Count > 1)
                            {
                                ReportError(run, new ParserError("Multiple initializers not supported", baseSym.Region, baseSym.RegionStart, baseSym.RegionEnd));
                                stmt = null;
                            }
                            else
                                stmt = list.Count == 1 ? list[0] : null;
                        }

                        lhsSymbol.Data = stmt;
                    }
                    break;

                case RuleConstants.FOR_INITIALIZER3:
                    lhsSymbol.Data = null;
                    break;

                case RuleConstants.FOR_CONDITION2:
                    lhsSymbol.Data = null;
                    break;

                case RuleConstants.FOR_ITERATOR2:
                    lhsSymbol.Data = null;
                    break;

                // CodeDom keeps assignment and event attachment as statements. A top-level a = b
                // becomes a CodeAssignStatement, a += handler becomes a CodeAttachEventStatement,
                // and any other expression is wrapped in a CodeExpressionStatement. Only the
                // outermost node is examined, so an assignment nested inside a call stays a binary
                // expression.
                case RuleConstants.EXPRESSION_STATEMENT_SEMI:
                    {
                        ExprRec rec = (ExprRec)run.Stack[rule, 0].Data;

                        if (rec != null)
                        {
                            CodeBinaryOperatorExpression binaryOp = rec.CodeExpression as CodeBinaryOperatorExpression;

                            if (binaryOp != null && binaryOp.Operator == CodeBinaryOperatorType.Assign)
                                lhsSymbol.Data = new CodeAssignStatement(binaryOp.Left, binaryOp.Right);
                            else
                            {
                                CodeAttachEventExpression attach = rec.CodeExpression as CodeAttachEventExpression;

                                if (attach != null)
                                    lhsSymbol.Data = new CodeAttachEventStatement(attach.TargetObject, attach.EventName, attach.Listener);
                                else
                                    lhsSymbol.Data = new CodeExpressionStatement(rec.CodeExpression);
                            }
                        }
                        else
                            lhsSymbol.Data = null;
                    }
                    break;

                // break and continue report an error and yield null.
                case RuleConstants.BREAK_STATEMENT_BREAK_SEMI:
                case RuleConstants.CONTINUE_STATEMENT_CONTINUE_SEMI:
                    {
                        ParseSymbol baseSym = run.Stack[rule, 0];

                        ReportError(run, new ParserError("Statement not supported", baseSym.Region, baseSym.RegionStart, baseSym.RegionEnd));
                        lhsSymbol.Data = null;
                    }
                    break;

                // The label identifier at position 1 becomes the goto target.
                case RuleConstants.GOTO_STATEMENT_GOTO_IDENTIFIER_SEMI: lhsSymbol.Data = new CodeGotoStatement((string)run.Stack[rule, 1].Data);
                    break;

                // The returned expression is at position 1. If it failed, the whole return
                // statement is dropped rather than turned into a plain return.
                case RuleConstants.RETURN_STATEMENT_RETURN_SEMI:
                    {
                        ExprRec returnRec = (ExprRec)run.Stack[rule, 1].Data;

                        if (returnRec != null)
                            lhsSymbol.Data = new CodeMethodReturnStatement(returnRec.CodeExpression);
                        else
                            lhsSymbol.Data = null;
                    }
                    break;

                // A return with no value.
                case RuleConstants.RETURN_STATEMENT_RETURN_SEMI2:
                    lhsSymbol.Data = new CodeMethodReturnStatement();
                    break;

                case RuleConstants.THROW_STATEMENT_THROW_SEMI:
                    {
                        ExprRec rec = (ExprRec)run.Stack[rule, 1].Data;

                        if (rec != null)
                            lhsSymbol.Data = new CodeThrowExceptionStatement(rec.CodeExpression);
                        else
                            lhsSymbol.Data = null;
                    }
                    break;

                // throw with no operand becomes a throw statement without an exception expression.
                case RuleConstants.THROW_STATEMENT_THROW_SEMI2:
                    lhsSymbol.Data = new CodeThrowExceptionStatement();
                    break;

                // The try block is at position 2 and the catch clauses at 3; a null clause list
                // leaves the statement without catches.
                case RuleConstants.TRY_STATEMENT_TRY:
                    {
                        object tryStmts = run.Stack[rule, 2].Data;
                        List<CodeCatchClause> catchClauses = (List<CodeCatchClause>)run.Stack[rule, 3].Data;
                        CodeTryCatchFinallyStatement tStmt = new CodeTryCatchFinallyStatement();

                        PutStatements(tStmt.TryStatements, tryStmts);

                        if (catchClauses != null)
                            tStmt.CatchClauses.AddRange(catchClauses.ToArray());

                        lhsSymbol.Data = tStmt;
                    }
                    break;

                // try with a finally block and no catches; the finally statements are at position
                // 3.
                case RuleConstants.TRY_STATEMENT_TRY2:
                    {
                        object tryStmts = run.Stack[rule, 2].Data;
                        object finallyStmts = run.Stack[rule, 3].Data;
                        CodeTryCatchFinallyStatement tStmt = new CodeTryCatchFinallyStatement();

                        PutStatements(tStmt.TryStatements, tryStmts);
                        PutStatements(tStmt.FinallyStatements, finallyStmts);

                        lhsSymbol.Data = tStmt;
                    }
                    break;

                // try with catches at position 3 and finally at position 4.
                case RuleConstants.TRY_STATEMENT_TRY3:
                    {
                        object tryStmts = run.Stack[rule, 2].Data;
                        List<CodeCatchClause> catchClauses = (List<CodeCatchClause>)run.Stack[rule, 3].Data;
                        object finallyStmts = run.Stack[rule, 4].Data;
                        CodeTryCatchFinallyStatement tStmt = new CodeTryCatchFinallyStatement();

                        PutStatements(tStmt.TryStatements, tryStmts);

                        if (catchClauses != null)
                            tStmt.CatchClauses.AddRange(catchClauses.ToArray());

                        PutStatements(tStmt.FinallyStatements, finallyStmts);

                        lhsSymbol.Data = tStmt;
                    }
                    break;

                // Appends the next clause to the list built so far, in place. A null clause is
                // skipped rather than spoiling the list, so one bad catch does not drop the
                // others.
                case RuleConstants.CATCH_CLAUSES:
                case RuleConstants.SPECIFIC_CATCH_CLAUSES2:
                    {
                        List<CodeCatchClause> clauses = (List<CodeCatchClause>)run.Stack[rule, 0].Data;

                        if (clauses != null)
                        {
                            CodeCatchClause clause = (CodeCatchClause)run.Stack[rule, 1].Data;

                            if (clause != null)
                                clauses.Add(clause);
                        }

                        lhsSymbol.Data = clauses;
                    }
                    break;

                // Starts the clause list with the first clause; a failed first clause gives null.
                case RuleConstants.CATCH_CLAUSES3: //AST
                case RuleConstants.SPECIFIC_CATCH_CLAUSES:
                    {
                        CodeCatchClause clause = (CodeCatchClause)run.Stack[rule, 0].Data;

                        if (clause != null)
                        {
                            List<CodeCatchClause> clauses = new List<CodeCatchClause>();
                            clauses.Add(clause);

                            lhsSymbol.Data = clauses;
                        }
                        else
                            lhsSymbol.Data = null;
                    }
                    break;

                // The specifier at position 4 has already produced the clause; the block at
                // position 6 fills its statements.
                case RuleConstants.SPECIFIC_CATCH_CLAUSE_CATCH_LPARAN_RPARAN: // AST
                    {
                        CodeCatchClause clause = (CodeCatchClause)run.Stack[rule, 4].Data;
                        
                        if (clause != null)
                        {
                            object stmts = run.Stack[rule, 6].Data;
                            PutStatements(clause.Statements, stmts);
                        }

                        lhsSymbol.Data = clause;
                    }
                    break;

                // catch without a type gives a CodeCatchClause with its default settings.
                case RuleConstants.GENERAL_CATCH_CLAUSE_CATCH: // AST
                    {
                        object stmts = run.Stack[rule, 2].Data;
                        CodeCatchClause clause = new CodeCatchClause();
                        PutStatements(clause.Statements, stmts);

                        lhsSymbol.Data = clause;
                    }
                    break;

                // finally passes its block's statement value on, for the try reductions to place.
                case RuleConstants.FINALLY_CLAUSE_FINALLY:
                    lhsSymbol.Data = run.Stack[rule, 2].Data;
                    break;

                // The exception type is at position 0 and the variable name at position 1; either
                // being null drops the clause.
                case RuleConstants.SPECIFIC_CATCH_CLAUSE_SPECIFIER: // AST
                    {
                        CodeTypeReference typeRef = (CodeTypeReference)run.Stack[rule, 0].Data;
                        string localName = (string)run.Stack[rule, 1].Data;

                        if (typeRef != null && localName != null)
                            lhsSymbol.Data = new CodeCatchClause(localName, typeRef);
                        else
                            lhsSymbol.Data = null;
                    }
                    break;

                // catch (T) without a variable gets an empty local name.
                case RuleConstants.SPECIFIC_CATCH_CLAUSE_SPECIFIER2: // AST
                    {
                        CodeTypeReference typeRef = (CodeTypeReference)run.Stack[rule, 0].Data;

                        if (typeRef != null)
                            lhsSymbol.Data = new CodeCatchClause(string.Empty, typeRef);
                        else
                            lhsSymbol.Data = null;
                    }
                    break;

                case RuleConstants.SPECIFIC_CATCH_CLAUSE_SPECIFIER_ERROR:
                    lhsSymbol.Data = null;
                    break;

                case RuleConstants.DECLARATION_STATEMENT: // AST
                case RuleConstants.DECLARATION_STATEMENT2:
                    lhsSymbol.Data = run.Stack[rule, 0].Data;
                    break;

                // The declarators at position 1 already carry the statements; the type in front of
                // them was read by each declarator.
                case RuleConstants.LOCAL_VARIABLE_DECLARATION:
                    lhsSymbol.Data = run.Stack[rule, 1].Data;
                    break;

                // int a = 1, b; yields a list of two declaration statements, in source order.
                case RuleConstants.LOCAL_VARIABLE_DECLARATORS_COMMA:
                    lhsSymbol.Data = JoinStatements(run.Stack[rule, 0].Data, run.Stack[rule, 2].Data);
                    break;

                // Finds the declared type on the stack: directly before the first declarator, or
                // three places back for later ones, where a comma and the earlier declarators
                // stand between. Example: in int a, b the reduction of b sees the comma at -1, the
                // declarators for a at -2 and int at -3. A repeated name is not registered and
                // gives no statement.
                case RuleConstants.LOCAL_VARIABLE_DECLARATOR:
                case RuleConstants.LOCAL_VARIABLE_DECLARATOR_ERROR:
                    {
                        CodeTypeReference typeRef = run.Stack[rule, -1].Data as CodeTypeReference;

                        if (typeRef == null)
                            typeRef = run.Stack[rule, -3].Data as CodeTypeReference;

                        if (typeRef != null)
                        {
                            string varName = (string)run.Stack[rule, 0].Data;

                            if (AddLocalVariableEntry(ToTypeLiteral(typeRef), varName))
                                lhsSymbol.Data = new CodeVariableDeclarationStatement(typeRef, varName);
                            else
                                lhsSymbol.Data = null;
                        }
                        else
                            lhsSymbol.Data = null;
                    }
                    break;

                // The initializer at position 2 is reduced before this rule, so it was resolved
                // before the new local is registered. The local is registered even when its
                // initializer failed; only the statement is dropped.
                case RuleConstants.LOCAL_VARIABLE_DECLARATOR_EQ: // AST
                    {
                        CodeTypeReference typeRef = run.Stack[rule, -1].Data as CodeTypeReference;

                        if (typeRef == null)
                            typeRef = run.Stack[rule, -3].Data as CodeTypeReference;

                        if (typeRef != null)
                        {
                            string varName = (string)run.Stack[rule, 0].Data;
                            ExprRec rec = (ExprRec)run.Stack[rule, 2].Data;

                            if (AddLocalVariableEntry(ToTypeLiteral(typeRef), varName) && rec != null)
                                lhsSymbol.Data = new CodeVariableDeclarationStatement(typeRef, (string)run.Stack[rule, 0].Data, rec.CodeExpression);
                            else
                                lhsSymbol.Data = null;
                        }
                        else
                            lhsSymbol.Data = null;
                    }
                    break;

                case RuleConstants.LOCAL_VARIABLE_DECLARATOR_ERROR2:
                    lhsSymbol.Data = null;
                    break;

                // A block's statements sit at position 3 and are passed on as they are.
                case RuleConstants.BLOCK_STATEMENT_LBRACE_RBRACE:
                    lhsSymbol.Data = run.Stack[rule, 3].Data;
                    break;

                // An empty block gets a fresh empty list, not a shared one, because JoinStatements
                // may append to it.
                case RuleConstants.BLOCK_STATEMENT_LBRACE_RBRACE2:
                    lhsSymbol.Data = new List<CodeStatement>();
                    break;

                case RuleConstants.BLOCK_LBRACE_RBRACE:
                    lhsSymbol.Data = run.Stack[rule, 3].Data;
                    break;

                case RuleConstants.BLOCK_LBRACE_RBRACE2:
                case RuleConstants.ROUTINE_BODY_LBRACE_RBRACE2:
                case RuleConstants.STATEMENT_LIST_SEPARATED2:
                    lhsSymbol.Data = new List<CodeStatement>();
                    break;

                // A statement list that hit an error restarts as an empty list, so the statements
                // after the error still join up.
                case RuleConstants.STATEMENT_LIST_RECOVERED_ERROR:
                    lhsSymbol.Data = new List<CodeStatement>();
                    break;

                case RuleConstants.STATEMENT_LIST_RECOVERED_ERROR2:
                    lhsSymbol.Data = run.Stack[rule, 0].Data;
                    break;

                // Adds the next statement to the list built so far through JoinStatements.
                case RuleConstants.STATEMENT_LIST_RECOVERED2:
                    lhsSymbol.Data = JoinStatements(run.Stack[rule, 0].Data, run.Stack[rule, 1].Data);
                    break;

                #endregion

                #region Type parameters

                // The brackets only group; the value is the parameter list at position 1.
                case RuleConstants.TYPE_PARAMETER_LIST_LT_GT:
                case RuleConstants.TYPE_PARAMETER_LIST_LT_GT_BEFORE_GT:
                case RuleConstants.TYPE_PARAMETER_LIST_LT_GT_BEFORE_GTEQ:
                    lhsSymbol.Data = run.Stack[rule, 1].Data;
                    break;

                // Collects the parameter symbols, not their names; the headers read each symbol's
                // Data as the name. The first name is at position 1 and later ones at position 3.
                case RuleConstants.TYPE_PARAMETERS:
                    {
                        List<ParseSymbol> symList = new List<ParseSymbol>();
                        symList.Add(run.Stack[rule, 1]);
                        lhsSymbol.Data = symList;
                    }
                    break;

                // Appends in place to the list from position 0.
                case RuleConstants.TYPE_PARAMETERS_COMMA:
                    {
                        List<ParseSymbol> symList = (List<ParseSymbol>)run.Stack[rule, 0].Data;
                        symList.Add(run.Stack[rule, 3]);
                        lhsSymbol.Data = symList;
                    }
                    break;

                // For where T : ..., finds T among the type parameters of the current type or
                // method. Data is set only when a match exists, so the constraint reductions
                // below, which read it two places back, skip when it is not a CodeTypeParameter.
                case RuleConstants.TYPE_PARAMETER_CONSTRAINTS_NAME:
                    {
                        String param = (String)run.Stack[rule, 0].Data;

                        foreach (CodeTypeParameter typeParameter in currentContext.TypeParameterCollection)
                        {
                            if (typeParameter.Name == param)
                            {
                                lhsSymbol.Data = typeParameter;
                                break;
                            }
                        }
                    }
                    break;

                // new() sets HasConstructorConstraint on the parameter found by the
                // constraint-name reduction.
                case RuleConstants.TYPE_PARAMETER_CONSTRAINTS__CONSTRUCTOR:
                case RuleConstants.TYPE_PARAMETER_CONSTRAINTS__PRIMARY_SECONDARY_CONSTRUCTOR:
                    {
                        CodeTypeParameter typeParameter = run.Stack[rule, -2].Data as CodeTypeParameter;

                        if (typeParameter == null)
                            break;

                        typeParameter.HasConstructorConstraint = true;
                    }
                    break;

                // A named constraint type is converted to a CodeTypeReference and added to the
                // parameter's constraints.
                case RuleConstants.PRIMARY_SECONDARY_CONSTRAINTS__TYPE_NAME:
                    {
                        CodeTypeParameter typeParameter = run.Stack[rule, -2].Data as CodeTypeParameter;

                        if (typeParameter == null)
                            break;

                        typeParameter.Constraints.Add((CodeTypeReference)OnTypeReferenceTypeName(run.Stack[rule, 0].Data));
                    }
                    break;

                case RuleConstants.PRIMARY_SECONDARY_CONSTRAINTS__CLASS:
                    {
                        CodeTypeParameter typeParameter = run.Stack[rule, -2].Data as CodeTypeParameter;

                        if (typeParameter == null)
                            break;
                    }
                    break;

                case RuleConstants.PRIMARY_SECONDARY_CONSTRAINTS__STRUCT:
                    {
                        CodeTypeParameter typeParameter = run.Stack[rule, -2].Data as CodeTypeParameter;

                        if (typeParameter == null)
                            break;
                    }
                    break;

                // The later type in a constraint list is at position 2.
                case RuleConstants.PRIMARY_SECONDARY_CONSTRAINTS__LIST:
                    {
                        CodeTypeParameter typeParameter = run.Stack[rule, -2].Data as CodeTypeParameter;

                        if (typeParameter == null)
                            break;

                        typeParameter.Constraints.Add((CodeTypeReference)OnTypeReferenceTypeName(run.Stack[rule, 2].Data));
                    }
                    break;

                // The same as the list form, reached through error recovery; the type at position
                // 2 is still added.
                case RuleConstants.PRIMARY_SECONDARY_CONSTRAINTS__LIST_ERROR_TYPE_NAME:
                    {
                        CodeTypeParameter typeParameter = run.Stack[rule, -2].Data as CodeTypeParameter;

                        if (typeParameter == null)
                            break;

                        typeParameter.Constraints.Add((CodeTypeReference)OnTypeReferenceTypeName(run.Stack[rule, 2].Data));
                    }
                    break;

                #endregion

                #region Namespace declarations

                // A nested namespace gets the outer namespace's name plus a dot, so namespace B
                // inside A becomes A.B. Every namespace is added directly to the compile unit,
                // because CodeDom namespaces do not nest, and it becomes the context for the
                // declarations inside it.
                case RuleConstants.NAMESPACE_DECLARATION_NAMESPACE:
                case RuleConstants.NAMESPACE_DECLARATION_HEADER_NAMESPACE:
                    {
                        string name = Utility.Format((GeneralName)run.Stack[rule, 1].Data);

                        if (currentContext != null)
                            name = currentContext.Namespace.Name + "." + name;

                        CodeNamespace codeNamespace = new CodeNamespace(name);

                        resultCompilationUnit.Namespaces.Add(codeNamespace);
                        currentContext = new NamespaceContextRecord(this, run, codeNamespace);
                    }
                    break;

                // A namespace header that failed to parse still opens a namespace, so the types
                // after it have a container.
                case RuleConstants.NAMESPACE_DECLARATION_HEADER_NAMESPACE_ERROR:
                    {
                        CodeNamespace codeNamespace = new CodeNamespace(ErrorMissingNamespaceName);
                        resultCompilationUnit.Namespaces.Add(codeNamespace);
                        currentContext = new NamespaceContextRecord(this, run, codeNamespace);
                    }
                    break;

                #endregion

                #region Type declarations

                #region Class declarations

                // Name at position 4, modifiers at 1, the partial keyword at 2 and type parameters
                // at 5. A type declared inside a namespace context counts as top level: without
                // public it is made internal, and protected or private are removed, so private
                // class X in a namespace gets NotPublic. The new type then becomes the context for
                // its members.
                case RuleConstants.CLASS_DECLARATION_HEADER_CLASS_IDENTIFIER:
                    {
                        CodeTypeDeclaration typeDeclaration = new CodeTypeDeclaration((string)run.Stack[rule, 4].Data);

                        Modifiers declarationModifiers = (Modifiers)run.Stack[rule, 1].Data;
                        // A type context means a nested type; a namespace or general context makes
                        // it top level.
                        bool isTopLevel = currentContext != null && currentContext.TypeDeclaration == null;

                        if (isTopLevel && ((declarationModifiers & Modifiers.Public) == 0))
                            declarationModifiers = (declarationModifiers & ~(Modifiers.Protected | Modifiers.Private)) | Modifiers.Internal;

                        typeDeclaration.IsClass = true;
                        // Any value at the partial position means the keyword was present.
                        typeDeclaration.IsPartial = run.Stack[rule, 2].Data != null;
                        typeDeclaration.TypeAttributes = ToTypeAttributes(declarationModifiers, isTopLevel);

                        List<ParseSymbol> typeParameterList = (List<ParseSymbol>)run.Stack[rule, 5].Data;

                        if (typeParameterList != null)
                        {
                            for (int i = 0, listCount = typeParameterList.Count; i < listCount; i++)
                            {
                                ParseSymbol typeParameter = typeParameterList[i];
                                typeDeclaration.TypeParameters.Add((String)typeParameter.Data);
                            }
                        }

                        AddTypeDeclaration(typeDeclaration);
                        currentContext = new TypeContextRecord(this, run, typeDeclaration);
                    }
                    break;

                // Each base-type clause adds to the current type's BaseTypes, in source order; a
                // null type from an error is skipped.
                case RuleConstants.BASE_TYPE:
                case RuleConstants.BASE_TYPE2:
                    {
                        CodeTypeReference baseTypeRef = (CodeTypeReference)run.Stack[rule, 0].Data;

                        if (baseTypeRef == null)
                            break;

                        currentContext.TypeDeclaration.BaseTypes.Add(baseTypeRef);
                    }
                    break;

                // The type is one place back for the first declarator, or three places back when a
                // comma terminal precedes it, and the modifiers sit just before the type. Example:
                // for b in int a, b the comma is at -1, so the type is read at -3 and the
                // modifiers at -4.
                case RuleConstants.FIELD_DECLARATOR_FIRST_NAME:
                case RuleConstants.FIELD_DECLARATOR_NAME_IDENTIFIER:
                    {
                        int typeIndex;

                        if (run.Stack[rule, -1].Symbol.Type.Equals(SymbolType.Terminal))
                            typeIndex = -3;
                        else
                            typeIndex = -1;

                        CodeMemberField fieldDeclaration = new CodeMemberField((CodeTypeReference)run.Stack[rule, typeIndex].Data, (string)run.Stack[rule, 0].Data);

                        Modifiers declModifiers = (Modifiers)run.Stack[rule, typeIndex - 1].Data;
                        fieldDeclaration.Attributes = ToMemberAttributes(declModifiers);

                        currentContext.TypeDeclaration.Members.Add(fieldDeclaration);
                    }
                    break;

                #region Method declarations

                // Reduced after the method name and before the body. The name is one place back
                // and the modifiers three places back. A qualified name marks an explicit
                // interface implementation. The method becomes the context so its body and
                // constraints attach to it.
                case RuleConstants.METHOD_INTRODUCED:
                    {
                        CodeMemberMethod methodDeclaration = new CodeMemberMethod();
                        
                        GeneralName implementationType;
                        methodDeclaration.Name = GetMemberName((GeneralName)run.Stack[rule, -1].Data, out implementationType);

                        // Only a qualified name sets PrivateImplementationType, so ordinary
                        // methods leave it unset.
                        if (implementationType != null)
                            methodDeclaration.PrivateImplementationType = (CodeTypeReference)OnTypeReferenceTypeName(implementationType);

                        Modifiers declModifiers = (Modifiers)run.Stack[rule, -3].Data;
                        methodDeclaration.Attributes = ToMemberAttributes(declModifiers);

                        currentContext.TypeDeclaration.Members.Add(methodDeclaration);
                        currentContext = new MethodContextRecord(this, run, methodDeclaration);
                    }
                    break;

                // The generic form puts the type parameters one place back, the name two back and
                // the modifiers four back.
                case RuleConstants.GENERIC_METHOD_INTRODUCED:
                    {
                        CodeMemberMethod methodDeclaration = new CodeMemberMethod();

                        GeneralName implementationType;
                        methodDeclaration.Name = GetMemberName((GeneralName)run.Stack[rule, -2].Data, out implementationType);

                        if (implementationType != null)
                            methodDeclaration.PrivateImplementationType = (CodeTypeReference)OnTypeReferenceTypeName(implementationType);

                        Modifiers declModifiers = (Modifiers)run.Stack[rule, -4].Data;
                        methodDeclaration.Attributes = ToMemberAttributes(declModifiers);

                        List<ParseSymbol> typeParameterList = (List<ParseSymbol>)run.Stack[rule, -1].Data;

                        for (int i = 0, listCount = typeParameterList.Count; i < listCount; i++)
                        {
                            ParseSymbol typeParameter = typeParameterList[i];

                            methodDeclaration.TypeParameters.Add((String)typeParameter.Data);
                        }

                        currentContext.TypeDeclaration.Members.Add(methodDeclaration);
                        currentContext = new MethodContextRecord(this, run, methodDeclaration);
                    }
                    break;

                #endregion

                #region Property declarations

                // Like a method header, with the property type two places back; its accessors
                // attach through the property context.
                case RuleConstants.PROPERTY_INTRODUCED:
                    {
                        CodeMemberProperty propertyDeclaration = new CodeMemberProperty();

                        GeneralName implementationType;
                        propertyDeclaration.Name = GetMemberName((GeneralName)run.Stack[rule, -1].Data, out implementationType);

                        if (implementationType != null)
                            propertyDeclaration.PrivateImplementationType = (CodeTypeReference)OnTypeReferenceTypeName(implementationType);

                        Modifiers declModifiers = (Modifiers)run.Stack[rule, -3].Data;
                        propertyDeclaration.Attributes = ToMemberAttributes(declModifiers);

                        propertyDeclaration.Type = (CodeTypeReference)run.Stack[rule, -2].Data;

                        currentContext.TypeDeclaration.Members.Add(propertyDeclaration);
                        currentContext = new PropertyContextRecord(this, run, propertyDeclaration);
                    }
                    break;

                // The position of the type depends on whether the symbol two places back is a
                // terminal: then the type is read at -4, otherwise at -2. The context becomes null
                // afterwards, so the event's accessor bodies are not recorded.
                case RuleConstants.EVENT_INTRODUCED:
                    {
                        CodeMemberEvent eventDeclaration = new CodeMemberEvent();

                        GeneralName implementationType;
                        eventDeclaration.Name = GetMemberName((GeneralName)run.Stack[rule, -1].Data, out implementationType);

                        if (implementationType != null)
                            eventDeclaration.PrivateImplementationType = (CodeTypeReference)OnTypeReferenceTypeName(implementationType);

                        Modifiers declModifiers = (Modifiers)run.Stack[rule, -3].Data;
                        eventDeclaration.Attributes = ToMemberAttributes(declModifiers);

                        int typeIndex = run.Stack[rule, -2].Symbol.Type.Equals(SymbolType.Terminal) ? -3 : -1;

                        eventDeclaration.Type = (CodeTypeReference)run.Stack[rule, typeIndex - 1].Data;

                        currentContext.TypeDeclaration.Members.Add(eventDeclaration);
                        currentContext = null;
                    }
                    break;

                // The name may be absent for a plain this[...] indexer. A qualified name gives an
                // explicit implementation, and the out argument reuses name for the qualifier.
                // Accessors then attach through a property context, as for properties.
                case RuleConstants.INDEXER_INTRODUCED:
                    {
                        CodeMemberProperty propertyDeclaration = new CodeMemberProperty();

                        GeneralName name = (GeneralName)run.Stack[rule, -1].Data;

                        if (name != null)
                        {
                            propertyDeclaration.Name = GetMemberName(name, out name);

                            if (name != null)
                                propertyDeclaration.PrivateImplementationType = (CodeTypeReference)OnTypeReferenceTypeName(name);
                        }

                        Modifiers declModifiers = (Modifiers)run.Stack[rule, -3].Data;
                        propertyDeclaration.Attributes = ToMemberAttributes(declModifiers);

                        propertyDeclaration.Type = (CodeTypeReference)run.Stack[rule, -2].Data;

                        currentContext.TypeDeclaration.Members.Add(propertyDeclaration);
                        currentContext = new PropertyContextRecord(this, run, propertyDeclaration);
                    }
                    break;

                // Operator and conversion bodies are not represented; a null context makes their
                // bodies be dropped.
                case RuleConstants.OPERATOR_INTRODUCED:
                case RuleConstants.CONVERSION_OPERATOR_INTRODUCED:
                    currentContext = null;
                    break;

                // The modifiers two places back decide the kind: static gives a
                // CodeTypeConstructor, anything else a CodeConstructor. Both then become the
                // method context for the body.
                case RuleConstants.CONSTRUCTOR_INTRODUCED:
                    {
                        CodeMemberMethod methodDeclaration;

                        if (((Modifiers)run.Stack[rule, -2].Data & Modifiers.Static) != 0)
                            methodDeclaration = new CodeTypeConstructor();
                        else
                            methodDeclaration = new CodeConstructor();

                        methodDeclaration.Attributes = ToMemberAttributes((Modifiers)run.Stack[rule, -2].Data);

                        currentContext.TypeDeclaration.Members.Add(methodDeclaration);
                        currentContext = new MethodContextRecord(this, run, methodDeclaration);
                    }
                    break;

                // Destructor bodies are dropped in the same way as operator bodies.
                case RuleConstants.DESTRUCTOR_INTRODUCED:
                    currentContext = null;
                    break;

                #endregion

                #endregion

                #region Interface declarations

                // Handled exactly as a class header, with the same symbol positions and the same
                // top-level accessibility rule, but marked as an interface.
                case RuleConstants.INTERFACE_DECLARATION_HEADER_INTERFACE_IDENTIFIER:
                    {
                        CodeTypeDeclaration typeDeclaration = new CodeTypeDeclaration((string)run.Stack[rule, 4].Data);

                        Modifiers declarationModifiers = (Modifiers)run.Stack[rule, 1].Data;
                        bool isTopLevel = currentContext != null && currentContext.TypeDeclaration == null;

                        if (isTopLevel && ((declarationModifiers & Modifiers.Public) == 0))
                            declarationModifiers = (declarationModifiers & ~(Modifiers.Protected | Modifiers.Private)) | Modifiers.Internal;

                        typeDeclaration.IsInterface = true;
                        typeDeclaration.IsPartial = run.Stack[rule, 2].Data != null;
                        typeDeclaration.TypeAttributes = ToTypeAttributes(declarationModifiers, isTopLevel);

                        List<ParseSymbol> typeParameterList = (List<ParseSymbol>)run.Stack[rule, 5].Data;

                        if (typeParameterList != null)
                        {
                            for (int i = 0, listCount = typeParameterList.Count; i < listCount; i++)
                            {
                                ParseSymbol typeParameter = typeParameterList[i];
                                typeDeclaration.TypeParameters.Add((String)typeParameter.Data);
                            }
                        }

                        AddTypeDeclaration(typeDeclaration);
                        currentContext = new TypeContextRecord(this, run, typeDeclaration);
                    }
                    break;

                #endregion

                #region Struct declarations

                // Handled exactly as a class header, but marked as a struct.
                case RuleConstants.STRUCT_DECLARATION_HEADER_STRUCT_IDENTIFIER:
                    {
                        CodeTypeDeclaration typeDeclaration = new CodeTypeDeclaration((string)run.Stack[rule, 4].Data);

                        Modifiers declarationModifiers = (Modifiers)run.Stack[rule, 1].Data;
                        bool isTopLevel = currentContext != null && currentContext.TypeDeclaration == null;

                        if (isTopLevel && ((declarationModifiers & Modifiers.Public) == 0))
                            declarationModifiers = (declarationModifiers & ~(Modifiers.Protected | Modifiers.Private)) | Modifiers.Internal;

                        typeDeclaration.IsStruct = true;
                        typeDeclaration.IsPartial = run.Stack[rule, 2].Data != null;
                        typeDeclaration.TypeAttributes = ToTypeAttributes(declarationModifiers, isTopLevel);

                        List<ParseSymbol> typeParameterList = (List<ParseSymbol>)run.Stack[rule, 5].Data;

                        if (typeParameterList != null)
                        {
                            for (int i = 0, listCount = typeParameterList.Count; i < listCount; i++)
                            {
                                ParseSymbol typeParameter = typeParameterList[i];
                                typeDeclaration.TypeParameters.Add((String)typeParameter.Data);
                            }
                        }

                        AddTypeDeclaration(typeDeclaration);
                        currentContext = new TypeContextRecord(this, run, typeDeclaration);
                    }
                    break;

                #endregion

                #region Enum declarations

                // The enum name is at position 3 rather than 4, and no partial or type-parameter
                // symbols are read.
                case RuleConstants.ENUM_DECLARATION_HEADER_ENUM_IDENTIFIER:
                    {
                        CodeTypeDeclaration typeDeclaration = new CodeTypeDeclaration((string)run.Stack[rule, 3].Data);

                        Modifiers declarationModifiers = (Modifiers)run.Stack[rule, 1].Data;
                        bool isTopLevel = currentContext != null && currentContext.TypeDeclaration == null;

                        if (isTopLevel && ((declarationModifiers & Modifiers.Public) == 0))
                            declarationModifiers = (declarationModifiers & ~(Modifiers.Protected | Modifiers.Private)) | Modifiers.Internal;

                        typeDeclaration.IsEnum = true;
                        typeDeclaration.TypeAttributes = ToTypeAttributes(declarationModifiers, isTopLevel);

                        AddTypeDeclaration(typeDeclaration);
                        currentContext = new TypeContextRecord(this, run, typeDeclaration);
                    }
                    break;

                #endregion

                #endregion
            }
        }

        #region Type names

        /// <summary>
        /// The parameterless form returns a reference to System.Void.
        /// </summary>
        protected override object OnTypeReference()
        { return new CodeTypeReference(typeof(void)); }

        /// <summary>
        /// Formats the dotted name back into a string; null stays null so that an errored type
        /// propagates.
        /// </summary>
        protected override object OnTypeReferenceTypeName(object typeNameObj)
        {
            GeneralName generalName = (GeneralName)typeNameObj;

            if (generalName == null)
                return null;

            return new CodeTypeReference(Utility.Format(generalName));
        }

        /// <summary>
        /// Maps each C# keyword type to its CLR type. Any other primitive gives null, which
        /// enclosing reductions treat like a failed type.
        /// </summary>
        protected override object OnTypeReference(PrimitiveType type)
        {
            Type clrType;

            switch(type)
            {
                case PrimitiveType.Bool: clrType = typeof(bool); break;
                case PrimitiveType.Byte: clrType = typeof(byte); break;
                case PrimitiveType.Char: clrType = typeof(char); break;
                case PrimitiveType.Decimal: clrType = typeof(decimal); break;
                case PrimitiveType.Double: clrType = typeof(double); break;
                case PrimitiveType.Float: clrType = typeof(float); break;
                case PrimitiveType.Int: clrType = typeof(int); break;
                case PrimitiveType.Long: clrType = typeof(long); break;
                case PrimitiveType.Object: clrType = typeof(object); break;
                case PrimitiveType.SByte: clrType = typeof(sbyte); break;
                case PrimitiveType.Short: clrType = typeof(short); break;
                case PrimitiveType.String: clrType = typeof(string); break;
                case PrimitiveType.UInt: clrType = typeof(uint); break;
                case PrimitiveType.ULong: clrType = typeof(ulong); break;
                case PrimitiveType.UShort: clrType = typeof(ushort); break;

                default:
                    return null;
            }

            return new CodeTypeReference(clrType);
        }

        /// <summary>
        /// Wraps the element type in an array reference of the given rank; a null element gives
        /// null.
        /// </summary>
        protected override object OnTypeReference(object elementType, int dim)
        {
            CodeTypeReference elementTypeRef = (CodeTypeReference)elementType;

            if (elementTypeRef == null || dim > int.MaxValue)
                return null;

            return new CodeTypeReference(elementTypeRef, dim);
        }

        /// <summary>
        /// When the grammar parsed a type as an expression, this reuses the type reference built by
        /// UpdateCodeExpression. Any other expression, such as a field reference, gives null. The
        /// returned reference is the same instance the expression holds.
        /// </summary>
        protected override object OnTypeReference(object expression)
        {
            ExprRec rec = (ExprRec)expression;

            if (rec == null)
                return null;

            CodeTypeReferenceExpression typeRefExpr = rec.CodeExpression as CodeTypeReferenceExpression;

            if (typeRefExpr == null)
                return null;

            return typeRefExpr.Type;
        }

        /// <summary>
        /// A type that failed to parse becomes null, which the reductions using it check for.
        /// </summary>
        protected override object OnTypeReferenceError()
        { return null; }

        #endregion

        #region Invocation processing

        /// <summary>
        /// Turns a method reference into a call with the argument expressions. A base that is not a
        /// method, such as a field, reports Method reference expected. A null argument list gives
        /// null without a new error, since the failed argument already caused it.
        /// </summary>
        private ExprRec ProcessInvocation(Parser.Parser.ParseRun run, ExprRec rec, ParseSymbol baseSym, List<ExprRec> args)
        {
            if (rec == null)
                return null;

            CodeMethodReferenceExpression methodExpr = rec.CodeExpression as CodeMethodReferenceExpression;

            if (methodExpr == null)
            {
                ReportError(run, new ParserError("Method reference expected", baseSym.Region, baseSym.RegionStart, baseSym.RegionEnd));
                return null;
            }

            if (args == null)
                return null;

            rec.CodeExpression = new CodeMethodInvokeExpression(methodExpr, GetCodeExpressions(args));
            rec.Resolution = ResolveOverloadsReturnType(rec.Resolution, args);

            return rec;
        }

        #endregion

        #region Element processing

        /// <summary>
        /// If the base resolves to an array, builds an array indexer and a value resolution of the
        /// element type that carries the array's substitution map. Otherwise builds an indexer
        /// access and lets the resolver pick the indexer from the argument resolutions. Example:
        /// a[i] on an int[] a gives a CodeArrayIndexerExpression with an int-typed value.
        /// </summary>
        private ExprRec ProcessElement(ExprRec rec, List<ExprRec> args)
        {
            if (rec == null || args == null)
                return null;

            int rank;
            ICodeCompletionObject representantNode;
            TextLocation representantReference;
            TypeSubstitutionMap substitution;

            ITypeLiteral elementType = Resolver.TryArray(rec.Resolution, out rank, out representantNode, out representantReference, out substitution);

            if (elementType != null)
            {
                rec.CodeExpression = new CodeArrayIndexerExpression(rec.CodeExpression, GetCodeExpressions(args));
                ValueCodeNode value = new ValueCodeNode(representantNode, elementType);

                DefaultCodeCompletionObjectResolution resolution = new DefaultCodeCompletionObjectResolution();
                resolution.Add(value, substitution);
                rec.Resolution = resolution;
            }
            else
            {
                rec.CodeExpression = new CodeIndexerExpression(rec.CodeExpression, GetCodeExpressions(args));
                rec.Resolution = new Resolver(GetResolutionContext()).ElementAccess(rec.Resolution, GetResolutions(args));
            }

            return rec;
        }

        #endregion

        #region Array creation processing

        /// <summary>
        /// The initializer-only form passes an empty size list with no size symbol, which lets the
        /// core overload accept zero sizes.
        /// </summary>
        private ExprRec ProcessArrayCreation(Parser.Parser.ParseRun run, CodeTypeReference createType, List<ExprRec> initializers)
        { return ProcessArrayCreation(run, createType, EmptyList_ExprRec, null, initializers); }

        /// <summary>
        /// Builds the creation without initializers first, then appends the initializer
        /// expressions. A null initializer list, left by an earlier error, drops the whole
        /// expression.
        /// </summary>
        private ExprRec ProcessArrayCreation(Parser.Parser.ParseRun run, CodeTypeReference createType, List<ExprRec> dimSizes, ParseSymbol dimSizesSymbol, List<ExprRec> initializers)
        {
            if (initializers == null)
                return null;

            ExprRec rec = ProcessArrayCreation(run, createType, dimSizes, dimSizesSymbol);

            if (rec != null)
            {
                CodeArrayCreateExpression createExpr = (CodeArrayCreateExpression)rec.CodeExpression;
                createExpr.Initializers.AddRange(GetCodeExpressions(initializers));
            }

            return rec;
        }

        /// <summary>
        /// Zero sizes are accepted only when there is no size symbol; with a size symbol but no
        /// sizes the result is null. More than one size reports an error. One size gives new T[n];
        /// none gives an expression whose initializers the caller fills in.
        /// </summary>
        private ExprRec ProcessArrayCreation(Parser.Parser.ParseRun run, CodeTypeReference createType, List<ExprRec> dimSizes, ParseSymbol dimSizesSymbol)
        {
            if (createType == null || dimSizes == null)
                return null;

            // A size list that reduced to nothing where sizes were written means an element
            // failed, so no expression is built.
            if (dimSizes.Count == 0 && dimSizesSymbol != null)
                return null;

            if (dimSizes.Count > 1)
            {
                ReportError(run, new ParserError("Multidimension arrays not supported", dimSizesSymbol.Region, dimSizesSymbol.RegionStart, dimSizesSymbol.RegionEnd));
                return null;
            }

            CodeArrayCreateExpression expr = dimSizes.Count == 1
                ? new CodeArrayCreateExpression(createType, dimSizes[0].CodeExpression)
                : new CodeArrayCreateExpression(createType, new CodeExpression[0]);
            return new ExprRec(DefaultResolutions.EmptyObjectResolution, expr);
        }

        #endregion

        #region Operator processing

        /// <summary>
        /// Combines two operand expressions into one binary node with an empty resolution. A null
        /// operand, left by an earlier error, gives null. Example: a + 1 gives
        /// CodeBinaryOperatorExpression(a, Add, 1).
        /// </summary>
        private ExprRec ProcessOperator(ExprRec leftRec, CodeBinaryOperatorType operatorType, ExprRec rightRec)
        {
            if (leftRec == null || rightRec == null)
                return null;

            return new ExprRec(DefaultResolutions.EmptyObjectResolution, new CodeBinaryOperatorExpression(leftRec.CodeExpression, operatorType, rightRec.CodeExpression));
        }

        #endregion
    }
}
