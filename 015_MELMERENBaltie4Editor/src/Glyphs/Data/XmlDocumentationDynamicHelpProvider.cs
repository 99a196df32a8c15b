/*
 * Builds the list of candidate methods, constructors or properties that a glyph's icon command
 * refers to, and picks which one to show help for. Initialize stores the glyph, clears the list
 * and runs Resolve. Resolve finds the command in the icon code, resolves each of the command's
 * help strategies against the surrounding code, and passes the results through FilterMembers into
 * the overload list. Initialize can then parse the arguments after the command to choose an
 * overload whose parameter count and types match. Otherwise it falls back to a default attribute
 * or a score, then raises OverloadChanged. Documentation formats the header and XML doc of the
 * chosen overload.
 */
using System;
using System.ComponentModel;
using System.IO;
using MELMEREN.Baltie4.IconCode;
using MELMEREN.CodeCompletion;
using MELMEREN.CSharpParser;
using MELMEREN.IDE;
using MELMEREN.IDE.TextEditor;
using MELMEREN.Parser;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.Languages;
using MELMEREN.SourceCode.ReflectedData;
using MELMEREN.SourceCode.XmlDoc;
using MELMEREN.XUtility;

namespace MELMEREN.Baltie4.Editor.Glyphs.Data
{
    public class XmlDocumentationDynamicHelpProvider : IDynamicHelpProvider
    {
        private Glyph glyph = null;
        /// <summary>
        /// Candidates collected by FilterMembers. current indexes into this list.
        /// </summary>
        private FastArray<ICodeCompletionObject> overloads = new FastArray<ICodeCompletionObject>();
        /// <summary>
        /// Argument expressions parsed from the commands after the glyph's command. They are
        /// replaced only when Initialize runs with parseParameters true.
        /// </summary>
        private IconCommandExpression expressions;
        /// <summary>
        /// Fully qualified attribute names, built once and compared against member attributes by
        /// HasDefaultMember and FilterMembers.
        /// </summary>
        private readonly static GeneralName SGPXUtilityDefaultMethodAttributeTypeName =
            new GeneralName(new SimpleName("MELMEREN"), new QualName(new SimpleName("XUtility"), new QualName(new SimpleName("DefaultMethodAttribute"))));
        private readonly static GeneralName TemplateCategoryConstraintAttributeTypeName =
            new GeneralName(new SimpleName("MELMEREN"), new QualName(new SimpleName("XUtility"), new QualName(new SimpleName("TemplateCategoryConstraintAttribute"))));

        public XmlDocumentationDynamicHelpProvider()
        {
        }

        public IconCommandExpression Expressions { get { return expressions; } }

        public void Initialize(Glyph glyph)
        {
            Initialize(glyph, true);
        }

