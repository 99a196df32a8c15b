/*
 * Resolves an invocation expression to a value node for the invoked member. The callee is resolved
 * first, and each method candidate contributes its signature. Every later method candidate must
 * have no type or match the first one's signature, otherwise the result is empty. An event is
 * resolved through its delegate type instead, and any other kind of candidate gives the empty
 * result.
 */
namespace MELMEREN.CodeCompletion
{
	#region Using Directives

	using System;
	using System.Collections.Generic;


	#endregion

	public class InvocationTypeExpression
		:
		TypeExpression
	{
		private readonly TypeExpression expression;
		private readonly List<TypeExpression> arguments;

		public InvocationTypeExpression(TypeExpression expression, List<TypeExpression> arguments)
		{
			if (expression == null)
				throw new ArgumentNullException("expression");
			this.expression = expression;
			this.arguments = arguments;
		}

		public override ICodeCompletionNameResolution Resolve(
			ResolutionContext resolutionContext)
		{
			ICodeCompletionNameResolution ce = expression.Resolve(resolutionContext);
			if (ce.Count == 0 || !ce.IsClassificationConsistent)
			{
				return DefaultResolutions.EmptyNameResolution;
			}

			ITypeLiteral signature = null;
			ObjectResolutionItem methodItem = null;
			// Holds the resolved form of the first method's signature, which later overloads are
			// compared against; it stays empty if no method is seen.
			ICodeCompletionObjectResolution argumentList = DefaultResolutions.EmptyObjectResolution;
			foreach (ICodeCompletionObjectResolution cf in ce)
			{
				foreach (ObjectResolutionItem cg in cf)
				{
					switch (cg.Object.Classification)
					{
						case CodeCompletionClassification.Method:
							if (signature == null)
							{
								signature = cg.Object.Type;
								methodItem = cg;
								argumentList = new Resolver(new ResolutionContext(cg.Object), cg.SubstitutionMap).ResolveTypeLiteral(signature);
							}
							else
							{
								ITypeLiteral methodSignature = cg.Object.Type;
								// A candidate without a type, or one whose type equals the first
								// signature, is skipped. continue moves on to the next candidate
								// rather than merely leaving the switch.
								if (methodSignature == null ||
									Utility.TypeEquals(methodSignature, cg.SubstitutionMap, new ResolutionContext(cg.Object), argumentList, null, Resolver.DefaultOrigins))
								{
									continue;
								}
								return DefaultResolutions.EmptyNameResolution;
							}
							break;
						// An event's type must resolve consistently to a delegate. The delegate's
						// type becomes the signature, and the result is returned at once without
						// looking at the remaining candidates.
						case CodeCompletionClassification.Event:
							argumentList = new Resolver(new ResolutionContext(cg.Object), cg.SubstitutionMap).ResolveTypeLiteral(cg.Object.Type);
							if (argumentList.Count == 0 || !argumentList.IsClassificationConsistent)
							{
								return DefaultResolutions.EmptyNameResolution;
							}
							methodItem = argumentList.Representant;
							if (methodItem.Object.Classification != CodeCompletionClassification.Delegate)
							{
								return DefaultResolutions.EmptyNameResolution;
							}
							signature = methodItem.Object.Type;
							return BuildResult(signature, methodItem);
						default:
							return DefaultResolutions.EmptyNameResolution;
					}
				}
			}

			return BuildResult(signature, methodItem);
		}

		private static ICodeCompletionNameResolution BuildResult(ITypeLiteral signature, ObjectResolutionItem methodItem)
		{
			// The signature is null when neither a method nor an event was found.
			if (signature == null)
			{
				return DefaultResolutions.EmptyNameResolution;
			}
			
			ValueCodeNode valueNode = new ValueCodeNode(methodItem.Object, signature);

			DefaultCodeCompletionNameResolution result = new DefaultCodeCompletionNameResolution(null);
			result.Add(valueNode, methodItem.SubstitutionMap);

			return result;
		}
	}
}
