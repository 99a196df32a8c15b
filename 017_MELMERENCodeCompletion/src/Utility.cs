/*
 * Provides extension helpers for the code-completion object model: classification predicates,
 * pointer ("unsafe") detection in type literals, lexical and semantic type equality, expansion of
 * type parameters, construction of names from reflection types or from the completion tree, and
 * text formatting. The equality path first pushes each type literal through its
 * TypeSubstitutionMap chain. It then resolves names with Resolver and ends in TypeEqualsAlgorithm,
 * which compares declarations by classification, name, parent chain and mapped type arguments.
 * Name building walks Parent links outward and steps each map to its ScopeParentMap in parallel.
 * Formatting writes into one StringBuilder and reports failure by returning false. The only shared
 * state is the readonly attribute name; SimpleNameBuilder carries a cursor that is mutated across
 * its Build calls.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

namespace MELMEREN.CodeCompletion
{
	public static class Utility
	{
		#region Classification queries

		/// <summary>
		/// CompilationUnit counts as a namespace here, so the root of the completion tree passes
		/// this test together with real namespace objects.
		/// </summary>
		public static bool IsNamespace(this CodeCompletionClassification classification)
		{
			switch (classification)
			{
				case CodeCompletionClassification.CompilationUnit:
				case CodeCompletionClassification.Namespace:
					return true;

				default:
					return false;
			}
		}

		/// <summary>
		/// Namespace and CompilationUnit are handled directly and every other value falls through
		/// to IsTypeDeclaration, so the result is the union of both groups.
		/// </summary>
		public static bool IsNamespaceOrTypeDeclaration(this CodeCompletionClassification classification)
		{
			switch (classification)
			{
				case CodeCompletionClassification.CompilationUnit:
				case CodeCompletionClassification.Namespace:
					return true;

				default:
					return IsTypeDeclaration(classification);
			}
		}

		/// <summary>
		/// TypeParameter is deliberately absent; TypeEquals and the name builders use this test to
		/// reject anything that is not one of these five declaration kinds.
		/// </summary>
		public static bool IsTypeDeclaration(this CodeCompletionClassification classification)
		{
			switch (classification)
			{
				case CodeCompletionClassification.Class:
				case CodeCompletionClassification.Struct:
				case CodeCompletionClassification.Interface:
				case CodeCompletionClassification.Delegate:
				case CodeCompletionClassification.Enum:
					return true;

				default:
					return false;
			}
		}

		/// <summary>
		/// Adds TypeParameter on top of the five declaration kinds accepted by IsTypeDeclaration.
		/// </summary>
		public static bool IsTypeDeclarationOrTypeParameter(this CodeCompletionClassification classification)
		{
			return (classification == CodeCompletionClassification.TypeParameter)
				|| IsTypeDeclaration(classification);
		}

		public static bool IsClassOrStructTypeDeclaration(this CodeCompletionClassification classification)
		{
			switch (classification)
			{
				case CodeCompletionClassification.Class:
				case CodeCompletionClassification.Struct:
					return true;

				default:
					return false;
			}
		}

		/// <summary>
		/// These eleven member kinds are combined with IsNamespaceOrTypeDeclaration by
		/// IsVisibilityProvided and by the name builders to decide which objects may be named.
		/// </summary>
		public static bool IsNontypeMember(this CodeCompletionClassification classification)
		{
			switch (classification)
			{
				case CodeCompletionClassification.Field:
				case CodeCompletionClassification.EnumMember:
				case CodeCompletionClassification.Method:
				case CodeCompletionClassification.Property:
				case CodeCompletionClassification.Event:
				case CodeCompletionClassification.Indexer:
				case CodeCompletionClassification.SymbolOperator:
				case CodeCompletionClassification.CastOperator:
				case CodeCompletionClassification.Constructor:
				case CodeCompletionClassification.Destructor:
				case CodeCompletionClassification.TypeInitializer:
					return true;

				default:
					return false;
			}
		}

		/// <summary>
		/// Parameter and LocalVariable are matched here and the three value kinds come from
		/// IsSpecial; IsResolutionObject is defined as the negation of this set.
		/// </summary>
		public static bool IsVariableOrValue(this CodeCompletionClassification classification)
		{
			switch (classification)
			{
				case CodeCompletionClassification.Parameter:
				case CodeCompletionClassification.LocalVariable:
					return true;

				default:
					return IsSpecial(classification);
			}
		}

		public static bool IsSpecial(this CodeCompletionClassification classification)
		{
			switch (classification)
			{
				case CodeCompletionClassification.Value:
				case CodeCompletionClassification.ThisValue:
				case CodeCompletionClassification.BaseValue:
					return true;

				default:
					return false;
			}
		}

		/// <summary>
		/// Lists the kinds that carry a formal parameter list; Property and Destructor are not in
		/// it.
		/// </summary>
		public static bool IsFormalParametrized(this CodeCompletionClassification classification)
		{
			switch (classification)
			{
				case CodeCompletionClassification.Delegate:
				case CodeCompletionClassification.Method:
				case CodeCompletionClassification.Indexer:
				case CodeCompletionClassification.SymbolOperator:
				case CodeCompletionClassification.CastOperator:
				case CodeCompletionClassification.Constructor:
					return true;

				default:
					return false;
			}
		}

		/// <summary>
		/// Works by exclusion: only the eight listed kinds return false and every other
		/// classification, including any not named here, is treated as able to carry attributes.
		/// GetEditorBrowsableState reads attributes only when this returns true.
		/// </summary>
		public static bool IsAttributed(this CodeCompletionClassification classification)
		{
			switch (classification)
			{
				case CodeCompletionClassification.Namespace:
				case CodeCompletionClassification.UsingNamespace:
				case CodeCompletionClassification.UsingAlias:
				case CodeCompletionClassification.ExternAlias:
				case CodeCompletionClassification.Block:
				case CodeCompletionClassification.LocalVariable:
				case CodeCompletionClassification.ThisValue:
				case CodeCompletionClassification.BaseValue:
					return false;

				default:
					return true;
			}
		}

		/// <summary>
		/// GetBaseTypes inspects an item's BaseTypes only when its classification is one of these
		/// three; delegates and enums therefore always yield null there.
		/// </summary>
		public static bool IsBaseTyped(this CodeCompletionClassification classification)
		{
			switch (classification)
			{
				case CodeCompletionClassification.Class:
				case CodeCompletionClassification.Struct:
				case CodeCompletionClassification.Interface:
					return true;

				default:
					return false;
			}
		}

		public static bool IsInterfaceImplementable(this CodeCompletionClassification classification)
		{
			switch (classification)
			{
				case CodeCompletionClassification.Method:
				case CodeCompletionClassification.Property:
				case CodeCompletionClassification.Event:
				case CodeCompletionClassification.Indexer:
					return true;

				default:
					return false;
			}
		}

		public static bool IsVisibilityProvided(this CodeCompletionClassification classification)
		{
			return IsNamespaceOrTypeDeclaration(classification)
				|| IsNontypeMember(classification);
		}

		/// <summary>
		/// The same four kinds are the ones whose InstanceMember flag GetNamespaceOrTypeDeclaration
		/// reads when it decides instanceContext.
		/// </summary>
		public static bool IsInstanceMemberProvided(this CodeCompletionClassification classification)
		{
			switch (classification)
			{
				case CodeCompletionClassification.Field:
				case CodeCompletionClassification.Method:
				case CodeCompletionClassification.Property:
				case CodeCompletionClassification.Event:
					return true;

				default:
					return false;
			}
		}

		/// <summary>
		/// Anything that is not a parameter, local or value object counts as a resolution object;
		/// GetResolutionObject walks upward until this holds.
		/// </summary>
		public static bool IsResolutionObject(this CodeCompletionClassification classification)
		{
			return !IsVariableOrValue(classification);
		}

		/// <summary>
		/// Works by exclusion like IsAttributed: the listed kinds return false and every other
		/// classification returns true.
		/// </summary>
		public static bool IsContainerProvided(this CodeCompletionClassification classification)
		{
			switch (classification)
			{
				case CodeCompletionClassification.UsingNamespace:
				case CodeCompletionClassification.UsingAlias:
				case CodeCompletionClassification.ExternAlias:
				case CodeCompletionClassification.Field:
				case CodeCompletionClassification.EnumMember:
				case CodeCompletionClassification.TypeParameter:
				case CodeCompletionClassification.Parameter:
				case CodeCompletionClassification.LocalVariable:
				case CodeCompletionClassification.Value:
				case CodeCompletionClassification.ThisValue:
				case CodeCompletionClassification.BaseValue:
					return false;

				default:
					return true;
			}
		}

		public static bool IsTypeProvided(this CodeCompletionClassification classification)
		{
			switch (classification)
			{
				case CodeCompletionClassification.Delegate:
				case CodeCompletionClassification.Enum:
				case CodeCompletionClassification.Field:
				case CodeCompletionClassification.EnumMember:
				case CodeCompletionClassification.Method:
				case CodeCompletionClassification.Property:
				case CodeCompletionClassification.Event:
				case CodeCompletionClassification.Indexer:
				case CodeCompletionClassification.Parameter:
				case CodeCompletionClassification.LocalVariable:
				case CodeCompletionClassification.SymbolOperator:
				case CodeCompletionClassification.CastOperator:
				case CodeCompletionClassification.Value:
					return true;

				default:
					return false;
			}
		}

		#endregion
		#region Unsafe queries

		/// <summary>
		/// Walks the dotted name segment by segment through Tail and checks every segment's type
		/// arguments. The identifiers themselves never make a name unsafe, so only a pointer
		/// somewhere in a type argument does. For example, List&lt;int*&gt; returns true.
		/// </summary>
		public static bool IsUnsafe(this GeneralName name)
		{
			if (name == null)
				throw new ArgumentNullException("name");

			// A GeneralName is itself the first QualName of its chain, so the loop starts on the
			// name and follows Tail until it reaches the last segment.
			for (QualName n = name; n != null; n = n.Tail)
			{
				SimpleName.TypeArgumentCollection typeArgs = n.Name.TypeArguments;
				for (int i = 0, count = typeArgs.Count; i < count; i++)
				{
					ITypeLiteral typeArg = typeArgs[i];
					// Null entries stand for omitted type arguments and are skipped, because there
					// is nothing to inspect in them.
					if (typeArg != null && IsUnsafe(typeArg))
						return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Pointer literals are the only category that answers true directly; Name literals defer
		/// to the type-argument scan of the name overload.
		/// </summary>
		public static bool IsUnsafe(this ITypeLiteral type)
		{
			if (type == null)
				throw new ArgumentNullException("type");

			switch (type.Category)
			{
				case TypeLiteralCategory.Error:
				case TypeLiteralCategory.Builtin:
				case TypeLiteralCategory.Array:
				case TypeLiteralCategory.Nullable:
					return false;

				case TypeLiteralCategory.Name:
					return IsUnsafe(type.Name);

				case TypeLiteralCategory.Pointer:
					return true;

				default:
					// Any category not listed here is treated as impossible: it asserts in debug
					// builds and throws in all builds.
					Debug.Fail("Should not be reached.");
					throw new InvalidOperationException();
			}
		}

		#endregion
		#region Equality test queries

			#region Lexical equality

		/// <summary>
		/// Compares two literals by spelling only and never resolves them; the null comparer makes
		/// keyword comparisons use ordinal string equality.
		/// </summary>
		public static bool LexicallyEquals(this ITypeLiteral literal1, ITypeLiteral literal2)
		{
			return LexicallyEquals(literal1, literal2, null);
		}

		/// <summary>
		/// Reference identity short-cuts the test, and the categories must match before anything
		/// else is compared. Arrays must also agree in rank: int[,] (2) against int[] (1) is false
		/// before the element types are looked at. Two Error literals are always equal.
		/// </summary>
		public static bool LexicallyEquals(this ITypeLiteral literal1, ITypeLiteral literal2, IComparer<string> comparer)
		{
			if (literal1 == null)
				throw new ArgumentNullException("literal1");
			if (literal2 == null)
				throw new ArgumentNullException("literal2");

			if (ReferenceEquals(literal1, literal2))
				return true;

			TypeLiteralCategory category1 = literal1.Category;
			if (category1 != literal2.Category)
				return false;

			switch (category1)
			{
				case TypeLiteralCategory.Builtin:
					// The optional comparer is applied only to builtin keywords here; a null
					// comparer falls back to ordinal ==.
					return comparer == null
						? literal1.Keyword == literal2.Keyword
						: comparer.Compare(literal1.Keyword, literal2.Keyword) == 0;

				case TypeLiteralCategory.Name:
					return LexicallyEquals(literal1.Name, literal2.Name, comparer);

				case TypeLiteralCategory.Array:
					return literal1.ArrayDimensions == literal2.ArrayDimensions
						&& LexicallyEquals(literal1.Type, literal2.Type, comparer);

				case TypeLiteralCategory.Pointer:
				case TypeLiteralCategory.Nullable:
					return LexicallyEquals(literal1.Type, literal2.Type, comparer);

				case TypeLiteralCategory.Error:
					return true;

				default:
					Debug.Fail("Should not be reached.");
					throw new InvalidOperationException();
			}
		}

		public static bool LexicallyEquals(this GeneralName name1, GeneralName name2)
		{
			return LexicallyEquals(name1, name2, null);
		}

		/// <summary>
		/// The aliases are compared with plain string inequality, so the comparer never affects
		/// them.
		/// </summary>
		public static bool LexicallyEquals(this GeneralName name1, GeneralName name2, IComparer<string> comparer)
		{
			if (name1 == null)
				throw new ArgumentNullException("name1");
			if (name2 == null)
				throw new ArgumentNullException("name2");

			if (ReferenceEquals(name1, name2))
				return true;

			if (name1.Alias != name2.Alias)
				return false;

			// The cast forces overload resolution onto the QualName overload; without it the call
			// would bind back to this GeneralName overload and recurse forever.
			return LexicallyEquals(name1, (QualName)name2, comparer);
		}

		public static bool LexicallyEquals(this SimpleName name1, SimpleName name2)
		{
			return LexicallyEquals(name1, name2, null);
		}

		/// <summary>
		/// Two names are equal when the identifiers match and the type-argument lists have the same
		/// length and match position by position.
		/// </summary>
		public static bool LexicallyEquals(this SimpleName name1, SimpleName name2, IComparer<string> comparer)
		{
			if (name1 == null)
				throw new ArgumentNullException("name1");
			if (name2 == null)
				throw new ArgumentNullException("name2");

			if (ReferenceEquals(name1, name2))
				return true;

			// The identifier test is plain string inequality; the comparer only reaches the nested
			// type-argument literals.
			if (name1.Identifier != name2.Identifier)
				return false;

			SimpleName.TypeArgumentCollection typeArgs1 = name1.TypeArguments;
			SimpleName.TypeArgumentCollection typeArgs2 = name2.TypeArguments;

			int count = typeArgs1.Count;
			if (count != typeArgs2.Count)
				return false;

			for (int i = 0; i < count; i++)
			{
				ITypeLiteral typeArg1 = typeArgs1[i];
				ITypeLiteral typeArg2 = typeArgs2[i];

				// A null entry is an omitted argument, as in an open generic, and it matches only
				// another null at the same position. For example, Dictionary<,> equals
				// Dictionary<,> but not Dictionary<int,>.
				if (typeArg1 == null)
				{
					if (typeArg2 != null)
						return false;
				}
				else
				{
					if (typeArg2 == null)
						return false;

					if (!LexicallyEquals(typeArg1, typeArg2, comparer))
						return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Does not compare aliases.
		/// </summary>
		/// 
		public static bool LexicallyEquals(this QualName name1, QualName name2)
		{
			return LexicallyEquals(name1, name2, null);
		}

		/// <summary>
		/// Does not compare aliases.
		/// </summary>
		/// 
		public static bool LexicallyEquals(this QualName name1, QualName name2, IComparer<string> comparer)
		{
			if (name1 == null)
				throw new ArgumentNullException("name1");
			if (name2 == null)
				throw new ArgumentNullException("name2");

			if (ReferenceEquals(name1, name2))
				return true;

			QualName tail1 = name1.Tail;
			QualName tail2 = name2.Tail;
			if (tail1 == null)
			{
				if (tail2 != null)
					return false;
			}
			else
			{
				if (tail2 == null)
					return false;

				if (!LexicallyEquals(tail1, tail2, comparer))
					return false;
			}

			if (!LexicallyEquals(name1.Name, name2.Name, comparer))
				return false;

			return true;
		}

			#endregion
			#region Type equality

		/// <summary>
		/// Uses no comparer and Resolver.DefaultOrigins.
		/// </summary>
		public static bool TypeEquals(this ITypeLiteral literal1, TypeSubstitutionMap map1, ResolutionContext context1, ITypeLiteral literal2, TypeSubstitutionMap map2, ResolutionContext context2)
		{
			return TypeEquals(literal1, map1, context1, literal2, map2, context2, null, Resolver.DefaultOrigins);
		}

		public static bool TypeEquals(this ITypeLiteral literal1, TypeSubstitutionMap map1, ResolutionContext context1, ITypeLiteral literal2, TypeSubstitutionMap map2, ResolutionContext context2, IResolverOrigins origins)
		{
			return TypeEquals(literal1, map1, context1, literal2, map2, context2, null, origins);
		}

		public static bool TypeEquals(this ITypeLiteral literal1, TypeSubstitutionMap map1, ResolutionContext context1, ITypeLiteral literal2, TypeSubstitutionMap map2, ResolutionContext context2, IComparer<string> comparer)
		{
			return TypeEquals(literal1, map1, context1, literal2, map2, context2, comparer, Resolver.DefaultOrigins);
		}

		/// <summary>
		/// Each literal is first pushed through its own map chain, which turns a type parameter
		/// into its argument and switches map and context to the argument's scope. Equal categories
		/// are then compared structurally. Differing categories are compared semantically only when
		/// both sides are Builtin, Name or Nullable literals. Both sides are resolved with a
		/// Resolver, and the resulting resolutions are compared, so a keyword literal and a name
		/// literal can match when they resolve to the same declaration.
		/// </summary>
		public static bool TypeEquals(this ITypeLiteral literal1, TypeSubstitutionMap map1, ResolutionContext context1, ITypeLiteral literal2, TypeSubstitutionMap map2, ResolutionContext context2, IComparer<string> comparer, IResolverOrigins origins)
		{
			if (literal1 == null)
				throw new ArgumentNullException("literal1");
			if (literal2 == null)
				throw new ArgumentNullException("literal2");
			if (origins == null)
				throw new ArgumentNullException("origins");

			// The map and context arguments are passed by ref, so after substitution they describe
			// the scope the substituted literal came from, and every later lookup in this call
			// uses that scope.
			literal1 = SubstituteTypeLiteral(literal1, ref map1, ref context1);
			literal2 = SubstituteTypeLiteral(literal2, ref map2, ref context2);

			TypeLiteralCategory category1 = literal1.Category;
			TypeLiteralCategory category2 = literal2.Category;
			if (category1 != category2)
			{
				if (origins == null)
					return false;

				switch (category1)
				{
					case TypeLiteralCategory.Builtin:
					case TypeLiteralCategory.Name:
					case TypeLiteralCategory.Nullable:
						ICodeCompletionObjectResolution resolution1;
						switch (category2)
						{
							case TypeLiteralCategory.Builtin:
							case TypeLiteralCategory.Name:
							case TypeLiteralCategory.Nullable:
								ICodeCompletionObjectResolution resolution2
									= new Resolver(context2, map2 != null ? map2 : TypeSubstitutionMap.EmptyMap, origins).ResolveTypeLiteral(literal2);
								resolution1
									= new Resolver(context1, map1 != null ? map1 : TypeSubstitutionMap.EmptyMap, origins).ResolveTypeLiteral(literal1);
								return TypeEquals(resolution1, resolution2, comparer);

							default:
								return false;
						}

					default:
						return false;
				}
			}

			switch (category1)
			{
				case TypeLiteralCategory.Builtin:
					return comparer == null
						? literal1.Keyword == literal2.Keyword
						: comparer.Compare(literal1.Keyword, literal2.Keyword) == 0;

				case TypeLiteralCategory.Name:
					ICodeCompletionObjectResolution resolution;
					// Precomputed resolutions, such as those attached by BuildTypeLiteral, are
					// used only when both literals carry one; otherwise both names are resolved in
					// their own contexts.
					if ((resolution = literal1.PreresolvedResolution) != null
						&& literal2.PreresolvedResolution != null)
						return TypeEquals(resolution, literal2.PreresolvedResolution);
					return TypeEquals(literal1.Name, map1, context1, literal2.Name, map2, context2, comparer);

				case TypeLiteralCategory.Array:
					return literal1.ArrayDimensions == literal2.ArrayDimensions
						&& TypeEquals(literal1.Type, map1, context1, literal2.Type, map2, context2, comparer);

				case TypeLiteralCategory.Pointer:
				case TypeLiteralCategory.Nullable:
					return TypeEquals(literal1.Type, map1, context1, literal2.Type, map2, context2, comparer);

				case TypeLiteralCategory.Error:
					return true;

				default:
					Debug.Fail("Should not be reached.");
					throw new InvalidOperationException();
			}
		}

		public static bool TypeEquals(this ITypeLiteral literal1, TypeSubstitutionMap map1, ResolutionContext context1, ICodeCompletionObjectResolution resolution2)
		{
			return TypeEquals(literal1, map1, context1, resolution2, null, Resolver.DefaultOrigins);
		}

		/// <summary>
		/// Compares a literal in its scope against a resolution that has already been computed.
		/// Builtin, Nullable and Name literals are turned into resolutions, from the precomputed
		/// value when present or else by resolving them, and then compared. Array, Pointer and
		/// Error literals never equal a resolution.
		/// </summary>
		public static bool TypeEquals(this ITypeLiteral literal1, TypeSubstitutionMap map1, ResolutionContext context1, ICodeCompletionObjectResolution resolution2, IComparer<string> comparer, IResolverOrigins origins)
		{
			if (literal1 == null)
				throw new ArgumentNullException("literal1");
			if (resolution2 == null)
				throw new ArgumentNullException("resolution2");
			if (origins == null)
				throw new ArgumentNullException("origins");

			literal1 = SubstituteTypeLiteral(literal1, ref map1, ref context1);

			ICodeCompletionObjectResolution resolution;
			switch (literal1.Category)
			{
				case TypeLiteralCategory.Builtin:
				case TypeLiteralCategory.Nullable:
					if ((resolution = literal1.PreresolvedResolution) != null)
						return TypeEquals(resolution, resolution2);
					return TypeEquals(new Resolver(context1, map1 != null ? map1 : TypeSubstitutionMap.EmptyMap, origins).ResolveTypeLiteral(literal1), resolution2, comparer);

				case TypeLiteralCategory.Name:
					if ((resolution = literal1.PreresolvedResolution) != null)
						return TypeEquals(resolution, resolution2);
					return TypeEquals(literal1.Name, map1, context1, resolution2, comparer);

				case TypeLiteralCategory.Array:
				case TypeLiteralCategory.Pointer:
				case TypeLiteralCategory.Error:
					return false;

				default:
					Debug.Fail("Should not be reached.");
					throw new InvalidOperationException();
			}
		}

		public static bool TypeEquals(this GeneralName name1, TypeSubstitutionMap map1, ResolutionContext context1, GeneralName name2, TypeSubstitutionMap map2, ResolutionContext context2)
		{
			return TypeEquals(name1, map1, context1, name2, map2, context2, null);
		}

		/// <summary>
		/// Both names are resolved as namespace-or-type names, each in its own context and map
		/// (null becomes EmptyMap), and the two resolutions are then compared.
		/// </summary>
		public static bool TypeEquals(this GeneralName name1, TypeSubstitutionMap map1, ResolutionContext context1, GeneralName name2, TypeSubstitutionMap map2, ResolutionContext context2, IComparer<string> comparer)
		{
			if (name1 == null)
				throw new ArgumentNullException("name1");
			if (name2 == null)
				throw new ArgumentNullException("name2");

			ICodeCompletionObjectResolution resolution1
				= new Resolver(context1, map1 != null ? map1 : TypeSubstitutionMap.EmptyMap).ResolveNamespaceOrTypeName(name1);
			ICodeCompletionObjectResolution resolution2
				= new Resolver(context2, map2 != null ? map2 : TypeSubstitutionMap.EmptyMap).ResolveNamespaceOrTypeName(name2);

			return TypeEquals(resolution1, resolution2, comparer);
		}

		public static bool TypeEquals(this GeneralName name1, TypeSubstitutionMap map1, ResolutionContext context1, ICodeCompletionObjectResolution resolution2)
		{
			return TypeEquals(name1, map1, context1, resolution2, null);
		}

		public static bool TypeEquals(this GeneralName name1, TypeSubstitutionMap map1, ResolutionContext context1, ICodeCompletionObjectResolution resolution2, IComparer<string> comparer)
		{
			if (name1 == null)
				throw new ArgumentNullException("name1");
			if (resolution2 == null)
				throw new ArgumentNullException("resolution2");

			ICodeCompletionObjectResolution resolution1
				= new Resolver(context1, map1 != null ? map1 : TypeSubstitutionMap.EmptyMap).ResolveNamespaceOrTypeName(name1);

			return TypeEquals(resolution1, resolution2, comparer);
		}

		public static bool TypeEquals(this ICodeCompletionObjectResolution resolution1, ICodeCompletionObjectResolution resolution2)
		{
			return TypeEquals(resolution1, resolution2, null);
		}

		/// <summary>
		/// A resolution with no items never equals anything, not even another empty resolution.
		/// Otherwise only the two Representant items are compared, each together with its own
		/// substitution map.
		/// </summary>
		public static bool TypeEquals(this ICodeCompletionObjectResolution resolution1, ICodeCompletionObjectResolution resolution2, IComparer<string> comparer)
		{
			if (resolution1 == null)
				throw new ArgumentNullException("resolution1");
			if (resolution2 == null)
				throw new ArgumentNullException("resolution2");

			if (0 == resolution1.Count || 0 == resolution2.Count)
				return false;

			return TypeEquals(resolution1.Representant, resolution2.Representant, comparer);
		}

		public static bool TypeEquals(this ObjectResolutionItem item1, ObjectResolutionItem item2)
		{
			return TypeEquals(item1, item2, null);
		}

		/// <summary>
		/// Each item's object is compared in the substitution map stored with that same item.
		/// </summary>
		public static bool TypeEquals(this ObjectResolutionItem item1, ObjectResolutionItem item2, IComparer<string> comparer)
		{
			if (item1 == null)
				throw new ArgumentNullException("item1");
			if (item2 == null)
				throw new ArgumentNullException("item2");

			return TypeEquals(item1.Object, item1.SubstitutionMap, item2.Object, item2.SubstitutionMap, comparer);
		}

		public static bool TypeEquals(this ICodeCompletionObject type1, TypeSubstitutionMap map1, ICodeCompletionObject type2, TypeSubstitutionMap map2)
		{
			return TypeEquals(type1, map1, type2, map2, null);
		}

		/// <summary>
		/// Namespaces, type parameters and members return false here, even though
		/// TypeEqualsAlgorithm can handle namespaces and compilation units when it walks parent
		/// chains.
		/// </summary>
		public static bool TypeEquals(this ICodeCompletionObject type1, TypeSubstitutionMap map1, ICodeCompletionObject type2, TypeSubstitutionMap map2, IComparer<string> comparer)
		{
			if (type1 == null)
				throw new ArgumentNullException("type1");
			if (type2 == null)
				throw new ArgumentNullException("type2");

			if (!IsTypeDeclaration(type1.Classification))
				return false;
			if (!IsTypeDeclaration(type2.Classification))
				return false;

			return TypeEqualsAlgorithm(type1, map1, type2, map2, comparer);
		}

		/// <summary>
		/// Assumes both are type declarations
		/// </summary>
		private static bool TypeEqualsAlgorithm(this ICodeCompletionObject type1, TypeSubstitutionMap map1, ICodeCompletionObject type2, TypeSubstitutionMap map2, IComparer<string> comparer)
		{
			#region Check classification

			// Components check if type arguments are type declarations so we do this.

			CodeCompletionClassification classification = type1.Classification;
			// Declarations match when the classification, the type-parameter count, the name and
			// the whole parent chain agree, and every type argument is equal. For example,
			// List<int> against List<string> passes the first four checks, then map1["T"] yields
			// int and map2["T"] yields string. The builtin keywords differ, so the result is
			// false.
			if (IsTypeDeclaration(classification))
			{
				if (type2.Classification != classification)
					return false;

				// Must check names before type arguments.
				ICodeCompletionParameters typeParameters1 = type1.TypeParameters;
				// Parameter counts are compared before names, so C<T> and C<T,U> differ even
				// though both are named C.
				ICodeCompletionParameters typeParameters2 = type2.TypeParameters;

				int count = typeParameters1.Count;
				if (count != typeParameters2.Count)
					return false;

				if (comparer == null
					? type1.Name != type2.Name
					: comparer.Compare(type1.Name, type2.Name) != 0)
					return false;

				// Parents are compared with each map moved to its ScopeParentMap, which is the
				// substitution of the enclosing scope. A null map stays null all the way up the
				// chain.
				if (!TypeEqualsAlgorithm(type1.Parent, map1 != null ? map1.ScopeParentMap : null, type2.Parent, map2 != null ? map2.ScopeParentMap : null, comparer))
					return false;

				for (int i = 0; i < count; i++)
				{
					// Each type parameter is looked up by name in the map of its own side and
					// compared in that map's value scope.
					ITypeLiteral type1Param = map1 != null ? map1[typeParameters1[i].Name] : null;
					ITypeLiteral type2Param = map2 != null ? map2[typeParameters2[i].Name] : null;

					// Unbound parameters of the same declaration match each other by position.
					if (type1Param == null || type2Param == null)
					{
						// Reference inequality is enough here: both null means both parameters are
						// unbound and they match, while exactly one null is a mismatch.
						if (type1Param != type2Param)
							return false;
						continue;
					}

					// The argument literals were written in the scope that supplied them, so they
					// are compared with each map's ValueMap and ValueContext rather than in the
					// declaration's own scope.
					if (!TypeEquals(type1Param, map1.ValueMap, map1.ValueContext, type2Param, map2.ValueMap, map2.ValueContext, comparer))
						return false;
				}

				return true;
			}

			// CC namespace objects are not types.
			if (classification == CodeCompletionClassification.Namespace)
			{
				if (type2.Classification != CodeCompletionClassification.Namespace)
					return false;

				if (comparer == null
					? type1.Name != type2.Name
					: comparer.Compare(type1.Name, type2.Name) != 0)
					return false;

				if (!TypeEqualsAlgorithm(type1.Parent, map1 != null ? map1.ScopeParentMap : null, type2.Parent, map2 != null ? map2.ScopeParentMap : null, comparer))
					return false;

				return true;
			}

			// The recursion ends here: two chains match only if they end in the same compilation
			// unit, as tested with Equals on the unit taken from each Location.
			if (classification == CodeCompletionClassification.CompilationUnit)
			{
				if (type2.Classification != CodeCompletionClassification.CompilationUnit)
					return false;

				return type1.Location.CompilationUnitSegment.CompilationUnit.Equals(type2.Location.CompilationUnitSegment.CompilationUnit);
			}

			// Any other classification in a parent chain is treated as impossible: it asserts in
			// debug builds and throws in all builds.
			Debug.Fail("Should not be reached.");
			throw new InvalidOperationException();

			#endregion
		}

		/// <summary>
		/// Uses no comparer.
		/// </summary>
		public static bool TypeParametersEquals(this ICodeCompletionParameters pars1, TypeSubstitutionMap map1, ResolutionContext context1, ICodeCompletionParameters pars2, TypeSubstitutionMap map2, ResolutionContext context2)
		{
			return TypeParametersEquals(pars1, map1, context1, pars2, map2, context2, null);
		}

		/// <summary>
		/// Does not compare names (it can <i>rename</i> them)! Returns <c>false</c> for overloading type parameter lists.
		/// </summary>
		/// 
		public static bool TypeParametersEquals(this ICodeCompletionParameters pars1, TypeSubstitutionMap map1, ResolutionContext context1, ICodeCompletionParameters pars2, TypeSubstitutionMap map2, ResolutionContext context2, IComparer<string> comparer)
		{
			// Entries are compared by position through each entry's Type, and every entry uses the
			// same map and context for its side. For example, (T a, int b) against (U x, int y) is
			// true when T and U resolve to equal types. A different count is false at once.
			if (pars1 == null)
				throw new ArgumentNullException("pars1");
			if (pars2 == null)
				throw new ArgumentNullException("pars2");

			int count = pars1.Count;
			if (count != pars2.Count)
				return false;

			for (int i = 0; i < count; i++)
			{
				ICodeCompletionObject par1 = pars1[i];
				ICodeCompletionObject par2 = pars2[i];

				if (!TypeEquals(par1.Type, map1, context1, par2.Type, map2, context2, comparer))
					return false;
			}

			return true;
		}

			#endregion

		#endregion
		#region Building type/member names and expanding type parameters

		/// <summary>
		/// Returns a literal in which type parameters are replaced according to map, and rebuilds a
		/// node only when something beneath it changed. An unchanged input is returned as the same
		/// instance, which is what the ReferenceEquals checks in the callers rely on.
		/// </summary>
		public static ITypeLiteral ExpandTypeParameters(this ITypeLiteral literal, TypeSubstitutionMap map)
		{
			if (literal == null)
				throw new ArgumentNullException("literal");

			if (map == null)
				throw new ArgumentNullException("map");

			switch (literal.Category)
			{
				// Array, Nullable and Pointer expand their element and wrap it again in a new
				// literal of the same kind only when the element instance changed.
				case TypeLiteralCategory.Array:
					ITypeLiteral type = literal.Type;
					ITypeLiteral expandedType = ExpandTypeParameters(type, map);
					if (!ReferenceEquals(expandedType, type))
						literal = new DefaultTypeLiteralArray(literal.ArrayDimensions, expandedType);
					return literal;

				case TypeLiteralCategory.Name:
					TypeSubstitutionMap valueMap = map;
					// The whole name is first tried as a type parameter. If it maps to an
					// argument, that argument is expanded again in the map returned with it,
					// because it may name parameters of the outer scope. For example, if T maps to
					// List<U> and the returned map maps U to int, the result is List<int>.
					ITypeLiteral substituted = SubstituteTypeLiteral(literal, ref valueMap);
					if (!ReferenceEquals(substituted, literal))
						return valueMap != null ? ExpandTypeParameters(substituted, valueMap) : substituted;

					// A name that is not itself a parameter can still contain parameters in its
					// type arguments, so the name is expanded segment by segment.
					GeneralName name = literal.Name;
					GeneralName expandedName = ExpandTypeParameters(name, map);
					if (!ReferenceEquals(expandedName, name))
						literal = new DefaultTypeLiteralName(expandedName);
					return literal;

				case TypeLiteralCategory.Nullable:
					type = literal.Type;
					expandedType = ExpandTypeParameters(type, map);
					if (!ReferenceEquals(expandedType, type))
						literal = new DefaultTypeLiteralNullable(expandedType);
					return literal;

				case TypeLiteralCategory.Pointer:
					type = literal.Type;
					expandedType = ExpandTypeParameters(type, map);
					if (!ReferenceEquals(expandedType, type))
						literal = new DefaultTypeLiteralPointer(expandedType);
					return literal;

				case TypeLiteralCategory.Error:
				case TypeLiteralCategory.Builtin:
					return literal;

				default:
					Debug.Fail("Should not be reached.");
					throw new InvalidOperationException();
			}
		}

		/// <summary>
		/// Expands the head segment and the Tail chain separately and builds a new GeneralName,
		/// keeping the alias, only when either part changed.
		/// </summary>
		public static GeneralName ExpandTypeParameters(this GeneralName name, TypeSubstitutionMap map)
		{
			if (name == null)
				throw new ArgumentNullException("name");

			if (map == null)
				throw new ArgumentNullException("map");

			SimpleName simpleName = name.Name;
			SimpleName expandedSimpleName = ExpandTypeParameters(simpleName, map);

			QualName qualName = name.Tail;
			QualName expandedQualName = qualName != null
				? ExpandTypeParameters(qualName, map)
				: null;

			return ReferenceEquals(expandedSimpleName, simpleName) && ReferenceEquals(expandedQualName, qualName)
				? name
				: new GeneralName(name.Alias, expandedSimpleName, expandedQualName);
		}

		/// <summary>
		/// The buffer is allocated lazily at the first changed argument: all originals are copied
		/// into it and the changed slot is overwritten. For example, Dictionary&lt;T,int&gt; with
		/// T→string copies [T,int] and then sets slot 0 to string. Null, omitted arguments stay
		/// null.
		/// </summary>
		public static SimpleName ExpandTypeParameters(this SimpleName name, TypeSubstitutionMap map)
		{
			if (name == null)
				throw new ArgumentNullException("name");

			if (map == null)
				throw new ArgumentNullException("map");

			SimpleName.TypeArgumentCollection typeArgs = name.TypeArguments;
			ITypeLiteral[] buffer = null;

			for (int i = 0, count = typeArgs.Count; i < count; i++)
			{
				ITypeLiteral typeArg = typeArgs[i];
				if (typeArg == null)
					continue;

				ITypeLiteral expandedTypeArg = ExpandTypeParameters(typeArg, map);
				if (ReferenceEquals(expandedTypeArg, typeArg))
					continue;

				if (buffer == null)
				{
					buffer = new ITypeLiteral[count];
					typeArgs.CopyTo(buffer, 0);
				}
				buffer[i] = expandedTypeArg;
			}

			if (buffer == null)
				return name;

			return new SimpleName(name.Identifier, buffer);
		}

		/// <summary>
		/// Same copy-on-change rule as the GeneralName overload, applied to each rest of the chain;
		/// it does no null checks because it is reached only from the checked overloads.
		/// </summary>
		private static QualName ExpandTypeParameters(this QualName name, TypeSubstitutionMap map)
		{
			SimpleName simpleName = name.Name;
			SimpleName expandedSimpleName = ExpandTypeParameters(simpleName, map);

			QualName qualName = name.Tail;
			QualName expandedQualName = qualName != null
				? ExpandTypeParameters(qualName, map)
				: null;

			return ReferenceEquals(expandedSimpleName, simpleName) && ReferenceEquals(expandedQualName, qualName)
				? name
				: new QualName(expandedSimpleName, expandedQualName);
		}

		/// <exception cref="StackOverflowException">If <paramref name="type"/> contains too many type parameters.</exception>
		/// <exception cref="OutOfMemoryException">Same as above.</exception>
		/// 
		public static ITypeLiteral BuildTypeLiteral(this Type type, IBuiltinTypes builtinTypes, out bool byRef)
		{
			if (type == null)
				throw new ArgumentNullException("type");

			return BuildTypeLiteralAlgorithm(type, builtinTypes, null, out byRef);
		}

		/// <exception cref="StackOverflowException">If <paramref name="type"/> contains too many type parameters.</exception>
		/// <exception cref="OutOfMemoryException">Same as above.</exception>
		/// 
		public static ITypeLiteral BuildTypeLiteral(this Type type, IBuiltinTypes builtinTypes, IPreresolvedResolutionProvider preresolvedResolutionProvider, out bool byRef)
		{
			if (type == null)
				throw new ArgumentNullException("type");

			return BuildTypeLiteralAlgorithm(type, builtinTypes, preresolvedResolutionProvider, out byRef);
		}

		/// <summary>
		/// The tests run in a fixed order: pointer, array, by-ref, generic parameter, builtin
		/// keyword, Nullable&lt;&gt; and finally a qualified name. The by-ref flag of inner
		/// elements is discarded, so only the outermost type can set byRef.
		/// </summary>
		private static ITypeLiteral BuildTypeLiteralAlgorithm(Type type, IBuiltinTypes builtinTypes, IPreresolvedResolutionProvider preresolvedResolutionProvider, out bool byRef)
		{
			byRef = false;
			ITypeLiteral literal;

			bool elemByRef;
			if (type.IsPointer)
			{
				literal = new DefaultTypeLiteralPointer(BuildTypeLiteralAlgorithm(type.GetElementType(), builtinTypes, preresolvedResolutionProvider, out elemByRef));
			}
			else if (type.IsArray)
			{
				// GetArrayRank becomes the literal's ArrayDimensions, so int[,] becomes an array
				// literal of rank 2 over int.
				literal = new DefaultTypeLiteralArray(type.GetArrayRank(), BuildTypeLiteralAlgorithm(type.GetElementType(), builtinTypes, preresolvedResolutionProvider, out elemByRef));
			}
			else if (type.IsByRef)
			{
				byRef = true;
				literal = BuildTypeLiteralAlgorithm(type.GetElementType(), builtinTypes, preresolvedResolutionProvider, out elemByRef);
			}

			else if (type.IsGenericParameter)
			{
				// An open generic parameter becomes a bare one-segment name such as T, without
				// namespace or declaring type.
				literal = new DefaultTypeLiteralName(new GeneralName(new SimpleName(type.Name)));
			}

			else if (builtinTypes == null || (literal = builtinTypes.GetBuiltinType(type)) == null)
			{
				// Nullable<X> becomes a nullable literal over X, which Format writes as X?,
				// instead of a generic name.
				if (type.IsGenericType && type.GetGenericTypeDefinition().Equals(typeof(Nullable<>)))
				{
					Type[] typeArgs = type.GetGenericArguments();
					literal = new DefaultTypeLiteralNullable(BuildTypeLiteralAlgorithm(typeArgs[0], builtinTypes, preresolvedResolutionProvider, out elemByRef));
				}
				else
				{
					// The precomputed resolution is requested for the constructed type before type
					// is replaced by its generic definition below.
					ICodeCompletionObjectResolution preresolvedResolution = preresolvedResolutionProvider != null
						? preresolvedResolutionProvider.Provide(type)
						: null;

					// The namespace is read now because type is reassigned by the DeclaringType
					// loop further down.
					string typeNs = type.Namespace;

					Type[] typeArguments, typeParameters;
					// For a constructed generic, the actual arguments and the definition's
					// parameters come out in matching order. SimpleNameBuilder pairs them by index
					// and hands each declaring level the parameters it declares.
					if (type.IsGenericType)
					{
						typeArguments = type.GetGenericArguments();
						type = type.GetGenericTypeDefinition();
						typeParameters = type.GetGenericArguments();
					}
					else
					{
						typeArguments = typeParameters = Type.EmptyTypes;
					}

					SimpleNameBuilder simpleNameBuilder = new SimpleNameBuilder(typeArguments, typeParameters, builtinTypes, preresolvedResolutionProvider);
					SimpleName simpleName = simpleNameBuilder.Build(type);
					QualName qualName = null;

					// NOTE: Inverse order (type is declared in ns 'type.Namespace').
					while ((type = type.DeclaringType) != null)
					{
						qualName = new QualName(simpleName, qualName);
						simpleName = simpleNameBuilder.Build(type);
					}

					// The namespace is split at Type.Delimiter from the right. For example,
					// "System.Collections" in front of List<int> has its dot at 6. The loop adds
					// "Collections", Substring(7, 11), sets the length to 6 and finds no further
					// dot, and the remaining "System" becomes the head, giving
					// System.Collections.List<int>. A null or empty namespace adds no segments.
					if (typeNs != null)
					{
						int nsLength = typeNs.Length;
						if (nsLength > 0)
						{
							char ch = Type.Delimiter;
							// The guard on i avoids searching from index -1 when the dot that was
							// found sits at position 0.
							for (int i = typeNs.LastIndexOf(ch); i >= 0; i = i > 0 ? typeNs.LastIndexOf(ch, i - 1) : -1)
							{
								qualName = new QualName(simpleName, qualName);
								int j = i + 1;
								simpleName = new SimpleName(typeNs.Substring(j, nsLength - j));
								nsLength = i;
							}

							qualName = new QualName(simpleName, qualName);
							simpleName = new SimpleName(typeNs.Substring(0, nsLength));
						}
					}

					GeneralName name = new GeneralName(simpleName, qualName);
					// A name whose provider supplied a resolution is wrapped as a preresolved
					// literal, which TypeEquals then compares without resolving it again.
					literal = preresolvedResolution != null
						? new DefaultTypeLiteralNamePreresolved(name, preresolvedResolution)
						: (ITypeLiteral)(new DefaultTypeLiteralName(name));
				}
			}

			return literal;
		}

		/// <summary>
		/// Accepts only Namespace objects and always includes the enclosing namespaces, with no
		/// alias and the empty map.
		/// </summary>
		public static GeneralName BuildNamespaceName(this ICodeCompletionObject ccObject)
		{
			if (ccObject == null)
				throw new ArgumentNullException("ccObject");

			if (ccObject.Classification != CodeCompletionClassification.Namespace)
				throw new ArgumentException(string.Empty, "ccObject");

			return BuildName(ccObject, TypeSubstitutionMap.EmptyMap, true, false);
		}

		public static GeneralName BuildTypeName(this ICodeCompletionObject ccObject, bool includeNamespace, bool includeGlobalAlias)
		{
			return BuildTypeName(ccObject, TypeSubstitutionMap.EmptyMap, includeNamespace, includeGlobalAlias);
		}

		/// <summary>
		/// includeGlobalAlias without includeNamespace is rejected, because BuildName would then
		/// put the global alias on a name that lacks its namespaces. Non-declarations are rejected
		/// as well.
		/// </summary>
		public static GeneralName BuildTypeName(this ICodeCompletionObject ccObject, TypeSubstitutionMap map, bool includeNamespace, bool includeGlobalAlias)
		{
			if (ccObject == null)
				throw new ArgumentNullException("ccObject");
			if (map == null)
				throw new ArgumentNullException("map");

			if (!IsTypeDeclaration(ccObject.Classification))
				throw new ArgumentException(string.Empty, "ccObject");

			if (includeGlobalAlias && !includeNamespace)
				throw new ArgumentException(string.Empty, "includeGlobalAlias");

			return BuildName(ccObject, map, includeNamespace, includeGlobalAlias);
		}

		public static GeneralName BuildTypeOrMemberName(this ICodeCompletionObject ccObject, bool includeNamespace, bool includeGlobalAlias)
		{
			return BuildTypeOrMemberName(ccObject, TypeSubstitutionMap.EmptyMap, includeNamespace, includeGlobalAlias);
		}

		/// <summary>
		/// Same contract as BuildTypeName, but it also accepts namespaces, compilation units and
		/// non-type members.
		/// </summary>
		public static GeneralName BuildTypeOrMemberName(this ICodeCompletionObject ccObject, TypeSubstitutionMap map, bool includeNamespace, bool includeGlobalAlias)
		{
			if (ccObject == null)
				throw new ArgumentNullException("ccObject");
	 		if (map == null)
				throw new ArgumentNullException("map");

			CodeCompletionClassification classification = ccObject.Classification;
			if (!IsNamespaceOrTypeDeclaration(classification) && !IsNontypeMember(classification))
				throw new ArgumentException(string.Empty, "ccObject");

			if (includeGlobalAlias && !includeNamespace)
				throw new ArgumentException(string.Empty, "includeGlobalAlias");

			return BuildName(ccObject, map, includeNamespace, includeGlobalAlias);
		}

		public static GeneralName BuildTypeOrMemberSimpleName(this ICodeCompletionObject ccObject)
		{
			return BuildTypeOrMemberSimpleName(ccObject, TypeSubstitutionMap.EmptyMap);
		}

		/// <summary>
		/// Produces only the object's own segment, with type arguments taken from map, and never
		/// walks to its parents.
		/// </summary>
		public static GeneralName BuildTypeOrMemberSimpleName(this ICodeCompletionObject ccObject, TypeSubstitutionMap map)
		{
			if (ccObject == null)
				throw new ArgumentNullException("ccObject");
	 		if (map == null)
				throw new ArgumentNullException("map");

			CodeCompletionClassification classification = ccObject.Classification;
			if (!IsNamespaceOrTypeDeclaration(classification) && !IsNontypeMember(classification))
				throw new ArgumentException(string.Empty, "ccObject");

			List<ITypeLiteral> typeArgsBuffer = null;

			return new GeneralName(BuildSimpleName(ccObject, map, ref typeArgsBuffer));
		}

		/// <summary>
		/// Starts with the object's own segment and prepends one segment per parent while stepping
		/// the map to its ScopeParentMap each time. With includeNamespace the walk stops at the
		/// CompilationUnit; otherwise it stops at the first parent that is not a type declaration.
		/// For example, member M of C&lt;T&gt; in namespace N gives N.C&lt;T&gt;.M or C&lt;T&gt;.M.
		/// </summary>
		private static GeneralName BuildName(ICodeCompletionObject ccObject, TypeSubstitutionMap map, bool includeNamespace, bool includeGlobalAlias)
		{
			List<ITypeLiteral> typeArgsBuffer = null;

			QualName qualName = null;
			SimpleName simpleName = BuildSimpleName(ccObject, map, ref typeArgsBuffer);

			for (
				ccObject = ccObject.Parent, map = map.ScopeParentMap;
				ccObject != null && (includeNamespace ? ccObject.Classification != CodeCompletionClassification.CompilationUnit : IsTypeDeclaration(ccObject.Classification));
				ccObject = ccObject.Parent, map = (map != null ? map.ScopeParentMap : null)
				)
			{
				qualName = new QualName(simpleName, qualName);
				simpleName = BuildSimpleName(ccObject, map, ref typeArgsBuffer);
			}

			// The literal alias "global" is prefixed only when requested, and the callers allow
			// that only together with the namespaces.
			return includeGlobalAlias
				? new GeneralName("global", simpleName, qualName)
				: new GeneralName(simpleName, qualName);
		}

		/// <summary>
		/// Builds the simple name of a type.
		/// </summary>
		/// <param name="map">The type substitution property of the type declaration <paramref name="ccObject"/> belongs to.</param>
		/// <param name="typeArgsBuffer">A storage to store type arguments in.</param>
		/// <returns>The simple name of the type.</returns>
		/// 
		private static SimpleName BuildSimpleName(ICodeCompletionObject ccObject, TypeSubstitutionMap map, ref List<ITypeLiteral> typeArgsBuffer)
		{
			ICodeCompletionParameters typeParameters = ccObject.TypeParameters;
			int typeParamsCount = typeParameters.Count;

			if (typeParamsCount > 0)
			{
				if (typeArgsBuffer == null)
					typeArgsBuffer = new List<ITypeLiteral>();
				else
					typeArgsBuffer.Clear();

				for (int i = 0; i < typeParamsCount; i++)
				{
					ICodeCompletionObject typeParam = typeParameters[i];
					if (map != null)
					{
						ITypeLiteral typeArg = map[typeParam.Name];
						if (typeArg != null)
						{
							typeArgsBuffer.Add(ExpandTypeParameters(typeArg, map.ValueMap));
							continue;
						}
					}
					typeArgsBuffer.Add(new DefaultTypeLiteralName(new GeneralName(new SimpleName(typeParam.Name))));
				}

				return new SimpleName(ccObject.Name, typeArgsBuffer);
			}

			return new SimpleName(ccObject.Name);
		}

		#endregion
		#region Features

		/// <summary>
		/// Follows Parent links until it reaches a CompilationUnit; the loop never tests for null,
		/// so the chain must contain one.
		/// </summary>
		public static ICodeCompletionObject GetCompilationUnit(this ICodeCompletionObject ccObject)
		{
			if (ccObject == null)
				throw new ArgumentNullException("ccObject");

			for (; ccObject.Classification != CodeCompletionClassification.CompilationUnit; ccObject = ccObject.Parent)
			{
			}

			return ccObject;
		}

		/// <summary>
		/// Skips parameter, local and value objects by walking upward, and returns null if the
		/// chain ends before a resolution object appears.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static ICodeCompletionObject GetResolutionObject(this ICodeCompletionObject ccObject)
		{
			if (ccObject == null)
				throw new ArgumentNullException("ccObject");

			for (; ccObject != null && !IsResolutionObject(ccObject.Classification); ccObject = ccObject.Parent)
			{
			}

			return ccObject;
		}

		/// <summary>
		/// Moves up in the code completion tree, i.e. in outwards scope nesting, until it touches the first entity
		/// that is a namespace, a type declaration or a type parameter. Declarations
		/// are returned without their parent type declaration or namespace declaration
		/// and thus not the type or namespace scope in which they reside.
		/// <br></br><br></br>
		/// It is an error if <paramref name="scopeMap"/> does not relate to
		/// the declaration entity <paramref name="ccObject"/> before calling this method,
		/// the type substitiution property of the relating scope will be returned in <paramref name="outScopeMap"/>.
		/// </summary>
		/// <param name="ccObject">An entity not of category <c>Block</c> and no variable or value category.</param>
		/// <param name="scopeMap">The type substitution property of the scope <paramref name="ccObject"/> directly belongs to.</param>
		/// <param name="outScopeMap">
		/// The type substitution property of
		/// the scope <paramref name="ccObject"/> directly belongs to after this methods completion, or
		/// <c>null</c> if there does not exist such a scope. Note this scope does not
		/// necessarily relate to the returned object; if <paramref name="ccObject"/>
		/// refers to a type parameter, the result also belongs to the scope <paramref name="scopeMap"/>
		/// corresponds to.
		/// </param>
		/// <returns>
		/// The result of the method
		/// or <c>null</c> if the stack root is reached before a declaration object is found.
		/// For type parameters the result is its type declaration.
		/// </returns>
		/// <exception cref="ArgumentNullException">If <paramref name="ccObject"/> is <c>null</c>.</exception>
		/// <exception cref="ArgumentException">If <paramref name="ccObject"/>
		/// is a variable or value CC entity (such CCOs are not code completion objects but resolution objects).</exception>
		/// 
		public static ICodeCompletionObject GetNamespaceOrTypeDeclaration(this ICodeCompletionObject ccObject, TypeSubstitutionMap scopeMap, out TypeSubstitutionMap outScopeMap)
		{
			bool instanceContext;
			return GetNamespaceOrTypeDeclaration(ccObject, scopeMap, out outScopeMap, out instanceContext);
		}

		/// <summary>
		/// Moves up in the code completion tree, i.e. in outwards scope nesting, until it touches the first entity
		/// that is a namespace, a type declaration or a type parameter. Declarations are returned without their parent
		/// type declaration or namespace declaration and thus not the type or namespace scope in which they reside.
		/// You need to query <see cref="instanceContext"/>
		/// if the query is continued in context of a member.
		/// <br></br><br></br>
		/// It is an error if <paramref name="scopeMap"/> does not relate to
		/// the declaration entity <paramref name="ccObject"/> before calling this method,
		/// the type substitiution property of the relating scope will be returned in <paramref name="outScopeMap"/>.
		/// </summary>
		/// <param name="ccObject">An entity not of category <c>Block</c> and no variable or value category.</param>
		/// <param name="scopeMap">The type substitution property of the scope <paramref name="ccObject"/> directly belongs to.</param>
		/// <param name="outScopeMap">
		/// The type substitution property of
		/// the scope <paramref name="ccObject"/> directly belongs to after this methods completion, or
		/// <c>null</c> if there does not exist such a scope. Note this scope does not
		/// necessarily relate to the returned object; if <paramref name="ccObject"/>
		/// refers to a type parameter, the result also belongs to the scope <paramref name="scopeMap"/>
		/// corresponds to.
		/// </param>
		/// <param name="instanceContext"/>
		/// <returns>
		/// The result of the method
		/// or <c>null</c> if the stack root is reached before a declaration object is found.
		/// For type parameters the result is its type declaration.
		/// </returns>
		/// <exception cref="ArgumentNullException">If <paramref name="ccObject"/> is <c>null</c>.</exception>
		/// <exception cref="ArgumentException">If <paramref name="ccObject"/>
		/// is a variable or value CC entity (such CCOs are not code completion objects but resolution objects).</exception>
		/// 
		public static ICodeCompletionObject GetNamespaceOrTypeDeclaration(this ICodeCompletionObject ccObject, TypeSubstitutionMap scopeMap, out TypeSubstitutionMap outScopeMap, out bool instanceContext)
		{
			if (ccObject == null)
				throw new ArgumentNullException("ccObject");

			if (IsVariableOrValue(ccObject.Classification))
				throw new ArgumentException("Variable or value CC object is not allowed to be the resolution object.", "ccObject");

			while (ccObject.Classification == CodeCompletionClassification.Block)
				ccObject = ccObject.Parent;
			if (ccObject.Classification == CodeCompletionClassification.TypeParameter)
				ccObject = ccObject.Parent;

			switch (ccObject.Classification)
			{
				// Indexers, constructors and destructors always mean an instance context, while
				// fields, methods, properties and events depend on their InstanceMember flag.
				case CodeCompletionClassification.Indexer:
				case CodeCompletionClassification.Constructor:
				case CodeCompletionClassification.Destructor:
					instanceContext = true;
					break;
				case CodeCompletionClassification.Field:
				case CodeCompletionClassification.Method:
				case CodeCompletionClassification.Property:
				case CodeCompletionClassification.Event:
					instanceContext = (ccObject.Additionals & CodeCompletionAdditionals.InstanceMember) != 0;
					break;

				default:
					instanceContext = false;
					break;
			}

			// The map moves only for this last step; the earlier steps over blocks and type
			// parameters leave scopeMap unchanged.
			if (!IsNamespaceOrTypeDeclaration(ccObject.Classification))
			{
				ccObject = ccObject.Parent;
				if (scopeMap != null)
					scopeMap = scopeMap.ScopeParentMap;
			}

			outScopeMap = scopeMap;
			return ccObject;
		}

		#endregion
		#region Code completion database queries

		/// <summary>
		/// These overloads default to full names and to writing '?' for an Error literal. Each one
		/// returns null only when a formatting step reports failure.
		/// </summary>
		public static string Format(this ITypeLiteral type)
		{
			return Format(type, null, true);
		}

		public static string Format(this ITypeLiteral type, IBuiltinTypes builtinTypes)
		{
			return Format(type, true, builtinTypes, true);
		}

		public static string Format(this ITypeLiteral type, bool fullName, IBuiltinTypes builtinTypes)
		{
			return Format(type, fullName, builtinTypes, true);
		}

		public static string Format(this ITypeLiteral type, IBuiltinTypes builtinTypes, bool formatIncompleteType)
		{
			return Format(type, true, builtinTypes, formatIncompleteType);
		}

		public static string Format(this ITypeLiteral type, bool fullName, IBuiltinTypes builtinTypes, bool formatIncompleteType)
		{
			return Format(type, null, fullName, builtinTypes, formatIncompleteType);
		}

		public static string Format(this ITypeLiteral type, TypeSubstitutionMap map, bool fullName, IBuiltinTypes builtinTypes, bool formatIncompleteType)
		{
			if (type == null)
				throw new ArgumentNullException("type");

			StringBuilder sb = new StringBuilder();
			// fullName is passed twice, so it controls both the outer type and its type arguments.
			return Format(sb, type, map, fullName, fullName, builtinTypes, formatIncompleteType)
				? sb.ToString()
				: null;
		}

		public static string Format(this GeneralName name)
		{
			return Format(name, null);
		}

		public static string Format(this GeneralName name, IBuiltinTypes builtinTypes)
		{
			return Format(name, true, true, builtinTypes, true);
		}

		public static string Format(this GeneralName name, bool fullName, bool typeArgumentFullName, IBuiltinTypes builtinTypes, bool formatIncompleteTypes)
		{
			return Format(name, null, fullName, typeArgumentFullName, builtinTypes, formatIncompleteTypes);
		}

		/// <summary>
		/// The GeneralName entry point lets fullName and typeArgumentFullName differ; null is
		/// returned instead of partial text when formatting fails.
		/// </summary>
		public static string Format(this GeneralName name, TypeSubstitutionMap map, bool fullName, bool typeArgumentFullName, IBuiltinTypes builtinTypes, bool formatIncompleteTypes)
		{
			if (name == null)
				throw new ArgumentNullException("name");

			StringBuilder sb = new StringBuilder();
			return Format(sb, name, map, fullName, typeArgumentFullName, builtinTypes, formatIncompleteTypes)
				? sb.ToString()
				: null;
		}

		/// <returns>Whether the method succeeded.</returns>
		private static bool Format(StringBuilder sb, GeneralName name, TypeSubstitutionMap map, bool fullName, bool typeArgumentFullName, IBuiltinTypes builtinTypes, bool formatIncompleteTypes)
		{
			// If the whole name is a type parameter in the map chain, the argument it maps to is
			// formatted instead, using the map that came with it.
			ITypeLiteral literal = SubstituteTypeName(name, ref map);
			if (literal != null)
				return Format(sb, literal, map, fullName, typeArgumentFullName, builtinTypes, formatIncompleteTypes);

			// A non-empty alias is written with "::" even when fullName is false.
			if (name.Alias.Length > 0)
			{
				sb.Append(name.Alias);
				sb.Append("::");
			}

			QualName qualName = name;
			bool firstAppended = false;
			do
			{
				QualName remainingQualName = qualName.Tail;
				// Without fullName only the last segment, the one with a null Tail, is written,
				// but its type arguments still follow typeArgumentFullName. For example,
				// System.Collections.Generic.List<System.Int32> becomes "List<System.Int32>".
				if (fullName || remainingQualName == null)
				{
					if (firstAppended)
						sb.Append('.');
					if (!Format(sb, qualName.Name, map, typeArgumentFullName, builtinTypes, formatIncompleteTypes))
						return false;
					firstAppended = true;
				}
				qualName = remainingQualName;
			} while (qualName != null);

			return true;
		}

		/// <returns>Whether the method succeeded.</returns>
		private static bool Format(StringBuilder sb, SimpleName name, TypeSubstitutionMap map, bool typeArgumentFullName, IBuiltinTypes builtinTypes, bool formatIncompleteTypes)
		{
			sb.Append(name.Identifier);

			SimpleName.TypeArgumentCollection typeArgs = name.TypeArguments;
			int count = typeArgs.Count;
			if (count > 0)
			{
				sb.Append('<');
				for (int i = 0; i < count; i++)
				{
					if (i > 0)
						sb.Append(',');

					ITypeLiteral typeArg = typeArgs[i];
					if (typeArg != null && !Format(sb, typeArg, map, typeArgumentFullName, typeArgumentFullName, builtinTypes, formatIncompleteTypes))
						return false;
				}
				sb.Append('>');
			}

			return true;
		}

		/// <returns>Whether the method succeeded.</returns>
		private static bool Format(StringBuilder sb, ITypeLiteral literal, TypeSubstitutionMap map, bool fullName, bool typeArgumentFullName, IBuiltinTypes builtinTypes, bool formatIncompleteType)
		{
			switch (literal.Category)
			{
				// The innermost non-array element is written first and the rank brackets then
				// follow from the outer literal inward. For example, Array(1, Array(2, int))
				// becomes "int[][,]". Each rank r writes r-1 commas.
				case TypeLiteralCategory.Array:
					ITypeLiteral elementType = literal.Type;
					while (elementType.Category == TypeLiteralCategory.Array)
						elementType = elementType.Type;
					if (!Format(sb, elementType, map, fullName, typeArgumentFullName, builtinTypes, formatIncompleteType))
						return false;

					do
					{
						int dimensions = literal.ArrayDimensions;
						sb.Append('[');
						while (--dimensions > 0)
							sb.Append(',');
						sb.Append(']');

						literal = literal.Type;
					}
					while (literal.Category == TypeLiteralCategory.Array);

					return true;

				case TypeLiteralCategory.Pointer:
					// The stars are counted while walking to the pointee and are written after it,
					// so Pointer(Pointer(int)) becomes "int**".
					int asteriscs = 1;
					for (literal = literal.Type; literal.Category == TypeLiteralCategory.Pointer; literal = literal.Type)
						asteriscs++;

					if (!Format(sb, literal, map, fullName, typeArgumentFullName, builtinTypes, formatIncompleteType))
						return false;
					
					sb.Append('*', asteriscs);

					return true;

				case TypeLiteralCategory.Nullable:
					literal = literal.Type;
					if (!Format(sb, literal, map, fullName, typeArgumentFullName, builtinTypes, formatIncompleteType))
						return false;

					sb.Append('?');
					return true;

				case TypeLiteralCategory.Name:
					return Format(sb, literal.Name, map, fullName, typeArgumentFullName, builtinTypes, formatIncompleteType);

				case TypeLiteralCategory.Builtin:
					sb.Append(literal.Keyword);
					return true;

				// An Error literal is written as '?' when incomplete types are allowed; otherwise
				// the whole format fails and the public overloads return null.
				case TypeLiteralCategory.Error:
					if (!formatIncompleteType)
						return false;

					sb.Append('?');
					return true;

				default:
					Debug.Fail("Should not be reached.");
					throw new InvalidOperationException();
			}
		}

		/// <summary>
		/// This is an attribute.
		/// </summary>
		private static readonly GeneralName EditorBrowsableAttributeTypeName
			= new GeneralName(new SimpleName("System"), new QualName(new SimpleName("ComponentModel"), new QualName(new SimpleName("EditorBrowsableAttribute"))));

		/// <summary>
		/// Whether the entity should be treated as browsable.
		/// </summary>
		/// <param name="resolution">The resolution to be queried.</param>
		/// <param name="result">The result state passed out.</param>
		/// <returns>Whether an explicit specification exists (in this case result does not contain the default <c>Always</c> entry).</returns>
		/// <exception cref="ArgumentNullException">If <paramref name="resolution"/> is <c>null</c>.</exception>
		/// 
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public static bool GetEditorBrowsableState(this ICodeCompletionObjectResolution resolution, out EditorBrowsableState result)
		{
			if (resolution == null)
				throw new ArgumentNullException("resolution");

			foreach (ObjectResolutionItem item in resolution)
			{
				if (GetEditorBrowsableState(item.Object, out result))
					return true;
			}

			result = EditorBrowsableState.Always;
			return false;
		}

		/// <summary>
		/// Whether the entity should be treated as browsable.
		/// </summary>
		/// <param name="ccObject">The CC object to be queried.</param>
		/// <param name="result">The result state passed out.</param>
		/// <returns>Whether an explicit specification exists (in this case result does not contain the default <c>Always</c> entry).</returns>
		/// <exception cref="ArgumentNullException">If <paramref name="ccObject"/> is <c>null</c>.</exception>
		/// 
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public static bool GetEditorBrowsableState(this ICodeCompletionObject ccObject, out EditorBrowsableState result)
		{
			if (ccObject == null)
				throw new ArgumentNullException("ccObject");

			if (IsAttributed(ccObject.Classification))
			{
				foreach (ICodeCompletionAttribute attr in ccObject.Attributes.GetAttributes(EditorBrowsableAttributeTypeName))
				{
					object state = attr.GetValue("State");
					if (state is EditorBrowsableState)
					{
						result = (EditorBrowsableState)state;
						return true;
					}
				}
			}

			result = EditorBrowsableState.Always;
			return false;
		}

		/// <param name="baseTypedResolution">
		/// The base typed resolution to extract the canonical base type from.
		/// </param>
		/// <returns>
		/// A list of base types, or <c>null</c> if no resolution item declares a base type or an interface.
		/// </returns>
		/// <exception cref="ArgumentException">If <paramref name="baseTypedResolution"/> does not refer
		/// to a classification of a base typed entity.</exception>
		/// 
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static ICodeCompletionBaseTypes GetBaseTypes(this ICodeCompletionObjectResolution baseTypedResolution)
		{
			ICodeCompletionObject srcObject;
			return GetBaseTypes(baseTypedResolution, out srcObject);
		}

		/// <param name="baseTypedResolution">
		/// The base typed resolution to extract the canonical base type from.
		/// </param>
		/// <param name="sourceObject">
		/// The base typed code completion object which's <see cref="ICodeCompletionObject.BaseTypes"/> property contains the base types
		/// for this CCO or <c>null</c> if this method returns <c>null</c>.
		/// </param>
		/// <returns>
		/// A list of base types, or <c>null</c> if no resolution item declares a base type or an interface.
		/// </returns>
		/// <exception cref="ArgumentNullException">If <paramref name="baseTypedResolution"/> is <c>null</c>.</exception>
		/// <exception cref="ArgumentException">If <paramref name="baseTypedResolution"/> does not refer
		/// to a classification of a base typed entity.</exception>
		/// 
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static ICodeCompletionBaseTypes GetBaseTypes(this ICodeCompletionObjectResolution baseTypedResolution, out ICodeCompletionObject sourceObject)
		{
			if (baseTypedResolution == null)
				throw new ArgumentNullException("baseTypedResolution");

			if (baseTypedResolution.Count > 0)
			{
				CodeCompletionClassification classification = baseTypedResolution.Representant.Object.Classification;
				if (!baseTypedResolution.IsClassificationConsistent || !IsTypeDeclaration(classification))
					throw new ArgumentException(string.Empty, "baseTypedResolution");

				if (IsBaseTyped(classification))
				{
					foreach (ObjectResolutionItem item in baseTypedResolution)
					{
						ICodeCompletionBaseTypes baseTypes = item.Object.BaseTypes;
						if (baseTypes.BaseType != null || baseTypes.Interfaces.Count > 0)
						{
							sourceObject = item.Object;
							return baseTypes;
						}
					}
				}
			}

			sourceObject = null;
			return null;
		}

		/// <summary>
		/// Convenience form for callers that have no resolution context to track.
		/// </summary>
		private static ITypeLiteral SubstituteTypeLiteral(ITypeLiteral type, ref TypeSubstitutionMap map)
		{
			ResolutionContext dummy = null;
			return SubstituteTypeLiteral(type, ref map, ref dummy);
		}

		/// <summary>
		/// Only Name literals can be type parameters, so every other category is returned
		/// unchanged. On a miss, the ref map and context keep their incoming values.
		/// </summary>
		private static ITypeLiteral SubstituteTypeLiteral(ITypeLiteral type, ref TypeSubstitutionMap map, ref ResolutionContext context)
		{
			if (type.Category == TypeLiteralCategory.Name)
			{
				ITypeLiteral newType = SubstituteTypeName(type.Name, ref map, ref context);
				if (newType != null)
					return newType;
			}
			return type;
		}

		private static ITypeLiteral SubstituteTypeName(GeneralName name, ref TypeSubstitutionMap map)
		{
			ResolutionContext context = null;
			return SubstituteTypeName(name, ref map, ref context);
		}

		/// <summary>
		/// Follows substitutions through the chain. Each hit replaces name, map and context with
		/// the argument and the scope that supplied it, and the chain stops at the first miss, at a
		/// non-name argument or when the map becomes null. For example, T→U followed by U→int
		/// returns int together with the last map. A miss on the first lookup returns null.
		/// </summary>
		private static ITypeLiteral SubstituteTypeName(GeneralName name, ref TypeSubstitutionMap map, ref ResolutionContext context)
		{
			ITypeLiteral type = null;

			while (map != null)
			{
				TypeSubstitutionMap type1Map;
				ResolutionContext type1Context;

				ITypeLiteral newType = map.Substitute(name, out type1Map, out type1Context);
				if (newType == null)
					break;

				type = newType;
				map = type1Map;
				context = type1Context;

				if (newType.Category != TypeLiteralCategory.Name)
					break;

				name = newType.Name;
			}

			return type;
		}

		#endregion
		#region Internal helper members
		#region Simple name builder

		/// <summary>
		/// Used to build simple names of types.
		/// </summary>
		private struct SimpleNameBuilder
		{
			/// <summary>
			/// typeArguments and typeParameters are parallel arrays from the constructed type and
			/// its generic definition; an index in one refers to the same slot in the other.
			/// </summary>
			private readonly Type[] typeArguments, typeParameters;
			private readonly IBuiltinTypes builtinTypes;
			private readonly IPreresolvedResolutionProvider preresolvedResolutionProvider;

			/// <summary>
			/// Cursor into typeParameters that starts at the last parameter and moves downward as
			/// parameters are consumed. The struct is a mutable local in the caller, so Build calls
			/// on that local share this cursor from the innermost type outward.
			/// </summary>
			private int typeParamIndex;

			public SimpleNameBuilder(Type[] typeArguments, Type[] typeParameters, IBuiltinTypes builtinTypes, IPreresolvedResolutionProvider preresolvedResolutionProvider)
			{
				this.typeArguments = typeArguments;
				this.typeParameters = typeParameters;
				this.builtinTypes = builtinTypes;
				this.preresolvedResolutionProvider = preresolvedResolutionProvider;
				this.typeParamIndex = this.typeParameters.Length - 1;
			}

			/// <summary>
			/// The identifier keeps everything before the first backtick, so "List`1" becomes
			/// "List", and the arguments come from BuildTypeArguments.
			/// </summary>
			public SimpleName Build(Type type)
			{
				string identifier = type.Name;

				int unusedArgs = 0;
				ITypeLiteral[] typeArgs = BuildTypeArguments(type, ref unusedArgs);

				if (unusedArgs >= 0)
				{
					int index = identifier.IndexOf('`');
					if (index >= 0)
						identifier = identifier.Substring(0, index);
				}

				return new SimpleName(identifier, typeArgs);
			}

			private static readonly ITypeLiteral[] EmptyTypeLiterals = new ITypeLiteral[0];

			/// <param name="index">
			/// Index of a can-be-borrowed type argument. This value will be increased
			/// on the regarding base classes and reduced by the size of the return array before return from the method.
			/// </param>
			/// <returns>The type arguments array borrowed by the type as its own (size shortened from index specified).</returns>
			private ITypeLiteral[] BuildTypeArguments(Type type, ref int index)
			{
				ITypeLiteral[] buffer;

				if (typeParamIndex >= 0 && typeParameters[typeParamIndex].DeclaringType.Equals(type))
				{
					typeParamIndex--;
					index++;
					buffer = BuildTypeArguments(type, ref index);

					bool elemByRef;
					buffer[index] = BuildTypeLiteralAlgorithm(typeArguments[typeParamIndex + index + 1], builtinTypes, preresolvedResolutionProvider, out elemByRef);
					index++;
				}
				else
				{
					buffer = new ITypeLiteral[index];
					index = 0;
				}

				return buffer;
			}
		}

		#endregion
		#region PreresolvedResolutionProvider

		/// <summary>
		/// Supplies a precomputed resolution for a reflection type. When it returns non-null,
		/// BuildTypeLiteral produces a preresolved name literal, and TypeEquals compares that
		/// instead of resolving the name.
		/// </summary>
		public interface IPreresolvedResolutionProvider
		{
			ICodeCompletionObjectResolution Provide(Type type);
		}

		#endregion
		#endregion
	}
}
