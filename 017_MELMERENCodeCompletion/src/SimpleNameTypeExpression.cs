/*
 * Resolves a simple name, with or without type arguments, through the Resolver's SimpleName lookup
 * in the given context.
 */
namespace MELMEREN.CodeCompletion
{
	using System;

	public class SimpleNameTypeExpression
		:
		TypeExpression
	{
		private readonly string identifier;
		private readonly SimpleName.TypeArgumentCollection typeArguments;

		public SimpleNameTypeExpression(SimpleName name)
		{
			if (name == null)
				throw new ArgumentNullException("name");
			identifier = name.Identifier;
			typeArguments = name.TypeArguments;
		}

		/// <summary>
		/// typeArguments may be null, meaning a name without type arguments.
		/// </summary>
		public SimpleNameTypeExpression(string identifier, SimpleName.TypeArgumentCollection typeArguments)
		{
			if (identifier == null)
				throw new ArgumentNullException("identifier");
			this.identifier = identifier;
			this.typeArguments = typeArguments;
		}

		public override ICodeCompletionNameResolution Resolve(
			ResolutionContext resolutionContext)
		{
			Resolver resolver = new Resolver(resolutionContext);
			// The overload without type arguments already returns a name resolution; the overload
			// with type arguments returns an object resolution, which is wrapped.
			if (typeArguments == null)
			{
				return resolver.SimpleName(identifier, false);
			}
			else
			{
				return new ObjectCodeCompletionNameResolution(resolver.SimpleName(identifier, typeArguments, false));
			}
		}
	}
}
