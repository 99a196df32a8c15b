/*
 * Holds an operator expression's operands. A binary expression needs both operands, while a unary
 * one keeps expression2 null.
 */
using System;

namespace MELMEREN.CodeCompletion
{
	public class OperatorTypeExpression
		:
		TypeExpression
	{
		private readonly TypeExpression expression1;
		private readonly TypeExpression expression2;

		public OperatorTypeExpression(TypeExpression expression1, TypeExpression expression2)
		{
			if (expression1 == null)
				throw new ArgumentNullException("expression1");
			if (expression2 == null)
				throw new ArgumentNullException("expression2");
			this.expression1 = expression1;
			this.expression2 = expression2;
		}

		public OperatorTypeExpression(TypeExpression expression)
		{
			if (expression == null)
				throw new ArgumentNullException("expression");
			this.expression1 = expression;
			this.expression2 = null;
		}

		public override ICodeCompletionNameResolution Resolve(
			ResolutionContext resolutionContext)
		{
			// Both arms return the empty result, so an operator expression yields no completion
			// candidates whatever its operands are.
			if (expression2 != null)
			{
				return DefaultResolutions.EmptyNameResolution;
			}
			else
			{
				return DefaultResolutions.EmptyNameResolution;
			}
		}
	}
}
