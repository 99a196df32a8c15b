using System;
using System.Collections.Generic;
using System.Text;

namespace MELMEREN.CodeCompletion.XmlDoc {
    /// <summary>
    /// Composes the XML-documentation cref (documentation ID, such as "M:Ns.Type`1.Method(System.Int32)")
    /// of a code-completion object; <see cref="XmlCrefResolver"/> reads the same form back.
    /// </summary>
    public sealed class XmlCrefComposer {
        /// <summary>
        /// The composer; it keeps no state.
        /// </summary>
        public static readonly XmlCrefComposer Instance = new XmlCrefComposer();

        private XmlCrefComposer() {
        }

        /// <summary>
        /// Composes the type written in a signature (a parameter or return type) the way crefs
        /// write it: full names, generic arguments in braces, type parameters as "`n" (of types)
        /// and "``n" (of methods). The two instances differ in the separators: "." and "," in
        /// parameter lists, "#" and "@" in the interface qualifier of an explicit member name.
        /// </summary>
        public sealed class TypeComposer {
            public static readonly TypeComposer Instance_DotComma = new TypeComposer('.', ',');
            public static readonly TypeComposer Instance_HashAt = new TypeComposer('#', '@');

            private readonly char dot;
            private readonly char comma;

            private TypeComposer(char dot, char comma) {
                this.dot = dot;
                this.comma = comma;
            }

            /// <summary>
            /// Appends the type named by <paramref name="name"/>; see the <see cref="ITypeLiteral"/> overload.
            /// </summary>
            public bool ComposeType(StringBuilder sb, GeneralName name, Resolver resolver
                , IList<ICodeCompletionObject> typeTypeParams, IList<ICodeCompletionObject> methodTypeParams) {
                return ComposeType(sb, new DefaultTypeLiteralName(name), resolver, typeTypeParams, methodTypeParams);
            }

            /// <summary>
            /// Appends <paramref name="type"/> to <paramref name="sb"/>. Names are resolved with
            /// <paramref name="resolver"/>; a type parameter is written by its index in
            /// <paramref name="methodTypeParams"/> ("``n") or else in <paramref name="typeTypeParams"/> ("`n").
            /// </summary>
            /// <returns><c>false</c> when the type does not resolve (sb then holds a partial text).</returns>
            public bool ComposeType(StringBuilder sb, ITypeLiteral type, Resolver resolver
                , IList<ICodeCompletionObject> typeTypeParams, IList<ICodeCompletionObject> methodTypeParams) {
                switch (type.Category) {
                    case TypeLiteralCategory.Array:
                        if (!ComposeType(sb, type.Type, resolver, typeTypeParams, methodTypeParams)) {
                            return false;
                        }
                        // A vector is "[]"; a multi-dimensional array gives each dimension a lower bound.
                        if (type.ArrayDimensions == 1) {
                            sb.Append("[]");
                        } else {
                            sb.Append('[');
                            for (int i = 0; i < type.ArrayDimensions; i++) {
                                if (i > 0) {
                                    sb.Append(comma);
                                }
                                sb.Append("0:");
                            }
                            sb.Append(']');
                        }
                        return true;
                    case TypeLiteralCategory.Pointer:
                        if (!ComposeType(sb, type.Type, resolver, typeTypeParams, methodTypeParams)) {
                            return false;
                        }
                        sb.Append('*');
                        return true;
                    case TypeLiteralCategory.Nullable:
                        sb.Append("System").Append(dot).Append("Nullable{");
                        if (!ComposeType(sb, type.Type, resolver, typeTypeParams, methodTypeParams)) {
                            return false;
                        }
                        sb.Append('}');
                        return true;
                    case TypeLiteralCategory.Builtin:
                    case TypeLiteralCategory.Name:
                        break;
                    default:
                        return false;
                }

                ICodeCompletionObjectResolution resolution = resolver.ResolveTypeLiteral(type, false);
                if (resolution.Count == 0) {
                    return false;
                }
                ICodeCompletionObject ccObject = resolution.Representant.Object;
                if (ccObject.Classification == CodeCompletionClassification.TypeParameter) {
                    int index = IndexOf(methodTypeParams, ccObject);
                    if (index >= 0) {
                        sb.Append("``").Append(index);
                        return true;
                    }
                    index = IndexOf(typeTypeParams, ccObject);
                    if (index < 0) {
                        return false;
                    }
                    sb.Append('`').Append(index);
                    return true;
                }
                if (!Utility.IsTypeDeclaration(ccObject.Classification)) {
                    return false;
                }

                // The type arguments written on the last part of the name belong to the type itself.
                SimpleName.TypeArgumentCollection typeArguments = null;
                if (type.Category == TypeLiteralCategory.Name) {
                    QualName last = type.Name;
                    while (last.Tail != null) {
                        last = last.Tail;
                    }
                    typeArguments = last.Name.TypeArguments;
                }
                AppendPath(sb, ccObject.Parent, dot);
                sb.Append(ccObject.Name);
                int count = ccObject.TypeParameters.Count;
                if (count > 0) {
                    if (typeArguments == null || typeArguments.Count != count) {
                        return false;
                    }
                    sb.Append('{');
                    for (int i = 0; i < count; i++) {
                        if (i > 0) {
                            sb.Append(comma);
                        }
                        if (!ComposeType(sb, typeArguments[i], resolver, typeTypeParams, methodTypeParams)) {
                            return false;
                        }
                    }
                    sb.Append('}');
                }
                return true;
            }

