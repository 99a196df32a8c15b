/*
 * Resolves an XML documentation cref, such as "M:N.C.M(System.Int32)", against a set of
 * compilation units into the matching code-completion objects. Resolve strips the kind prefix, the
 * '~' suffix and the parenthesised parameter list, then walks the dot-separated path. At each
 * segment it lists candidates with that name from the containers found by the previous step,
 * filtered by one of the nested ICodeCompletionResult classes chosen by the container's
 * classification. After the last segment the kind letter must agree with the classification found,
 * and overloads are narrowed by FormalParametersComparer, which composes each candidate's
 * parameter types as text and compares them with the cref. Most malformed text raises
 * ArgumentException, while a well-formed cref that matches nothing, or matches ambiguously, yields
 * the shared empty resolution.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace MELMEREN.CodeCompletion.XmlDoc {
    /// <summary>
    /// The only state is the compilation-unit list fixed at construction; each Resolve call builds
    /// its own resolutions and comparers.
    /// </summary>
    public sealed class XmlCrefResolver {
        /// <summary>
        /// Shared zero-length parameter array used when a cref has no parenthesised list, so
        /// nothing is allocated for that case.
        /// </summary>
        private static readonly string[] EmptyStrings = new string[0];

        /// <summary>
        /// Search sets for ParseFormalParameters (top-level commas plus braces) and
        /// SkipAfterBraceParenthesisPair (braces only); commas inside braces belong to a generic
        /// argument list and must not split parameters.
        /// </summary>
        private static readonly char[] BracesComma = new char[] { '{', '}', ',' };
        private static readonly char[] Braces = new char[] { '{', '}' };

        /// <summary>
        /// Bit set of member kinds that a cref segment may name; Resolve derives it from the kind
        /// letter and the shape of the segment, and ClassOrStructListResult tests each candidate's
        /// classification against it.
        /// </summary>
        [Flags]
        private enum ExpectedMembers {
            None = 0,

            Namespace = 1,
            Type = 2,
            Field = 4,
            Property = 8,
            Indexer = 16,
            MethodOrOperator = 32,
            Event = 64,
            TypeInitializer = 128,
            Constructor = 256,
            Destructor = 512,

            /// <summary>
            /// Used for the '!' kind, which accepts any member kind and leaves the final switch in
            /// Resolve to decide.
            /// </summary>
            All = Namespace | Type | Field | Property | Indexer | MethodOrOperator
                | Event | TypeInitializer | Constructor | Destructor,
        }

        /// <summary>
        /// Checks one candidate member against the parameter texts and the optional return type
        /// taken from a cref, by composing the candidate's own types into text and comparing
        /// strings.
        /// </summary>
        private struct FormalParametersComparer {
            private readonly ICodeCompletionObject ccObject;
            private readonly ICodeCompletionParameters formalParameters;
            private readonly string[] parameters;
            private readonly string returnType;
            private readonly Resolver resolver;
            private readonly System.Text.StringBuilder sb;
            /// <summary>
            /// Type parameters of the enclosing types and of the member itself; both stay null
            /// until GatherTypeParameters finds at least one, and both are handed to ComposeType
            /// along with the type being composed.
            /// </summary>
            private List<ICodeCompletionObject> typeTypeParams;
            private List<ICodeCompletionObject> memberTypeParams;

            public FormalParametersComparer(ICodeCompletionObject ccObject, string[] parameters, string returnType) {
                this.ccObject = ccObject;
                this.formalParameters = this.ccObject.FormalParameters;
                this.parameters = parameters;
                this.returnType = returnType;
                this.resolver = new Resolver(new ResolutionContext(this.ccObject));
                this.sb = new System.Text.StringBuilder();
                this.typeTypeParams = null;
                this.memberTypeParams = null;
            }

            /// <summary>
            /// Counts must match before any composing, so an overload with the wrong arity is
            /// rejected cheaply. Test(count) then fills the type-parameter lists and compares every
            /// parameter; the return type is checked only after that, because composing it needs
            /// typeTypeParams.
            /// </summary>
            public bool Test() {
                int count = parameters.Length;
                if (formalParameters.Count != count) {
                    return false;
                }

                if (!Test(count)) {
                    return false;
                }

                // An empty return type means no '~' text was given, so only the parameters decide.
                // The return type is composed without the member's own type parameters, because
                // null is passed for them.
                if (returnType.Length > 0) {
                    if (!XmlCrefComposer.TypeComposer.Instance_DotComma.ComposeType(sb, ccObject.Type
                        , resolver, typeTypeParams, null)
                    ) {
                        return false;
                    }
                    string s = sb.ToString();
                    // The builder is shared by every comparison, so it is cleared after each read.
                    sb.Length = 0;
                    return s == returnType;
                }
                return true;
            }

            /// <summary>
            /// Recursion runs from the last parameter down to index 0 before any type is composed.
            /// The '@' check for each parameter happens on the way down, the base case gathers the
            /// type parameters, and composing and comparing happen on the way back up in order 0,
            /// 1, 2. Without this order, ComposeType would run before the lists exist. Example:
            /// with two parameters, '@' is checked on index 1 and then 0, and the types are
            /// composed for index 0 and then 1.
            /// </summary>
            private bool Test(int countFromStart) {
                // Base case: gathers the member's type parameters, then those of every enclosing
                // type; it fails if the parent chain does not reach a compilation unit.
                if (countFromStart-- == 0) {
                    GatherTypeParameters(ccObject, ref memberTypeParams);
                    return GatherTypePathTypeParameters(ccObject.Parent);
                }

                ICodeCompletionObject formalParameter = formalParameters[countFromStart];

                string s = parameters[countFromStart];
                int lastIndex = s.Length - 1;
                // A trailing '@' marks a parameter whose Additionals carry ParameterOut. The mark
                // and the flag must agree in both directions, and the '@' is removed before
                // comparing. Example: "System.Int32@" matches only an out-flagged parameter and is
                // then compared as "System.Int32".
                if (lastIndex >= 0 && s[lastIndex] == '@') {
                    if ((formalParameter.Additionals & CodeCompletionAdditionals.ParameterOut) == 0) {
                        return false;
                    }
                    s = s.Substring(0, lastIndex);
                } else {
                    if ((formalParameter.Additionals & CodeCompletionAdditionals.ParameterOut) != 0) {
                        return false;
                    }
                }

                if (!Test(countFromStart)) {
                    return false;
                }

                // The composed text must equal the cref text exactly; there is no normalisation,
                // so any difference in spelling rejects the candidate.
                if (!XmlCrefComposer.TypeComposer.Instance_DotComma.ComposeType(sb, formalParameter.Type
                    , resolver, typeTypeParams, memberTypeParams)
                ) {
                    return false;
                }
                string e = sb.ToString();
                sb.Length = 0;
                return e == s;
            }

            /// <summary>
            /// Walks up to the compilation unit first and gathers on the way back, so
            /// typeTypeParams lists the outermost type's parameters before those of inner types. A
            /// null parent reached before the compilation unit makes the whole comparison fail.
            /// </summary>
            private bool GatherTypePathTypeParameters(ICodeCompletionObject ccObject) {
                if (ccObject == null) {
                    return false;
                }

                if (ccObject.Classification == CodeCompletionClassification.CompilationUnit) {
                    return true;
                }

                if (!GatherTypePathTypeParameters(ccObject.Parent)) {
                    return false;
                }
                GatherTypeParameters(ccObject, ref typeTypeParams);
                return true;
            }

            /// <summary>
            /// Appends the object's type parameters in index order. The list is created lazily, so
            /// an object without type parameters leaves it null.
            /// </summary>
            private static void GatherTypeParameters(ICodeCompletionObject ccObject, ref List<ICodeCompletionObject> typeParams) {
                ICodeCompletionParameters typeParameters = ccObject.TypeParameters;
                int count = typeParameters.Count;
                if (count > 0) {
                    if (typeParams == null) {
                        typeParams = new List<ICodeCompletionObject>();
                    }
                    for (int i = 0; i < count; i++) {
                        typeParams.Add(typeParameters[i]);
                    }
                }
            }
        }


        /// <summary>
        /// Filter for lookups inside a compilation unit or namespace: it keeps namespaces and type
        /// declarations whose type-parameter count equals the count parsed from the segment's
        /// backtick suffix. The expected-member set is not consulted here.
        /// </summary>
        private class NamespaceListResult : ICodeCompletionResult {
            private readonly DefaultCodeCompletionObjectResolution resolution;
            private readonly int typeParameterCount;

            public NamespaceListResult(DefaultCodeCompletionObjectResolution resolution, int typeParameterCount) {
                this.resolution = resolution;
                this.typeParameterCount = typeParameterCount;
            }

            public void Add(ICodeCompletionObject ccObject) {
                if (ccObject.TypeParameters.Count == typeParameterCount
                    && Utility.IsNamespaceOrTypeDeclaration(ccObject.Classification)
                ) {
                    resolution.Add(ccObject, TypeSubstitutionMap.EmptyMap);
                }
            }
        }

        /// <summary>
        /// Filter for lookups inside a class or struct. A candidate must match the type-parameter
        /// count, be of a kind allowed by expectedMembers, and agree with explicitInterfaceName,
        /// which is null unless the last segment used the '#' form.
        /// </summary>
        private class ClassOrStructListResult : ICodeCompletionResult {
            private readonly DefaultCodeCompletionObjectResolution resolution;
            private readonly int typeParameterCount;
            private readonly string explicitInterfaceName;
            private readonly XmlCrefResolver.ExpectedMembers expectedMembers;

            public ClassOrStructListResult(DefaultCodeCompletionObjectResolution resolution
                , int typeParameterCount, string explicitInterfaceName, XmlCrefResolver.ExpectedMembers expectedMembers) {
                this.resolution = resolution;
                this.typeParameterCount = typeParameterCount;
                this.explicitInterfaceName = explicitInterfaceName;
                this.expectedMembers = expectedMembers;
            }

            public void Add(ICodeCompletionObject ccObject) {
                if (ccObject.TypeParameters.Count == typeParameterCount) {
                    CodeCompletionClassification c = ccObject.Classification;
                    // Nested types are accepted only when Type is expected and no interface name
                    // was given.
                    if (Utility.IsTypeDeclaration(c)) {
                        if ((expectedMembers & XmlCrefResolver.ExpectedMembers.Type) == 0) {
                            return;
                        }
                        if (explicitInterfaceName != null) {
                            return;
                        }
                    } else if (Utility.IsNontypeMember(c)) {
                        // Maps each member classification onto its ExpectedMembers bit. Symbol and
                        // cast operators share MethodOrOperator, and any other non-type
                        // classification is rejected.
                        switch (c) {
                            case CodeCompletionClassification.Field:
                                if ((expectedMembers & XmlCrefResolver.ExpectedMembers.Field) == 0) {
                                    return;
                                }
                                break;
                            case CodeCompletionClassification.Method:
                            case CodeCompletionClassification.SymbolOperator:
                            case CodeCompletionClassification.CastOperator:
                                if ((expectedMembers & XmlCrefResolver.ExpectedMembers.MethodOrOperator) == 0) {
                                    return;
                                }
                                break;
                            case CodeCompletionClassification.Property:
                                if ((expectedMembers & XmlCrefResolver.ExpectedMembers.Property) == 0) {
                                    return;
                                }
                                break;
                            case CodeCompletionClassification.Indexer:
                                if ((expectedMembers & XmlCrefResolver.ExpectedMembers.Indexer) == 0) {
                                    return;
                                }
                                break;
                            case CodeCompletionClassification.Event:
                                if ((expectedMembers & XmlCrefResolver.ExpectedMembers.Event) == 0) {
                                    return;
                                }
                                break;
                            case CodeCompletionClassification.TypeInitializer:
                                if ((expectedMembers & XmlCrefResolver.ExpectedMembers.TypeInitializer) == 0) {
                                    return;
                                }
                                break;
                            case CodeCompletionClassification.Constructor:
                                if ((expectedMembers & XmlCrefResolver.ExpectedMembers.Constructor) == 0) {
                                    return;
                                }
                                break;
                            case CodeCompletionClassification.Destructor:
                                if ((expectedMembers & XmlCrefResolver.ExpectedMembers.Destructor) == 0) {
                                    return;
                                }
                                break;
                            default:
                                return;
                        }

                        // With an interface name, the member must be of a kind that can implement
                        // an interface and must name one explicitly. Its interface type is
                        // composed with Instance_HashAt and compared with the text that came
                        // before the last '#' in the segment.
                        if (explicitInterfaceName != null) {
                            if (!Utility.IsInterfaceImplementable(c)) {
                                return;
                            }
                            GeneralName type = ccObject.ExplicitlyImplementedInterface;
                            if (type == null) {
                                return;
                            }
                            System.Text.StringBuilder sb = new System.Text.StringBuilder();
                            if (!XmlCrefComposer.TypeComposer.Instance_HashAt.ComposeType(sb, type
                                , new Resolver(new ResolutionContext(ccObject)), null, null)
                            ) {
                                return;
                            }
                            // The length test rejects most mismatches before ToString allocates a
                            // string.
                            if (explicitInterfaceName.Length != sb.Length
                                || explicitInterfaceName != sb.ToString()
                            ) {
                                return;
                            }
                        } else {
                            // Without an interface name, explicit implementations are skipped, so
                            // a plain member name finds only the ordinarily declared member.
                            if (Utility.IsInterfaceImplementable(c)
                                && ccObject.ExplicitlyImplementedInterface != null
                            ) {
                                return;
                            }
                        }
                    } else {
                        return;
                    }
                    resolution.Add(ccObject, TypeSubstitutionMap.EmptyMap);
                }
            }
        }

        /// <summary>
        /// Filter for lookups inside an interface: it keeps methods, properties, events and
        /// indexers with the matching type-parameter count. No expected-member set is passed in, so
        /// the kind letter is checked only by the final switch in Resolve.
        /// </summary>
        private class InterfaceListResult : ICodeCompletionResult {
            private readonly DefaultCodeCompletionObjectResolution resolution;
            private readonly int typeParameterCount;

            public InterfaceListResult(DefaultCodeCompletionObjectResolution resolution, int typeParameterCount) {
                this.resolution = resolution;
                this.typeParameterCount = typeParameterCount;
            }

            public void Add(ICodeCompletionObject ccObject) {
                if (ccObject.TypeParameters.Count == typeParameterCount) {
                    switch (ccObject.Classification) {
                        case CodeCompletionClassification.Method:
                        case CodeCompletionClassification.Property:
                        case CodeCompletionClassification.Event:
                        case CodeCompletionClassification.Indexer:
                            break;
                        default:
                            return;
                    }
                    resolution.Add(ccObject, TypeSubstitutionMap.EmptyMap);
                }
            }
        }

        /// <summary>
        /// Filter for lookups inside an enum: it keeps only enum members without type parameters,
        /// so any non-zero backtick count finds nothing here.
        /// </summary>
        private class EnumListResult : ICodeCompletionResult {
            private readonly DefaultCodeCompletionObjectResolution resolution;

            public EnumListResult(DefaultCodeCompletionObjectResolution resolution) {
                this.resolution = resolution;
            }

            public void Add(ICodeCompletionObject ccObject) {
                if (ccObject.TypeParameters.Count == 0
                    && ccObject.Classification == CodeCompletionClassification.EnumMember
                ) {
                    resolution.Add(ccObject, TypeSubstitutionMap.EmptyMap);
                }
            }
        }


        /// <summary>
        /// Roots of every lookup, each paired with an empty substitution map so that together they
        /// form the first segment's set of containers.
        /// </summary>
        private readonly ObjectResolutionItem[] compilationUnitObjects;

        /// <summary>
        /// Rejects a null array and any entry that is null or not a compilation unit. An empty
        /// array is accepted, and then every well-formed cref resolves to nothing.
        /// </summary>
        public XmlCrefResolver(params ICodeCompletionObject[] compilationUnitObjects) {
            if (compilationUnitObjects == null) {
                throw new ArgumentNullException("compilationUnitObjects");
            }
            this.compilationUnitObjects = new ObjectResolutionItem[compilationUnitObjects.Length];
            for (int i = 0, count = compilationUnitObjects.Length; i < count; i++) {
                ICodeCompletionObject ccObject = compilationUnitObjects[i];
                if (ccObject == null
                    || ccObject.Classification != CodeCompletionClassification.CompilationUnit
                ) {
                    throw new System.ArgumentException(string.Empty, "compilationUnitObjects");
                }
                this.compilationUnitObjects[i] = new ObjectResolutionItem(ccObject
                    , TypeSubstitutionMap.EmptyMap);
            }
        }

        /// <summary>
        /// Parsing peels the cref from the outside in: kind prefix, then the '~' suffix, then the
        /// parameter list, then the dot path. Example: "M:N.C.op_Explicit(N.C)~System.Int32" gives
        /// kind 'M', suffix "System.Int32", the single parameter "N.C" and the path N, C,
        /// op_Explicit.
        /// </summary>
        public ICodeCompletionObjectResolution Resolve(string cref) {
            if (cref == null) {
                throw new ArgumentNullException("cref");
            }

            // A colon is required. Only a colon at index 1 carries a kind letter; for any other
            // position the kind is '!' and the text before the colon is dropped.
            int i = cref.IndexOf(':');
            if (i < 0) {
                throw new ArgumentException(string.Empty, "cref");
            }

            int count;
            char kind;
            if (i == 1) {
                kind = cref[0];
                // N, T, F, P, M and E select namespace, type, field, property or indexer,
                // method-like member and event below. D passes this check but is rejected once the
                // last segment is parsed, and '!' accepts any kind.
                if ("NTDFPME!".IndexOf(kind) < 0) {
                    throw new ArgumentException(string.Empty, "cref");
                }
            } else {
                kind = '!';
            }
            cref = cref.Substring(i + 1);

            string explicitInterfaceName;
            // The text after '~' is kept in explicitInterfaceName and is allowed only for M and
            // '!'. The final switch requires it for cast operators, where it is the expected
            // return type, and refuses it for the other method-like members.
            i = cref.IndexOf('~');
            if (i < 0) {
                explicitInterfaceName = string.Empty;
            } else {
                if ("M!".IndexOf(kind) < 0) {
                    throw new ArgumentException(string.Empty, "cref");
                }
                explicitInterfaceName = cref.Substring(i + 1);
                cref = cref.Substring(0, i);
            }

            string[] parameters;
            // The list must run from the first '(' to a ')' at the very end, and its content is
            // split on top-level commas. An unbalanced brace inside makes ParseFormalParameters
            // return null, which is reported as a malformed cref.
            i = cref.IndexOf('(');
            if (i < 0) {
                parameters = EmptyStrings;
            } else {
                count = cref.Length;
                if (cref[count - 1] != ')') {
                    throw new ArgumentException(string.Empty, "cref");
                }
                parameters = ParseFormalParameters(cref.Substring(i + 1, count - i - 2), 0, 0);
                if (parameters == null) {
                    throw new System.ArgumentException(string.Empty, "cref");
                }
                cref = cref.Substring(0, i);
            }


            // Only types, properties, method-like members and '!' may carry a parameter list; a
            // type with a parameter list still fails at the final check.
            if (parameters.Length > 0 && "TPM!".IndexOf(kind) < 0) {
                throw new System.ArgumentException(string.Empty, "cref");
            }


            // Dots inside the parameter list were removed along with it, so splitting on '.'
            // yields only path segments. An empty segment, as produced by "N..C" or a trailing
            // dot, is malformed.
            string[] items = cref.Split('.');

            // State carried between segments: the containers to search (objects), their
            // classification, and the newest resolution, which becomes the result after the last
            // segment.
            DefaultCodeCompletionObjectResolution rslv = null;
            CodeCompletionClassification classification = CodeCompletionClassification.CompilationUnit;
            IEnumerable<ObjectResolutionItem> objects = compilationUnitObjects;
            for (int j = 0, cnt = items.Length; j < cnt; j++) {
                string item = items[j];

                ICodeCompletionResult result;
                if (item.Length == 0) {
                    throw new System.ArgumentException(string.Empty, "cref");
                }

                int typeParameterCount;
                string explicitInterfaceName2;
                XmlCrefResolver.ExpectedMembers expectedMembers;

                // Every segment before the last must name a namespace or type, with an optional
                // backtick suffix giving its type-parameter count. The count is parsed as digits
                // only. Example: "List`1" looks up List with one type parameter, while "List`",
                // "List`-1" or "List`x" is malformed.
                if (j < cnt - 1) {
                    i = item.IndexOf('`');
                    if (i < 0) {
                        typeParameterCount = 0;
                    } else {
                        try {
                            typeParameterCount = int.Parse(item.Substring(i + 1), NumberStyles.None
                                , CultureInfo.InvariantCulture);
                        } catch {
                            throw new System.ArgumentException(string.Empty, "cref");
                        }
                        item = item.Substring(0, i);
                    }
                    explicitInterfaceName2 = null;
                    expectedMembers = ExpectedMembers.Type;
                } else if (item[0] != '#') {
                    i = item.LastIndexOf('#');
                    if (i < 0) {
                        explicitInterfaceName2 = null;
                        switch (kind) {
                            case 'N':
                                expectedMembers = ExpectedMembers.Namespace;
                                break;
                            case 'T':
                                expectedMembers = ExpectedMembers.Type;
                                break;
                            case 'D':
                                throw new NotSupportedException();
                            case 'F':
                                expectedMembers = ExpectedMembers.Field;
                                break;
                            case 'P':
                                // A property cref with parameters names an indexer. Indexers are
                                // looked up under the empty name, so the written name is
                                // discarded.
                                if (parameters.Length == 0) {
                                    expectedMembers = ExpectedMembers.Property;
                                } else {
                                    expectedMembers = ExpectedMembers.Indexer;
                                    item = string.Empty;
                                }
                                break;
                            case 'M':
                                // Finalize with no parameters is the destructor, which is also
                                // looked up under the empty name; Finalize with parameters stays
                                // an ordinary method.
                                if (item != "Finalize" || parameters.Length > 0) {
                                    expectedMembers = ExpectedMembers.MethodOrOperator;
                                } else {
                                    expectedMembers = ExpectedMembers.Destructor;
                                    item = string.Empty;
                                }
                                break;
                            case 'E':
                                expectedMembers = ExpectedMembers.Event;
                                break;
                            case '!':
                                expectedMembers = ExpectedMembers.All;
                                break;
                            default:
                                throw new System.ArgumentException(string.Empty, "cref");
                        }
                    } else {
                        // Explicit-interface form: the text before the last '#' is the interface
                        // name, and the rest is the member name. Only P, M, E and '!' allow this
                        // form, and for M every method-like kind is expected.
                        switch (kind) {
                            case 'P':
                                if (parameters.Length == 0) {
                                    expectedMembers = ExpectedMembers.Property;
                                } else {
                                    expectedMembers = ExpectedMembers.Indexer;
                                }
                                break;
                            case 'M':
                                expectedMembers = ExpectedMembers.MethodOrOperator | ExpectedMembers.TypeInitializer
                                    | ExpectedMembers.Constructor | ExpectedMembers.Destructor;
                                break;
                            case 'E':
                                expectedMembers = ExpectedMembers.Event;
                                break;
                            case '!':
                                expectedMembers = ExpectedMembers.All;
                                break;
                            default:
                                throw new System.ArgumentException(string.Empty, "cref");
                        }
                        explicitInterfaceName2 = item.Substring(0, i);
                        if (explicitInterfaceName2 == null) {
                            throw new System.ArgumentException(string.Empty, "cref");
                        }
                        item = item.Substring(i + 1);
                        // An explicitly implemented indexer is likewise looked up under the empty
                        // name.
                        if (expectedMembers == ExpectedMembers.Indexer) {
                            item = string.Empty;
                        }
                    }

                    // A single backtick gives a type's parameter count and needs Type in the
                    // expected set. A double backtick gives a method's type-parameter count and
                    // needs MethodOrOperator. Example: "Select``2" expects a generic method with
                    // two type parameters; with kind F, either form is malformed.
                    i = item.IndexOf('`');
                    if (i < 0) {
                        typeParameterCount = 0;
                    } else {
                        int j2 = i + 1;
                        if (j2 < item.Length && item[j2] == '`') {
                            if ((expectedMembers & ExpectedMembers.MethodOrOperator) == 0) {
                                throw new System.ArgumentException(string.Empty, "cref");
                            }
                            j2++;
                        } else {
                            if ((expectedMembers & ExpectedMembers.Type) == 0) {
                                throw new System.ArgumentException(string.Empty, "cref");
                            }
                        }
                        try {
                            typeParameterCount = int.Parse(item.Substring(j2), NumberStyles.None
                                , CultureInfo.InvariantCulture);
                        } catch {
                            throw new System.ArgumentException(string.Empty, "cref");
                        }
                        item = item.Substring(0, i);
                    }
                } else {
                    // A last segment starting with '#' names a constructor or a type initializer,
                    // so the container must be a type; otherwise the cref resolves to nothing
                    // rather than being reported as malformed. Only #ctor and #cctor are
                    // recognised, and both are looked up under the empty name.
                    if (!Utility.IsTypeDeclaration(classification)) {
                        return DefaultResolutions.EmptyObjectResolution;
                    }
                    if ("M!".IndexOf(kind) < 0) {
                        throw new System.ArgumentException(string.Empty, "cref");
                    }
                    switch (item) {
                        case "#cctor":
                            expectedMembers = ExpectedMembers.TypeInitializer;
                            break;
                        case "#ctor":
                            expectedMembers = ExpectedMembers.Constructor;
                            break;
                        default:
                            throw new System.ArgumentException(string.Empty, "cref");
                    }
                    item = string.Empty;
                    typeParameterCount = 0;
                    explicitInterfaceName2 = null;
                }

                // A fresh resolution is created for each segment. Every container in objects is
                // searched, so a namespace found in several compilation units contributes the
                // members of all its parts.
                rslv = new DefaultCodeCompletionObjectResolution();
                switch (classification) {
                    // Namespace-level lookups list both namespaces and types; class and struct
                    // lookups list nested types and non-type members; interfaces and enums list
                    // only non-type members. Any other container classification ends the walk with
                    // nothing.
                    case CodeCompletionClassification.CompilationUnit:
                    case CodeCompletionClassification.Namespace:
                        result = new NamespaceListResult(rslv, typeParameterCount);
                        foreach (ObjectResolutionItem o in objects) {
                            ICodeCompletionContainer container = o.Object.Container;
                            container.ListNamespaces(item, result);
                            container.ListTypes(item, result);
                        }
                        break;
                    case CodeCompletionClassification.Class:
                    case CodeCompletionClassification.Struct:
                        result = new ClassOrStructListResult(rslv, typeParameterCount
                            , explicitInterfaceName2, expectedMembers);
                        foreach (ObjectResolutionItem o in objects) {
                            ICodeCompletionContainer container = o.Object.Container;
                            container.ListTypes(item, result);
                            container.ListNontypeMembers(item, result);
                        }
                        break;
                    case CodeCompletionClassification.Interface:
                        result = new InterfaceListResult(rslv, typeParameterCount);
                        foreach (ObjectResolutionItem o in objects) {
                            ICodeCompletionContainer container = o.Object.Container;
                            container.ListNontypeMembers(item, result);
                        }
                        break;
                    case CodeCompletionClassification.Enum:
                        result = new EnumListResult(rslv);
                        foreach (ObjectResolutionItem o in objects) {
                            ICodeCompletionContainer container = o.Object.Container;
                            container.ListNontypeMembers(item, result);
                        }
                        break;
                    default:
                        return DefaultResolutions.EmptyObjectResolution;
                }
                // The walk ends with the empty resolution when nothing was found or the result is
                // not classification-consistent, because the next segment's filter is chosen from
                // the representant's classification alone.
                if (rslv.Count == 0 || !rslv.IsClassificationConsistent) {
                    return DefaultResolutions.EmptyObjectResolution;
                }

                // The found objects become the containers searched for the next segment.
                classification = rslv.Representant.Object.Classification;
                objects = rslv;
            }

            if (rslv == null) {
                return DefaultResolutions.EmptyObjectResolution;
            }

            // The final candidates must suit the kind letter. Enums, delegates, fields,
            // properties, events, destructors and type initializers need exactly one candidate.
            // Indexers, methods, constructors and operators go through ResolveFormalParameters,
            // which narrows the overloads by their parameter texts.
            CodeCompletionClassification c = rslv.Representant.Object.Classification;
            switch (c) {
                case CodeCompletionClassification.Namespace:
                    if ("N!".IndexOf(kind) >= 0) {
                        return rslv;
                    }
                    break;
                case CodeCompletionClassification.Class:
                case CodeCompletionClassification.Struct:
                case CodeCompletionClassification.Interface:
                    // Classes, structs and interfaces are returned without a count check, so
                    // several candidates may come back together.
                    if ("T!".IndexOf(kind) >= 0 && parameters.Length == 0) {
                        return rslv;
                    }
                    break;
                case CodeCompletionClassification.Enum:
                    if ("T!".IndexOf(kind) >= 0 && parameters.Length == 0 && rslv.Count == 1) {
                        return rslv;
                    }
                    break;
                case CodeCompletionClassification.Delegate:
                    if ("T!".IndexOf(kind) >= 0 && parameters.Length == 0 && rslv.Count == 1) {
                        return rslv;
                    }
                    break;
                case CodeCompletionClassification.Field:
                case CodeCompletionClassification.EnumMember:
                    if ("F!".IndexOf(kind) >= 0 && parameters.Length == 0 && rslv.Count == 1) {
                        return rslv;
                    }
                    break;
                case CodeCompletionClassification.Property:
                    if ("P!".IndexOf(kind) >= 0 && parameters.Length == 0 && rslv.Count == 1) {
                        return rslv;
                    }
                    break;
                case CodeCompletionClassification.Indexer:
                    if ("P!".IndexOf(kind) >= 0) {
                        return ResolveFormalParameters(rslv, parameters, string.Empty);
                    }
                    break;
                case CodeCompletionClassification.Method:
                    if ("M!".IndexOf(kind) >= 0 && explicitInterfaceName.Length == 0) {
                        return ResolveFormalParameters(rslv, parameters, string.Empty);
                    }
                    break;
                case CodeCompletionClassification.Constructor:
                    if ("M!".IndexOf(kind) >= 0 && explicitInterfaceName.Length == 0) {
                        return ResolveFormalParameters(rslv, parameters, string.Empty);
                    }
                    break;
                case CodeCompletionClassification.Destructor:
                    if ("M!".IndexOf(kind) >= 0 && explicitInterfaceName.Length == 0 && parameters.Length == 0
                        && rslv.Count == 1
                    ) {
                        return rslv;
                    }
                    break;
                case CodeCompletionClassification.TypeInitializer:
                    if ("M!".IndexOf(kind) >= 0 && explicitInterfaceName.Length == 0 && parameters.Length == 0
                        && rslv.Count == 1
                    ) {
                        return rslv;
                    }
                    break;
                case CodeCompletionClassification.SymbolOperator:
                    if ("M!".IndexOf(kind) >= 0 && explicitInterfaceName.Length == 0) {
                        return ResolveFormalParameters(rslv, parameters, string.Empty);
                    }
                    break;
                case CodeCompletionClassification.CastOperator:
                    // Cast operators need the '~' text, which is compared with each overload's
                    // composed return type.
                    if ("M!".IndexOf(kind) >= 0 && explicitInterfaceName.Length > 0) {
                        return ResolveFormalParameters(rslv, parameters, explicitInterfaceName);
                    }
                    break;
                case CodeCompletionClassification.Event:
                    if ("E!".IndexOf(kind) >= 0 && parameters.Length == 0 && rslv.Count == 1) {
                        return rslv;
                    }
                    break;
            }
            // A classification with no case here, or a case whose conditions fail, resolves to
            // nothing.
            return DefaultResolutions.EmptyObjectResolution;
        }

        /// <summary>
        /// Splits on commas outside braces by recursing at each top-level comma with resultIndex +
        /// 1. The deepest call allocates the array, sized by how many parameters it has counted,
        /// and each caller fills its own slot on the way back. It returns null on a stray '}' or an
        /// unclosed '{'. Example: "A{B,C},D" skips "{B,C}", splits at index 6, and yields
        /// ["A{B,C}", "D"].
        /// </summary>
        private string[] ParseFormalParameters(string parameters, int index, int resultIndex) {
            int i = index;
            for (; ; ) {
                i = parameters.IndexOfAny(BracesComma, i);
                if (i < 0) {
                    break;
                }

                switch (parameters[i]) {
                    case ',':
                        string[] r = ParseFormalParameters(parameters, i + 1, resultIndex + 1);
                        if (r == null) {
                            return null;
                        }
                        r[resultIndex] = parameters.Substring(index, i - index);
                        return r;
                    case '{':
                        i = SkipAfterBraceParenthesisPair(parameters, i + 1);
                        if (i < 0) {
                            return null;
                        }
                        break;
                    case '}':
                        return null;
                    default:
                        throw new InvalidOperationException();
                }
            }

            string[] result = new string[resultIndex + 1];
            result[resultIndex] = parameters.Substring(index);
            return result;
        }

        /// <summary>
        /// Returns the index just past the '}' that closes a '{' whose content starts at index,
        /// skipping nested pairs recursively, or a negative value if the brace is never closed.
        /// Example: for "{X{Y}}" called at 1, the inner pair is skipped up to index 5, and 6 is
        /// returned.
        /// </summary>
        private int SkipAfterBraceParenthesisPair(string parameters, int index) {
            for (; ; ) {
                index = parameters.IndexOfAny(Braces, index);
                if (index < 0) {
                    return index;
                }

                switch (parameters[index]) {
                    case '{':
                        index = SkipAfterBraceParenthesisPair(parameters, index + 1);
                        if (index < 0) {
                            return index;
                        }
                        break;
                    case '}':
                        return index + 1;
                    default:
                        throw new InvalidOperationException();
                }
            }
        }

        /// <summary>
        /// Narrows a set of overloads to the one whose parameters, and for cast operators whose
        /// return type, match. A single candidate is tested directly and the original resolution is
        /// returned. Otherwise exactly one match must exist, and zero matches or two or more give
        /// the empty resolution.
        /// </summary>
        private ICodeCompletionObjectResolution ResolveFormalParameters(ICodeCompletionObjectResolution resolution
            , string[] parameters, string returnType) {
            if (resolution.Count == 1) {
                ObjectResolutionItem item = resolution.Representant;
                if (!ResolveFormalParameters(item, parameters, returnType)) {
                    return DefaultResolutions.EmptyObjectResolution;
                }
                return resolution;
            }

            // The scan stops at the second match, since an ambiguous cref cannot resolve.
            ObjectResolutionItem representant = null;
            foreach (ObjectResolutionItem item in resolution) {
                if (ResolveFormalParameters(item, parameters, returnType)) {
                    if (representant == null) {
                        representant = item;
                    } else {
                        representant = null;
                        break;
                    }
                }
            }
            // The single match is copied into a new resolution together with its substitution map.
            if (representant != null) {
                DefaultCodeCompletionObjectResolution rslv = new DefaultCodeCompletionObjectResolution();
                rslv.Add(representant.Object, representant.SubstitutionMap);
                return rslv;
            }
            return DefaultResolutions.EmptyObjectResolution;
        }

        /// <summary>
        /// Builds a new comparer for each candidate, so candidates share no builder, resolver or
        /// type-parameter lists.
        /// </summary>
        private bool ResolveFormalParameters(ObjectResolutionItem item, string[] parameters, string returnType) {
            return new FormalParametersComparer(item.Object, parameters, returnType).Test();
        }
    }
}
