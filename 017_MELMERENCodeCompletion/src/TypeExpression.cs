/*
 * Base of the expression tree used for completion: each node's Resolve turns it into name
 * resolutions within a ResolutionContext, and composite nodes resolve their children first. Shared
 * Null, This and Base instances cover the constant cases. ResolveArguments turns an argument list
 * into one object resolution per position.
 */
namespace MELMEREN.CodeCompletion
{
	#region Using Directives

	using System;
	using System.Collections.Generic;


	#endregion

	public abstract class TypeExpression
	{
		/// <summary>
		/// Resolves to the empty result in any context.
		/// </summary>
		private class NullTypeExpression
			:
			TypeExpression
		{
			public override ICodeCompletionNameResolution Resolve(
				ResolutionContext resolutionContext)
			{
				return DefaultResolutions.EmptyNameResolution;
			}
		}

		private class ThisTypeExpression
			:
			TypeExpression
		{
			public override ICodeCompletionNameResolution Resolve(
				ResolutionContext resolutionContext)
			{
				// `this` is represented by a node for the context object with an empty
				// substitution map; Base does the same with a base node.
				ThisCodeNode thisNode = new ThisCodeNode(resolutionContext.Object);

				DefaultCodeCompletionNameResolution result = new DefaultCodeCompletionNameResolution(null);
				result.Add(thisNode, TypeSubstitutionMap.EmptyMap);

				return result;
			}
		}
		
		private class BaseTypeExpression
			:
			TypeExpression
		{
			public override ICodeCompletionNameResolution Resolve(
				ResolutionContext resolutionContext)
			{
				BaseCodeNode baseNode = new BaseCodeNode(resolutionContext.Object);

				DefaultCodeCompletionNameResolution result = new DefaultCodeCompletionNameResolution(null);
				result.Add(baseNode, TypeSubstitutionMap.EmptyMap);

				return result;
			}
		}
		
		public static readonly TypeExpression Null = new NullTypeExpression();
		public static readonly TypeExpression This = new ThisTypeExpression();
		public static readonly TypeExpression Base = new BaseTypeExpression();

		public abstract ICodeCompletionNameResolution Resolve(
			ResolutionContext resolutionContext);

		protected static ICodeCompletionObjectResolution[] ResolveArguments(
			ResolutionContext resolutionContext,
			List<TypeExpression> arguments)
		{
			if (resolutionContext == null)
				throw new ArgumentNullException("resolutionContext");
			if (arguments == null)
				throw new ArgumentNullException("arguments");

			int count = arguments.Count;
			ICodeCompletionObjectResolution[] argumentList = new ICodeCompletionObjectResolution[count];
			for (int i = 0; i < count; i++)
			{
				TypeExpression argument = arguments[i];
				// Each slot defaults to the empty resolution, so a null or unresolved argument
				// still holds its position. For example, arguments [a, null] give a two-element
				// array whose second entry is empty.
				ICodeCompletionObjectResolution argExpression = DefaultResolutions.EmptyObjectResolution;
				if (argument != null)
				{
					ICodeCompletionNameResolution argResolution = argument.Resolve(resolutionContext);
					if (argResolution.Count > 0)
					{
						argExpression = argResolution.Count == 1 ? argResolution.Representant : argResolution[0];
					}
				}
				argumentList[i] = argExpression;
			}

			return argumentList;
		}
	}
}
