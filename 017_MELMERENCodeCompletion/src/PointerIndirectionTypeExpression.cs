/*
 * Resolves a pointer dereference. The operand is resolved, and when it is a variable, property or
 * value of pointer type, the result is a value of the pointed-to type under the same parent and
 * substitution map.
 */
namespace MELMEREN.CodeCompletion
{
	using System;


	public class PointerIndirectionTypeExpression
		:
		TypeExpression
	{
		private readonly TypeExpression expression;

		public PointerIndirectionTypeExpression(TypeExpression expression)
		{
			if (expression == null)
				throw new ArgumentNullException("expression");
			this.expression = expression;
		}

		public override ICodeCompletionNameResolution Resolve(
			ResolutionContext resolutionContext)
		{
			ICodeCompletionNameResolution ce = expression.Resolve(resolutionContext);
			// As with address-of, an empty or mixed resolution stops here, and only the single or
			// first resolution is followed.
			if (ce.Count == 0 || !ce.IsClassificationConsistent)
			{
				return DefaultResolutions.EmptyNameResolution;
			}

			ICodeCompletionObjectResolution ct = ce.Count == 1 ? ce.Representant : ce[0];
			if (ct.Count == 0 || !ct.IsClassificationConsistent)
				return DefaultResolutions.EmptyNameResolution;

			ObjectResolutionItem cs = ct.Representant;
			switch (cs.Object.Classification)
			{
				case CodeCompletionClassification.Property:
				case CodeCompletionClassification.Field:
				case CodeCompletionClassification.Parameter:
				case CodeCompletionClassification.LocalVariable:
				case CodeCompletionClassification.Value:
				{
					ITypeLiteral ctt = cs.Object.Type;
					// A non-pointer type cannot be dereferenced; ctt.Type is the pointer's element
					// type and becomes the type of the result.
					if (ctt.Category != TypeLiteralCategory.Pointer)
					{
						return DefaultResolutions.EmptyNameResolution;
					}
					DefaultCodeCompletionNameResolution result = new DefaultCodeCompletionNameResolution(null);
					result.Add(new ValueCodeNode(cs.Object.Parent, ctt.Type), cs.SubstitutionMap);
					return result;
				}
				default:
				{
					return DefaultResolutions.EmptyNameResolution;
				}
			}
		}
	}
}