        /// <summary>
        /// Throws if the glyph or its editor is missing, because FilterMembers reads the editor's
        /// designer variables. Runs in a fixed order: reset the selection, resolve candidates,
        /// optionally match parsed arguments, then fall back and notify.
        /// </summary>
        public void Initialize(Glyph glyph, bool parseParameters)
        {
            if (glyph == null)
                throw new ArgumentNullException("glyph");
            if (glyph.Editor == null)
                throw new ArgumentNullException("glyph.Editor");

            this.glyph = glyph;
            // -1 means nothing selected yet. Both the argument match and the fallback test for it.
            current = -1;
            // Candidates from any earlier glyph are dropped before Resolve fills the list again.
            overloads.Clear(true);
            using (new TimeDiagnostics("XML Doc: Resolving")) {
                Resolve();
            }
            if (parseParameters) {
                using (new TimeDiagnostics("XML Doc: Parsering parameters")) {
                    if (glyph.IconCommand.FollowingCommand != null) {
                        expressions = new MethodArgumentsExpressionParser().ParseExpression(glyph.IconCommand.FollowingCommand);
                    } else {
                        expressions = new IconCommandExpression();
                    }
                    // A parse that found no region at all gets the count -1. No overload has -1
                    // parameters, so nothing matches and the fallback chooses.
                    int parsedParametersCount = expressions.Expressions.Count;
                    if (expressions.Region.StartCommand == null && expressions.Region.EndCommand == null) {
                        parsedParametersCount = -1;
                    }

                    int f = 0;
                    // Argument matching runs only when there is a real choice. With zero or one
                    // candidate the fallback picks index 0.
                    if (overloads.Count > 1) {
                        for (; f < 2; ++f) {
                            foreach (ICodeCompletionObject cc in overloads) {
                                // A candidate is accepted when it takes formal parameters, its
                                // count equals the parsed count, and each parsed argument's type
                                // fits its parameter type. For example, parsing (5, "a") against
                                // Foo(int, string) and Foo(string) picks the first, by count
                                // alone.
                                if (cc.Classification.IsFormalParametrized()) {
                                    ICodeCompletionParameters parameters = cc.FormalParameters;
                                    if (parameters.Count == parsedParametersCount) {
                                        bool paramsTypeMismatch = false;
                                        for (int f1 = 0; f1 < parsedParametersCount; ++f1) {
                                            IconCommandParameterExpression parExpr = (IconCommandParameterExpression)expressions.Expressions[f1];
                                            // Each argument's type is checked in the context of
                                            // the candidate itself, so the type names in its
                                            // signature are resolved where they were declared.
                                            if (!parExpr.Region.IsRegionTypeSubclassOfType(parameters[f1].Type, new ResolutionContext(cc))) {
                                                paramsTypeMismatch = true;
                                                break;
                                            }
                                        }
                                        if (!paramsTypeMismatch) {
                                            // The first overload in list order that fits wins.
                                            current = overloads.IndexOf(cc);
                                            break;
                                        }
                                    }
                                }
                                if (current != -1)
                                    break;
                            }
                        }
                    }
                }
            }
            {
                // Fallback when the arguments matched nothing: an overload marked with
                // DefaultMethodAttribute wins outright. Otherwise the overload with the lowest
                // score (CalcOverloadScore) is chosen.
                if (current == -1) {
                    // hdmCand holds the first overload that carries the default attribute, and the
                    // search stops there. cand and candIndex track the lowest score seen before
                    // that point. Ties keep the earlier overload because the comparison is strict.
                    // With an empty list, neither is set and current becomes 0, which
                    // CurrentCCObject then treats as no object.
                    int hdmCand = -1;
                    int cand = int.MaxValue;
                    int candIndex = -1;
                    current = 0;
                    foreach (ICodeCompletionObject cc in overloads) {
                        // Objects that are not TypeMember instances become null in the cast and
                        // count as having no default attribute.
                        if (HasDefaultMember(cc as TypeMember)) {
                            hdmCand = current;
                            break;
                        }
                        int score = CalcOverloadScore(cc);
                        if (score < cand) {
                            candIndex = current;
                            cand = score;
                        }
                        ++current;
                    }
                    if (hdmCand != -1) {
                        current = hdmCand;
                    } else if (candIndex != -1) {
                        current = candIndex;
                    } else {
                        current = 0;
                    }
                }
                // Raised on every Initialize, even when the list is empty or the selection is the
                // same as before.
                OnOverloadChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Returns false for null, so the cast in Initialize can fail silently.
        /// </summary>
        private bool HasDefaultMember(TypeMember obj)
        {
            if (obj == null)
                return false;
            return obj.Attributes.IsDefined(SGPXUtilityDefaultMethodAttributeTypeName);
        }

        /// <summary>
        /// Gives a candidate a preference score where lower is better. Members that take no formal
        /// parameters score -2. An empty parameter list scores 13. Fewer than two parameters add 4
        /// per missing one. Each string parameter adds 2, each int adds 3, each other listed
        /// built-in type adds 4, and any other or unresolved type adds 8. For example, Foo(string)
        /// scores 4+2=6, Foo(string,int) scores 2+3=5, and Foo(object,object) scores 16. The
        /// fallback therefore prefers Foo(string,int).
        /// </summary>
        private int CalcOverloadScore(ICodeCompletionObject cc)
        {
            if (!cc.Classification.IsFormalParametrized())
                return -2;
            ICodeCompletionParameters parameters = cc.FormalParameters;
            if (parameters.Count == 0)
                return 13;

            int res = 0;
            int pc = parameters.Count;
            if (pc < 2) {
                res += (2 - pc) * 4;
            }
            for (int f1 = 0; f1 < pc; ++f1) {
                ICodeCompletionObject parameterCC = parameters[f1];
                ICodeCompletionObjectResolution parameterType = parameterCC.Type.PreresolvedResolution;
                if (parameterType != null) {
                    // Types are compared with the current language's built-in types, resolved anew
                    // for each comparison.
                    if (parameterType.TypeEquals(LanguageManager.CurrentLanguage.BuiltinTypes.stringT.CodeCompletionResolve())) {
                        res += 2;
                        continue;
                    } else if (parameterType.TypeEquals(LanguageManager.CurrentLanguage.BuiltinTypes.intT.CodeCompletionResolve())) {
                        res += 3;
                        continue;
                    } else if (parameterType.TypeEquals(LanguageManager.CurrentLanguage.BuiltinTypes.boolT.CodeCompletionResolve())
                        || parameterType.TypeEquals(LanguageManager.CurrentLanguage.BuiltinTypes.charT.CodeCompletionResolve())
                        || parameterType.TypeEquals(LanguageManager.CurrentLanguage.BuiltinTypes.decimalT.CodeCompletionResolve())
                        || parameterType.TypeEquals(LanguageManager.CurrentLanguage.BuiltinTypes.doubleT.CodeCompletionResolve())
                        || parameterType.TypeEquals(LanguageManager.CurrentLanguage.BuiltinTypes.floatT.CodeCompletionResolve())
                        || parameterType.TypeEquals(LanguageManager.CurrentLanguage.BuiltinTypes.longT.CodeCompletionResolve())
                        || parameterType.TypeEquals(LanguageManager.CurrentLanguage.BuiltinTypes.uintT.CodeCompletionResolve())
                        || parameterType.TypeEquals(LanguageManager.CurrentLanguage.BuiltinTypes.ulongT.CodeCompletionResolve())) {
                        res += 4;
                        continue;
                    }
                }
                // Reached when the type has no preresolved resolution or is not one of the listed
                // built-ins.
                res += 8;
            }
            return res;
        }

        #region IDynamicHelpProvider Members

        /// <summary>
        /// When set, FilterMembers drops browsable members whose template category differs from
        /// this value.
        /// </summary>
        private string templateCategoryConstraint = null;
        public string TemplateCategoryConstraint {
            get { return templateCategoryConstraint; }
            set { templateCategoryConstraint = value; }
        }

        /// <summary>
        /// Null until Initialize has stored a glyph.
        /// </summary>
        private IconCommand IconCommand
        {
            get { if (glyph == null) return null; return glyph.IconCommand; }
        }

        /// <summary>
        /// Parses expressionText as a C# type expression. When precedingType is given, the new
        /// expression is built on top of it, as a member access on that prefix.
        /// </summary>
        private TypeExpression BuildTypeExpressionAST(TypeExpression precedingType, string expressionText)
        {
            using (new TimeDiagnostics("XML Doc: BuildTypeExpressionAST")) {
                return TypeExpressionCSharpParser.BuildTypeExpressionAST(precedingType,
                    new CSharpTokenizer(new ScannerReader(new StringReader(expressionText))));
            }
        }

        /// <summary>
        /// Only method and property strategies need the expression before the command, so Resolve
        /// works out that prefix only when one of them is present. A null array needs no prefix.
        /// </summary>
        private bool NeedsToResolvePrecedingExpr(HelpResolverStrategy[] helpResolver)
        {
            if (helpResolver == null)
                return false;
            foreach (HelpResolverStrategy strategy in helpResolver) {
                if (strategy is HelpResolverStrategyMethod)
                    return true;
                else if (strategy is HelpResolverStrategyProperty)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Fills overloads from the command's help strategies. Nothing is added when the command
        /// has no icon code or no strategies, or when no code node gives a resolution context.
        /// </summary>
        private void Resolve()
        {
            if (IconCommand != null && IconCommand.SupportsDynamicHelp) {
                HelpResolverStrategy[] dynamicHelp = IconCommand.DynamicHelp;
                if (dynamicHelp != null && dynamicHelp.Length > 0) {
                    IconCode.IconCode iconCode = glyph.IconCommand.IconCode;
                    if (iconCode == null)
                        return;

                    // The updater is suspended so the icon code does not change while it is being
                    // read. The finally block always resumes it.
                    if (iconCode.Updater != null)
                        iconCode.Updater.Suspend();
                    try {
                        TextCoordinates textCoordinates;
                        CodeNode updaterCN;
                        using (new TimeDiagnostics("XML Doc: GetUpdaterCodeNode & IndexOf")) {
                            // If the command cannot be located in the icon stream, resolution goes
                            // on from the start of the text.
                            if (!BaltieTokenizer.GetCoordinatesOf(iconCode.Icons, glyph.IconCommand, out textCoordinates)) {
                                textCoordinates = TextCoordinates.Zero;
                            }
                            updaterCN = iconCode.GetUpdaterCodeNode(textCoordinates);
                        }

                        // The nearest code-completion object around the command's position is the
                        // scope in which names are resolved.
                        ICodeCompletionObject context = updaterCN != null ? updaterCN.NearestCCObject : null;
                        if (context != null) {
                            context = context.GetResolutionObject();
                        }

                        // The prefix is worked out once and reused for every strategy.
                        bool needsToResolvePreceding = NeedsToResolvePrecedingExpr(dynamicHelp);
                        TypeExpression currentPrefixExpr = null;
                        ActivePoint cp = ActivePoint.None;
                        if (needsToResolvePreceding) {
                            using (new TimeDiagnostics("XML Doc: ResolvePrecedingExpr")) {
                                currentPrefixExpr = GetCurrentPrefixTypeExpression(iconCode, textCoordinates, out cp);
                            }
                        }

                        foreach (HelpResolverStrategy item in dynamicHelp) {
                            if (item != null) {
                                // Strategies with an empty or blank parameter are skipped.
                                if (item.Param != null && item.Param.Trim().Length > 0) {
                                    TypeExpression expr = null;
                                    // With a prefix, method and property strategies are resolved
                                    // as members of it, and all others as standalone names.
                                    // Without a prefix, every strategy is parsed alone.
                                    if (currentPrefixExpr != null) {
                                        if (item is HelpResolverStrategyMethod || item is HelpResolverStrategyProperty) {
                                            expr = BuildTypeExpressionAST(currentPrefixExpr, item.Param);
                                        } else {
                                            expr = BuildTypeExpressionAST(null, item.Param);
                                        }
                                    } else {
                                        expr = BuildTypeExpressionAST(currentPrefixExpr, item.Param);
                                    }

                                    if (expr != null) {
                                        using (new TimeDiagnostics("XML Doc: expr.Resolve")) {
                                            if (context != null) {
                                                // Resolution is tied to the command's position in
                                                // the parent text, so the names visible there are
                                                // the ones found.
                                                ResolutionContext resolutionContext = new ResolutionContext(context, new FixedTextLocation(iconCode.ParentTextLocation, textCoordinates));
                                                ICodeCompletionNameResolution nameResolution = expr.Resolve(resolutionContext);
                                                if (nameResolution.Count > 0) {
                                                    ICodeCompletionObjectResolution repres = nameResolution.Representant;
                                                    if (repres.Count > 0 && repres.IsClassificationConsistent) {
                                                        CodeCompletionClassification cls = repres.Representant.Object.Classification;
                                                        // Methods keep all their overloads. A non-method
                                                        // name that resolves to several things is dropped as
                                                        // ambiguous. A type name is replaced by the list of
                                                        // its constructors, so a class name shows
                                                        // constructor help.
                                                        if (cls != CodeCompletionClassification.Method) {
                                                            if (nameResolution.Count > 1) {
                                                                nameResolution = DefaultResolutions.EmptyNameResolution;
                                                            } else if (cls.IsTypeDeclaration()) {
                                                                nameResolution = new ObjectCodeCompletionNameResolution(
                                                                    new Resolver(resolutionContext).ListConstructors(repres));
                                                            }
                                                        }
                                                    } else {
                                                        // Empty results, or results whose items are of mixed
                                                        // kinds, are discarded.
                                                        nameResolution = DefaultResolutions.EmptyNameResolution;
                                                    }
                                                }
                                                // Called even for results emptied above. An empty
                                                // resolution then adds nothing.
                                                FilterMembers(nameResolution, item);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    } finally {
                        if (iconCode.Updater != null)
                            iconCode.Updater.Resume();
                    }
                }
            }
        }
        /// <summary>
        /// Adds the resolved members that fit the strategy to overloads. Property strategies accept
        /// only properties. All other strategies accept only methods and constructors. Any other
        /// kind, such as fields or events, is ignored.
        /// </summary>
        private void FilterMembers(ICodeCompletionNameResolution nameResolution, HelpResolverStrategy item)
        {
            bool accessorsRequired = item is HelpResolverStrategyProperty || item is HelpResolverStrategyStaticProperty;
            // Unless the designer variable turns on advanced members, only members whose
            // editor-browsable state is Always are kept. The template-category check also applies
            // only in that mode.
            bool onlyBrowsables = !glyph.Editor.DesignerVariables.GetBooleanValue("Behavior.ShowAdvancedMembers", false);
            foreach (ICodeCompletionObjectResolution curRes in nameResolution) {
                foreach (ObjectResolutionItem resItem in curRes) {
                    ICodeCompletionObject cc = resItem.Object;

                    if (onlyBrowsables) {
                        EditorBrowsableState esl;
                        cc.GetEditorBrowsableState(out esl);
                        if (esl != EditorBrowsableState.Always)
                            continue;
                        if (templateCategoryConstraint != null) {
                            bool match = false;
                            if (cc.Classification.IsAttributed()) {
                                foreach (ICodeCompletionAttribute attr in cc.Attributes.GetAttributes(TemplateCategoryConstraintAttributeTypeName)) {
                                    object templateCategory = attr.GetValue("TemplateCategory");
                                    if (templateCategory is String) {
                                        // A member is rejected when its first string
                                        // TemplateCategory value differs from the constraint.
                                        // Members without the attribute, or that are not
                                        // attributed, pass.
                                        match = templateCategoryConstraint != (string)templateCategory;
                                        break;
                                    }
                                }
                            }
                            if (match)
                                continue;
                        }
                    }

                    switch (cc.Classification) {
                        case CodeCompletionClassification.Method:
                        case CodeCompletionClassification.Constructor:
                            if (accessorsRequired)
                                continue;
                            overloads.Add(cc);
                            break;
                        case CodeCompletionClassification.Property:
                            if (accessorsRequired)
                                overloads.Add(cc);
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Finds the active point at the given coordinates. It then runs a type-expression pass
        /// over the text between PrecedingTextStart and PrecedingTextEnd, the expression before the
        /// command, and returns its type. It returns null, with activePoint None, when there is no
        /// icon code or no active point.
        /// </summary>
        private TypeExpression GetCurrentPrefixTypeExpression(IconCode.IconCode iconCode, TextCoordinates coords, out ActivePoint activePoint)
        {
            activePoint = ActivePoint.None;
            if (iconCode != null) {
                IconCodeActivePointFinder stateFinder =
                    new IconCodeActivePointFinder(
                        coords, new BaltieTokenizer(IconCodeParserBase.IconCodeGrammar, iconCode.Icons,
                            iconCode.Icons.FirstCommand != null ? iconCode.Icons.FirstCommand.CurrentTemplate : null)
                    );
                stateFinder.FindInStatements();
                activePoint = stateFinder.ActivePoint;
                if (activePoint != ActivePoint.None) {
                    IconCodeParser parser = new IconCodeParser();
                    // The tokenizer is limited to the preceding span. Its length is end minus
                    // start, so a span of 10 to 25 reads 15 characters.
                    IconCodeTypeExpressionRun expressionRun = new IconCodeTypeExpressionRun(
                        iconCode, parser,
                        !(iconCode.Parent is IMethod),
                        new BaltieTokenizer(
                            IconCodeParserBase.IconCodeGrammar, iconCode.Icons,
                            iconCode.Icons.FirstCommand != null ? iconCode.Icons.FirstCommand.CurrentTemplate : null,
                            stateFinder.PrecedingTextStart,
                            stateFinder.PrecedingTextEnd - stateFinder.PrecedingTextStart
                        ), false, IconCodeParserBase.DefaultInitConf);
                    expressionRun.Start();
                    return expressionRun.ResultTypeExpression;
                }
            }
            return null;
        }

        public int OverloadCount { get { return overloads.Count; } }

        private int current;
        public int CurrentOverload {
            get { return current; }
            // Setting the value already selected does nothing and raises no event. Any other value
            // must lie in 0 to OverloadCount-1 or it throws.
            set {
                if (value != current) {
                    if (value < 0 || value >= overloads.Count)
                        throw new ArgumentOutOfRangeException("value", value, String.Empty);
                    current = value;
                    OnOverloadChanged(EventArgs.Empty);
                }
            }
        }

        private EventHandler OverloadChangedCore;
        private void OnOverloadChanged(EventArgs e)
        {
            if (OverloadChangedCore != null)
                OverloadChangedCore(this, e);
        }

        public ICodeCompletionObject CurrentCCObject
        {
            get
            {
                // Returns null for the -1 state and when the list is empty, where the fallback
                // leaves current at 0.
                if (current >= overloads.Count) return null;
                if (current < 0) return null;
                return overloads[current];
            }
        }

        public System.Xml.XmlReader CurrentXmlDocumentationReader {
            get {
                ICodeCompletionObject cc = CurrentCCObject;
                if (cc == null)
                    return null;
                return cc.XmlDocumentation;
            }
        }

        /// <summary>
        /// Empty when no glyph or no overload is selected. Otherwise the text is the member header,
        /// followed by a newline and the formatted XML doc only if the member has one.
        /// </summary>
        public string Documentation
        {
            get {
                if (this.glyph == null)
                    return String.Empty;
                if (CurrentCCObject != null) {
                    using (new TimeDiagnostics("Generation of XML Documentation")) {
                        System.Text.StringBuilder builder = new System.Text.StringBuilder();

                        System.Xml.XmlReader xmlReader = CurrentXmlDocumentationReader;
                        CodeCompletionUIFormatting.FormatHeader(builder, new ObjectResolutionItem(CurrentCCObject, TypeSubstitutionMap.EmptyMap),
                           -1, -1, -1, false, true);
                        if (xmlReader != null) {
                            builder.Append("\n");
                            CodeCompletionUIFormatting.FormatXmlMethodDoc(builder, xmlReader, true, 1);
                        }
                        return builder.ToString();
                    }
                } else {
                    return String.Empty;
                }
            }
        }

        /// <summary>
        /// Synchronized accessors take a lock on this instance while a handler is added or removed.
        /// </summary>
        public event EventHandler OverloadChanged {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { OverloadChangedCore += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { OverloadChangedCore -= value; }
        }

        #endregion
    }
}
