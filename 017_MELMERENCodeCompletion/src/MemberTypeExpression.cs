/*
 * Resolves a member access, meaning target.identifier with optional type arguments. It resolves
 * the target expression and asks the Resolver for the named member on the chosen target
 * resolution.
 */
namespace MELMEREN.CodeCompletion
{
	#region Using Directives

	using System;


	#endregion

	public class MemberTypeExpression
		:
		TypeExpression
	{
		private readonly TypeExpression expression;
		private readonly string identifier;
		private readonly SimpleName.TypeArgumentCollection typeArguments;

		public MemberTypeExpression(TypeExpression expression, SimpleName name)
		{
			if (expression == null)
				throw new ArgumentNullException("expression");
			if (name == null)
				throw new ArgumentNullException("name");
			this.expression = expression;
			identifier = name.Identifier;
			typeArguments = name.TypeArguments;
		}

		/// <summary>
		/// typeArguments may be null, and Resolve then treats the identifier as a plain member name
		/// without type arguments.
		/// </summary>
		public MemberTypeExpression(TypeExpression expression, string identifier, SimpleName.TypeArgumentCollection typeArguments)
		{
			if (expression == null)
				throw new ArgumentNullException("expression");
			if (identifier == null)
				throw new ArgumentNullException("identifier");
			this.expression = expression;
			this.identifier = identifier;
			this.typeArguments = typeArguments;
		}

		public override ICodeCompletionNameResolution Resolve(
			ResolutionContext resolutionContext)
		{
			ICodeCompletionNameResolution po = expression.Resolve(resolutionContext);
			if (po.Count == 0)
				return DefaultResolutions.EmptyNameResolution;
			// Only one target is followed: the Representant for a single resolution, otherwise the
			// first.
			ICodeCompletionObjectResolution ct;
			if (po.Count == 1)
				ct = po.Representant;
			else
				ct = po[0];
			
			Resolver resolver = new Resolver(resolutionContext);
			// Without type arguments the Resolver already returns a name resolution. With type
			// arguments it returns an object resolution, which has to be wrapped.
			if (typeArguments == null)
			{
				return resolver.MemberAccess(ct, identifier, false);
			}
			else
			{
				return new ObjectCodeCompletionNameResolution(resolver.MemberAccess(ct, identifier, typeArguments, false));
			}
		}
	}
}
