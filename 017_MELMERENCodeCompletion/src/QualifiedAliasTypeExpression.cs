/*
 * Resolves an alias used as a qualifier by passing the alias text to the Resolver's QualifiedAlias
 * lookup and wrapping the object resolution it returns; a null alias is rejected.
 */
using System;


namespace MELMEREN.CodeCompletion
{
	public class QualifiedAliasTypeExpression
		:
		TypeExpression
	{
		private readonly string alias;

		public QualifiedAliasTypeExpression(string alias)
		{
			if (alias == null)
				throw new ArgumentNullException("alias");
			this.alias = alias;
		}

		public override ICodeCompletionNameResolution Resolve(
			ResolutionContext resolutionContext)
		{
			Resolver resolver = new Resolver(resolutionContext);
			return new ObjectCodeCompletionNameResolution(resolver.QualifiedAlias(this.alias));
		}
	}
}
