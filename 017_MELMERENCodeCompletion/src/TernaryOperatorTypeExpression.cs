/*
 * Represents a conditional expression by its two result branches, and both branches must be
 * non-null. Resolve returns the true-case expression's resolution, and that resolution stands for
 * the whole expression.
 */
using System;

namespace MELMEREN.CodeCompletion
{
	public class TernaryOperatorTypeExpression
		:
		TypeExpression
	{
		private readonly TypeExpression trueCaseExpresson;
		private readonly TypeExpression falseCaseExpression;

		public TernaryOperatorTypeExpression(TypeExpression trueCaseExpresson, TypeExpression falseCaseExpression)
		{
			if (trueCaseExpresson == null)
				throw new ArgumentNullException("trueCaseExpresson");
			if (falseCaseExpression == null)
				throw new ArgumentNullException("falseCaseExpression");
			this.trueCaseExpresson = trueCaseExpresson;
			this.falseCaseExpression = falseCaseExpression;
		}

		public override ICodeCompletionNameResolution Resolve(
			ResolutionContext resolutionContext)
		{
			return trueCaseExpresson.Resolve(resolutionContext);
		}
	}
}
