using System;

namespace MELMEREN.CodeCompletion {
	/// <summary>
	/// An abstract base class for implementing the <see cref="IResolverOrigins"/> interface.
	/// </summary>
	/// <remarks>
	/// <para>
	/// Two implementations are defined: <see cref="Default"/>, and <see cref="Empty"/>.</para>
	/// </remarks>
	public abstract class AbstractResolverOrigins : IResolverOrigins {
		/// <summary>
		/// An empty implementation of <see cref="IResolverOrigins"/>. All resolutions made with this
		/// object are empty resolutions.
		/// </summary>
		public static readonly IResolverOrigins Empty = new EmptyImplementation();

		/// <summary>
		/// A default implementation of <see cref="IResolverOrigins"/>. With this implementation <see cref="SystemObjectResolution"/>
		/// and <see cref="SystemArrayResolution"/> return the resolution of <c>System.Object</c> and <c>System.Array</c>
		/// respectively; <see cref="SystemNullableResolution"/> returns the resolution of <c>System.Nullable</c> constructed
		/// with the given underlying type; <see cref="BuiltinTypeResolution"/> resolves a keyword to a builtin type (e.g. <c>string</c> to <c>System.String</c>);
		/// <see cref="ExternAliasResolution"/> resolves the extern alias to an empty resolution; <see cref="CompilationUnitProvider"/> is
		/// a <see cref="ChainCompilationUnitProvider"/>.
		/// </summary>
		public static readonly IResolverOrigins Default = new DefaultImplementation();

		public abstract ICompilationUnitProvider CompilationUnitProvider {
			get;
		}

		public abstract ICodeCompletionObjectResolution SystemObjectResolution(Resolver resolver);

		public abstract ICodeCompletionObjectResolution SystemArrayResolution(Resolver resolver);

		public abstract ICodeCompletionObjectResolution SystemNullableResolution(Resolver resolver, ITypeLiteral underlyingType);

		public abstract ICodeCompletionObjectResolution BuiltinTypeResolution(Resolver resolver, string keyword);

		public abstract ICodeCompletionObjectResolution ExternAliasResolution(Resolver resolver, string externAlias);

		/// <summary>
		/// Returns the name that SystemNullableResolution resolves, so an override here changes
		/// what the default resolution looks up.
		/// </summary>
		public abstract GeneralName ImplementingTypeNameNullable(ITypeLiteral underlyingType);

		/// <summary>
		/// Returns null when the keyword is not a builtin. The default resolution then yields an
		/// empty resolution and does not call the resolver.
		/// </summary>
		public abstract GeneralName ImplementingTypeNameBuiltin(string keyword);

		/// <summary>
		/// An empty implementation of <see cref="IResolverOrigins"/>. All resolutions made with this
		/// object are empty resolutions.
		/// </summary>
		public class EmptyImplementation : AbstractResolverOrigins {
			/// <summary>
			/// The empty instance of <see cref="ICompilationUnitProvider"/>.
			/// </summary>
			public override ICompilationUnitProvider CompilationUnitProvider {
				get { return AbstractCompilationUnitProvider.Empty; }
			}

			/// <summary>
			/// Does not do anything.
			/// </summary>
			public override ICodeCompletionObjectResolution SystemObjectResolution(Resolver resolver) {
				return DefaultResolutions.EmptyObjectResolution;
			}

			/// <summary>
			/// Does not do anything.
			/// </summary>
			public override ICodeCompletionObjectResolution SystemArrayResolution(Resolver resolver) {
				return DefaultResolutions.EmptyObjectResolution;
			}

			/// <summary>
			/// Does not do anything.
			/// </summary>
			public override ICodeCompletionObjectResolution SystemNullableResolution(Resolver resolver, ITypeLiteral underlyingType) {
				return DefaultResolutions.EmptyObjectResolution;
			}

			/// <summary>
			/// Does not do anything.
			/// </summary>
			public override ICodeCompletionObjectResolution BuiltinTypeResolution(Resolver resolver, string keyword) {
				return DefaultResolutions.EmptyObjectResolution;
			}

			/// <summary>
			/// Does not do anything.
			/// </summary>
			public override ICodeCompletionObjectResolution ExternAliasResolution(Resolver resolver, string externAlias) {
				return DefaultResolutions.EmptyObjectResolution;
			}

			/// <summary>
			/// Do nothing.
			/// </summary>
			public override GeneralName ImplementingTypeNameNullable(ITypeLiteral underlyingType) {
				// Returns null rather than throwing, so a null underlying type is accepted here
				// even though the default implementation rejects it.
				return null;
			}

			/// <summary>
			/// Does not do anything.
			/// </summary>
			public override GeneralName ImplementingTypeNameBuiltin(string keyword) {
				return null;
			}
		}

