/*
 * Resolves an address-of expression for code completion. It resolves the operand, then turns a
 * variable or a `this` value into a value whose type is a pointer to the operand's type. An empty
 * operand, one of mixed classification or one of any other kind resolves to the empty result.
 */
using System;


namespace MELMEREN.CodeCompletion
{
	public class AddressTypeExpression
		:
		TypeExpression
	{
		private readonly TypeExpression expression;

		public AddressTypeExpression(TypeExpression expression)
		{
			if (expression == null)
				throw new ArgumentNullException("expression");
			this.expression = expression;
		}

		public override ICodeCompletionNameResolution Resolve(
			ResolutionContext resolutionContext)
		{
			ICodeCompletionNameResolution ce = expression.Resolve(resolutionContext);
			// An empty operand, or one whose candidates have mixed classifications, cannot be
			// addressed, so resolution stops with the empty result.
			if (ce.Count == 0 || !ce.IsClassificationConsistent)
			{
				return DefaultResolutions.EmptyNameResolution;
			}
			
			// Only one candidate is followed: the Representant when there is a single resolution,
			// otherwise the first.
			ICodeCompletionObjectResolution ct = ce.Count == 1 ? ce.Representant : ce[0];
			if (ct.Count == 0 || !ct.IsClassificationConsistent)
				return DefaultResolutions.EmptyNameResolution;

			ObjectResolutionItem cs = ct.Representant;
			switch (cs.Object.Classification)
			{
				// Variables keep their parent and their substitution map; only their type is
				// wrapped in a pointer literal.
				case CodeCompletionClassification.LocalVariable:
				case CodeCompletionClassification.Field:
				case CodeCompletionClassification.Parameter:
				{
					DefaultCodeCompletionNameResolution result = new DefaultCodeCompletionNameResolution(null);
					result.Add(
						new ValueCodeNode(cs.Object.Parent, new DefaultTypeLiteralPointer(cs.Object.Type)),
						cs.SubstitutionMap);
					return result;
				}
				// For `this`, the pointer targets the enclosing class or struct type with an empty
				// map. Any other enclosing kind, or a namespace, gives the empty result.
				case CodeCompletionClassification.ThisValue:
				{
					TypeSubstitutionMap scsmap;
					bool isType;
					ICodeCompletionObject nsOrType = Utility.GetNamespaceOrTypeDeclaration(
						resolutionContext.Object, TypeSubstitutionMap.EmptyMap, out scsmap, out isType);
					if (!isType || !Utility.IsClassOrStructTypeDeclaration(nsOrType.Classification))
					{
						return DefaultResolutions.EmptyNameResolution;
					}
					GeneralName typeName = Utility.BuildTypeName(nsOrType, scsmap, true, true);
					DefaultCodeCompletionNameResolution result = new DefaultCodeCompletionNameResolution(null);
					result.Add(
						new ValueCodeNode(nsOrType, new DefaultTypeLiteralPointer(new DefaultTypeLiteralName(typeName))),
						TypeSubstitutionMap.EmptyMap);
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