            private static int IndexOf(IList<ICodeCompletionObject> list, ICodeCompletionObject ccObject) {
                if (list != null) {
                    for (int i = 0; i < list.Count; i++) {
                        if (object.ReferenceEquals(list[i], ccObject) || object.Equals(list[i].UnderlyingObject, ccObject.UnderlyingObject)) {
                            return i;
                        }
                    }
                }
                return -1;
            }
        }

        /// <summary>
        /// Appends the names of the namespaces and types from the compilation unit down to
        /// <paramref name="ccObject"/>, each followed by <paramref name="dot"/>; generic types
        /// get their arity ("`n").
        /// </summary>
        private static void AppendPath(StringBuilder sb, ICodeCompletionObject ccObject, char dot) {
            if (ccObject == null || ccObject.Classification == CodeCompletionClassification.CompilationUnit) {
                return;
            }
            AppendPath(sb, ccObject.Parent, dot);
            if (ccObject.Name.Length == 0) {
                return;
            }
            sb.Append(ccObject.Name);
            if (ccObject.TypeParameters.Count > 0 && Utility.IsTypeDeclaration(ccObject.Classification)) {
                sb.Append('`').Append(ccObject.TypeParameters.Count);
            }
            sb.Append(dot);
        }

        /// <summary>
        /// Composes the cref of a namespace, type or member: "N:", "T:", "M:", "P:", "F:" or "E:"
        /// followed by the full name, the generic arity, and the parameter list of methods and
        /// indexers ("~" and the return type for conversion operators).
        /// </summary>
        /// <exception cref="ArgumentNullException"><paramref name="ccObject"/> is <see langword="null"/>.</exception>
        /// <exception cref="ArgumentException"><paramref name="ccObject"/> has no cref (e.g. a local variable).</exception>
        public string Compose(ICodeCompletionObject ccObject) {
            if (ccObject == null) {
                throw new ArgumentNullException("ccObject");
            }
            CodeCompletionClassification classification = ccObject.Classification;
            StringBuilder sb = new StringBuilder();
            if (Utility.IsNamespace(classification)) {
                sb.Append("N:");
                AppendPath(sb, ccObject, '.');
                if (sb.Length > 2) {
                    sb.Length--;
                }
                return sb.ToString();
            }
            if (Utility.IsTypeDeclaration(classification)) {
                sb.Append("T:");
                AppendPath(sb, ccObject, '.');
                sb.Length--;
                return sb.ToString();
            }

            string name = ccObject.Name;
            bool parameters = false;
            switch (classification) {
                case CodeCompletionClassification.Field:
                case CodeCompletionClassification.EnumMember:
                    sb.Append("F:");
                    break;
                case CodeCompletionClassification.Event:
                    sb.Append("E:");
                    break;
                case CodeCompletionClassification.Property:
                    sb.Append("P:");
                    break;
                case CodeCompletionClassification.Indexer:
                    sb.Append("P:");
                    if (name.Length == 0) {
                        name = "Item";
                    }
                    parameters = true;
                    break;
                case CodeCompletionClassification.Method:
                case CodeCompletionClassification.SymbolOperator:
                case CodeCompletionClassification.CastOperator:
                    sb.Append("M:");
                    parameters = true;
                    break;
                case CodeCompletionClassification.Constructor:
                    sb.Append("M:");
                    name = "#ctor";
                    parameters = true;
                    break;
                case CodeCompletionClassification.TypeInitializer:
                    sb.Append("M:");
                    name = "#cctor";
                    break;
                case CodeCompletionClassification.Destructor:
                    sb.Append("M:");
                    name = "Finalize";
                    break;
                default:
                    throw new ArgumentException("No cref for '" + ccObject + "'.", "ccObject");
            }
            AppendPath(sb, ccObject.Parent, '.');

            List<ICodeCompletionObject> typeTypeParams = null;
            List<ICodeCompletionObject> methodTypeParams = null;
            for (ICodeCompletionObject p = ccObject.Parent; p != null && p.Classification != CodeCompletionClassification.CompilationUnit; p = p.Parent) {
                ICodeCompletionParameters tps = p.TypeParameters;
                for (int i = tps.Count - 1; i >= 0; i--) {
                    (typeTypeParams ?? (typeTypeParams = new List<ICodeCompletionObject>())).Insert(0, tps[i]);
                }
            }
            Resolver resolver = new Resolver(new ResolutionContext(ccObject));

            // Only the members that can implement an interface member are asked for one; the
            // others (constructors, fields, operators) throw, as the resolver's lookup expects.
            if (Utility.IsInterfaceImplementable(classification) && ccObject.ExplicitlyImplementedInterface != null) {
                if (!TypeComposer.Instance_HashAt.ComposeType(sb, ccObject.ExplicitlyImplementedInterface, resolver, typeTypeParams, null)) {
                    throw new ArgumentException("Interface of '" + ccObject + "' does not resolve.", "ccObject");
                }
                sb.Append('#');
            }
            sb.Append(name);
            if (classification == CodeCompletionClassification.Method && ccObject.TypeParameters.Count > 0) {
                sb.Append("``").Append(ccObject.TypeParameters.Count);
                methodTypeParams = new List<ICodeCompletionObject>();
                for (int i = 0; i < ccObject.TypeParameters.Count; i++) {
                    methodTypeParams.Add(ccObject.TypeParameters[i]);
                }
            }
            if (parameters) {
                ICodeCompletionParameters formalParameters = ccObject.FormalParameters;
                if (formalParameters.Count > 0) {
                    sb.Append('(');
                    for (int i = 0; i < formalParameters.Count; i++) {
                        if (i > 0) {
                            sb.Append(',');
                        }
                        ICodeCompletionObject formalParameter = formalParameters[i];
                        ComposeOrError(sb, formalParameter.Type, resolver, typeTypeParams, methodTypeParams);
                        if ((formalParameter.Additionals & CodeCompletionAdditionals.ParameterOut) != 0) {
                            sb.Append('@');
                        }
                    }
                    sb.Append(')');
                }
                if (classification == CodeCompletionClassification.CastOperator) {
                    sb.Append('~');
                    ComposeOrError(sb, ccObject.Type, resolver, typeTypeParams, methodTypeParams);
                }
            }
            return sb.ToString();
        }

        private static void ComposeOrError(StringBuilder sb, ITypeLiteral type, Resolver resolver
            , List<ICodeCompletionObject> typeTypeParams, List<ICodeCompletionObject> methodTypeParams) {
            if (!TypeComposer.Instance_DotComma.ComposeType(sb, type, resolver, typeTypeParams, methodTypeParams)) {
                throw new ArgumentException("Type '" + type + "' does not resolve.", "type");
            }
        }
    }
}