		/// <summary>
		/// A default implemenetation of <see cref="IResolverOrigins"/>. With this implementation <see cref="SystemObjectResolution"/>
		/// and <see cref="SystemArrayResolution"/> return the resolution of <c>System.Object</c> and <c>System.Array</c>
		/// respectively; <see cref="SystemNullableResolution"/> returns the resolution of <c>System.Nullable</c> constructed
		/// with the given underlying type; <see cref="BuiltinTypeResolution"/> resolves a keyword to a builtin type (e.g. <c>string</c> to <c>System.String</c>);
		/// <see cref="ExternAliasResolution"/> resolves the extern alias to an empty resolution; <see cref="CompilationUnitProvider"/> is
		/// a <see cref="ChainCompilationUnitProvider"/>.
		/// </summary>
		public class DefaultImplementation : EmptyImplementation {
			/// <summary>
			/// DefaultImplementation derives from EmptyImplementation, so ExternAliasResolution is
			/// inherited and always returns an empty resolution.
			/// </summary>
			public override ICompilationUnitProvider CompilationUnitProvider {
				get { return ChainCompilationUnitProvider.Instance; }
			}

			public override ICodeCompletionObjectResolution SystemObjectResolution(Resolver resolver) {
				// The "global" qualifier makes this System.Object even when the code being
				// completed declares its own System namespace or Object type.
				GeneralName name = new GeneralName("global", new SimpleName("System"), new QualName(new SimpleName("Object")));
				return resolver.ResolveNamespaceOrTypeName(name);
			}

			public override ICodeCompletionObjectResolution SystemArrayResolution(Resolver resolver) {
				GeneralName name = new GeneralName("global", new SimpleName("System"), new QualName(new SimpleName("Array")));
				return resolver.ResolveNamespaceOrTypeName(name);
			}

			public override ICodeCompletionObjectResolution SystemNullableResolution(Resolver resolver, ITypeLiteral underlyingType) {
				// The call is virtual, so a subclass can change the nullable type name without
				// overriding this method.
				GeneralName name = ImplementingTypeNameNullable(underlyingType);
				// A null name from an override turns into an empty resolution, not a call to the
				// resolver.
				if (name == null) {
					return DefaultResolutions.EmptyObjectResolution;
				}
				return resolver.ResolveNamespaceOrTypeName(name);
			}

			public override ICodeCompletionObjectResolution BuiltinTypeResolution(Resolver resolver, string keyword) {
				// An unknown keyword gives null. For example, "var" or "dynamic" resolve to an
				// empty resolution here and do not cause an error.
				GeneralName name = ImplementingTypeNameBuiltin(keyword);
				if (name == null) {
					return DefaultResolutions.EmptyObjectResolution;
				}
				return resolver.ResolveNamespaceOrTypeName(name);
			}

			public override GeneralName ImplementingTypeNameNullable(ITypeLiteral underlyingType) {
				// A null underlying type throws here, so SystemNullableResolution never passes a
				// null type argument to the resolver.
				if (underlyingType == null) {
					throw new ArgumentNullException("underlyingType");
				}
				// The single type argument builds Nullable<T>. For example, an underlying type int
				// gives global::System.Nullable<int>.
				return new GeneralName("global", new SimpleName("System"), new QualName(new SimpleName("Nullable", new ITypeLiteral[] { underlyingType })));
			}

			public override GeneralName ImplementingTypeNameBuiltin(string keyword) {
				if (keyword == null) {
					throw new ArgumentNullException("keyword");
				}

				// The match is exact and case-sensitive, so "Int" or "INT" falls to the default
				// case and returns null.
				switch (keyword) {
					case "bool":
						keyword = "Boolean";
						break;
					case "byte":
						keyword = "Byte";
						break;
					case "char":
						keyword = "Char";
						break;
					case "decimal":
						keyword = "Decimal";
						break;
					case "double":
						keyword = "Double";
						break;
					// C# float is System.Single. No System.Float type exists, so this keyword
					// cannot simply be capitalized.
					case "float":
						keyword = "Single";
						break;
					case "int":
						keyword = "Int32";
						break;
					case "long":
						keyword = "Int64";
						break;
					case "object":
						keyword = "Object";
						break;
					case "sbyte":
						keyword = "SByte";
						break;
					case "short":
						keyword = "Int16";
						break;
					case "string":
						keyword = "String";
						break;
					case "uint":
						keyword = "UInt32";
						break;
					case "ulong":
						keyword = "UInt64";
						break;
					case "ushort":
						keyword = "UInt16";
						break;
					// void maps to System.Void, so resolving "void" gives that type and not an
					// empty resolution.
					case "void":
						keyword = "Void";
						break;
					default:
						return null;
				}

				// For example, "int" becomes global::System.Int32.
				return new GeneralName("global", new SimpleName("System"), new QualName(new SimpleName(keyword)));
			}
		}
	}
}
