/*
 * Resolves an element-access expression, meaning a target with index arguments. It resolves the
 * target first, then has the Resolver perform element access using the resolved arguments.
 */
namespace MELMEREN.CodeCompletion
{
	using System;
	using System.Collections.Generic;


	public class ElementTypeExpression
		:
		TypeExpression
	{
		private readonly TypeExpression expression;
		private readonly List<TypeExpression> arguments;
		
		public ElementTypeExpression(TypeExpression expression, List<TypeExpression> arguments)
		{
			if (expression == null)
				throw new ArgumentNullException("expression");
			this.expression = expression;
			// Not null-checked here; ResolveArguments throws ArgumentNullException at Resolve time
			// if this is null.
			this.arguments = arguments;
		}

		public override ICodeCompletionNameResolution Resolve(
			ResolutionContext resolutionContext)
		{
			ICodeCompletionNameResolution po = expression.Resolve(resolutionContext);
			if (po.Count == 0)
				return DefaultResolutions.EmptyNameResolution;
			ICodeCompletionObjectResolution sourceResolution;
			// A lone resolution is taken through Representant; when there are several, only the
			// first is used.
			if (po.Count == 1)
				sourceResolution = po.Representant;
			else
				sourceResolution = po[0];
			
			return new ObjectCodeCompletionNameResolution(
				new Resolver(resolutionContext).ElementAccess(sourceResolution, ResolveArguments(resolutionContext, arguments)));
		}
	}
}
