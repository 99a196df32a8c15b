/*
 * Wraps one type literal as a code-completion type expression and turns it into a name resolution
 * on demand. Resolve checks, in order, for a resolution already attached to the literal, then for
 * a pointer type, and then the staticMembers flag decides between resolving the type itself and
 * treating it as a value of that type. The nested Instances class builds, once, a static and an
 * instance expression for System.Type and each of the listed built-in types, so callers can share
 * them instead of constructing new ones.
 */
using System;

namespace MELMEREN.CodeCompletion
{
	public class ImmediateTypeExpression : TypeExpression
	{
		private readonly ITypeLiteral type;
		/// <summary>
		/// When true, Resolve resolves the type literal itself through Resolver; when false, it
		/// builds a value node of this type.
		/// </summary>
		private readonly bool staticMembers;

		/// <summary>
		/// Defaults to the static-members form.
		/// </summary>
		public ImmediateTypeExpression(ITypeLiteral type) : this(type, true)
		{
		}

		public ImmediateTypeExpression(ITypeLiteral type, bool staticMembers)
		{
			// Rejecting null here lets Resolve dereference type without further checks.
			if (type == null) {
				throw new ArgumentNullException("type");
			}

			this.type = type;
			this.staticMembers = staticMembers;
		}

		#region ICodeCompletionTypeExpression Members

		public override ICodeCompletionNameResolution Resolve(ResolutionContext resolutionContext)
		{
			// A preresolved result wins over every later branch, including the pointer check, so a
			// preresolved pointer literal still resolves.
			ICodeCompletionObjectResolution preresolvedTypeClass = type.PreresolvedResolution;
			if (preresolvedTypeClass != null) {
				return new ObjectCodeCompletionNameResolution(preresolvedTypeClass);
			}

			// Pointer literals without a preresolved result get the shared empty resolution
			// instead of reaching Resolver.
			if (type.Category == TypeLiteralCategory.Pointer) {
				return DefaultResolutions.EmptyNameResolution;
			}

			if (staticMembers) {
				return new ObjectCodeCompletionNameResolution(new Resolver(resolutionContext).ResolveTypeLiteral(type));
			} else {
				// Instance form: the node pairs the context's Object with this type, and it is
				// added with the empty substitution map, so no type substitution is applied to it.
				ValueCodeNode typeNode = new ValueCodeNode(resolutionContext.Object, type);
				DefaultCodeCompletionNameResolution result = new DefaultCodeCompletionNameResolution(null);
				result.Add(typeNode, TypeSubstitutionMap.EmptyMap);
				return result;
			}
		}

		#endregion

		#region Instances
		/// <summary>
		/// Holds shared, prebuilt expressions; the private constructor keeps the class from being
		/// instantiated.
		/// </summary>
		public sealed class Instances
		{
			private Instances()
			{
			}

			public static readonly ImmediateTypeExpression TypeStatic;
			public static readonly ImmediateTypeExpression TypeInstance;
			public static readonly ImmediateTypeExpression BoolStatic;
			public static readonly ImmediateTypeExpression BoolInstance;
			public static readonly ImmediateTypeExpression CharStatic;
			public static readonly ImmediateTypeExpression CharInstance;
			public static readonly ImmediateTypeExpression DecimalStatic;
			public static readonly ImmediateTypeExpression DecimalInstance;
			public static readonly ImmediateTypeExpression DoubleStatic;
			public static readonly ImmediateTypeExpression DoubleInstance;
			public static readonly ImmediateTypeExpression SingleStatic;
			public static readonly ImmediateTypeExpression SingleInstance;
			public static readonly ImmediateTypeExpression IntStatic;
			public static readonly ImmediateTypeExpression IntInstance;
			public static readonly ImmediateTypeExpression LongStatic;
			public static readonly ImmediateTypeExpression LongInstance;
			public static readonly ImmediateTypeExpression VoidStatic;
			public static readonly ImmediateTypeExpression VoidInstance;
			public static readonly ImmediateTypeExpression StringStatic;
			public static readonly ImmediateTypeExpression StringInstance;
			public static readonly ImmediateTypeExpression UIntStatic;
			public static readonly ImmediateTypeExpression UIntInstance;
			public static readonly ImmediateTypeExpression ULongStatic;
			public static readonly ImmediateTypeExpression ULongInstance;

			/// <summary>
			/// Each pair wraps the same literal with true and false. For example, IntStatic
			/// resolves int through Resolver, while IntInstance yields a value node of type int.
			/// </summary>
			static Instances()
			{
				// System.Type is built as a qualified global System.Type name because it is not
				// one of the DefaultTypeLiteralBuiltin members used below.
				ITypeLiteral systemType = new DefaultTypeLiteralName(
					new GeneralName("global",
						new SimpleName("System"), new QualName(new SimpleName("Type"))));
				TypeStatic     = new ImmediateTypeExpression(systemType, true);
				TypeInstance   = new ImmediateTypeExpression(systemType, false);

				BoolStatic     = new ImmediateTypeExpression(DefaultTypeLiteralBuiltin.Bool, true);
				BoolInstance   = new ImmediateTypeExpression(DefaultTypeLiteralBuiltin.Bool, false);
				CharStatic     = new ImmediateTypeExpression(DefaultTypeLiteralBuiltin.Char, true);
				CharInstance   = new ImmediateTypeExpression(DefaultTypeLiteralBuiltin.Char, false);
				DecimalStatic  = new ImmediateTypeExpression(DefaultTypeLiteralBuiltin.Decimal, true);
				DecimalInstance = new ImmediateTypeExpression(DefaultTypeLiteralBuiltin.Decimal, false);
				DoubleStatic   = new ImmediateTypeExpression(DefaultTypeLiteralBuiltin.Double, true);
				DoubleInstance = new ImmediateTypeExpression(DefaultTypeLiteralBuiltin.Double, false);
				// The Single pair is built from the Float builtin literal.
				SingleStatic   = new ImmediateTypeExpression(DefaultTypeLiteralBuiltin.Float, true);
				SingleInstance = new ImmediateTypeExpression(DefaultTypeLiteralBuiltin.Float, false);
				IntStatic      = new ImmediateTypeExpression(DefaultTypeLiteralBuiltin.Int, true);
				IntInstance    = new ImmediateTypeExpression(DefaultTypeLiteralBuiltin.Int, false);
				LongStatic     = new ImmediateTypeExpression(DefaultTypeLiteralBuiltin.Long, true);
				LongInstance   = new ImmediateTypeExpression(DefaultTypeLiteralBuiltin.Long, false);
				VoidStatic     = new ImmediateTypeExpression(DefaultTypeLiteralBuiltin.Void, true);
				VoidInstance   = new ImmediateTypeExpression(DefaultTypeLiteralBuiltin.Void, false);
				StringStatic   = new ImmediateTypeExpression(DefaultTypeLiteralBuiltin.String, true);
				StringInstance = new ImmediateTypeExpression(DefaultTypeLiteralBuiltin.String, false);
				UIntStatic     = new ImmediateTypeExpression(DefaultTypeLiteralBuiltin.UInt, true);
				UIntInstance   = new ImmediateTypeExpression(DefaultTypeLiteralBuiltin.UInt, false);
				ULongStatic    = new ImmediateTypeExpression(DefaultTypeLiteralBuiltin.ULong, true);
				ULongInstance  = new ImmediateTypeExpression(DefaultTypeLiteralBuiltin.ULong, false);
			}
		}
		#endregion
	}
}
