/*
 * A method body whose content is written by the enclosing type at generation time. The generator
 * checks the owner chain, then passes the method, the writer and this body to the type's
 * PerformGeneratedBodyGeneration. The body reports itself as not empty.
 */
using System;

using MELMEREN.CodeCompletion;
using MELMEREN.Parser;
using MELMEREN.SourceCode.Languages;
using MELMEREN.TextDocument;

namespace MELMEREN.SourceCode.UserData
{
	[Serializable]
	public class GeneratedBody : Code
	{
		private class GeneratedBodyGenerator : ICodeGenerator
		{
			#region cTors
			public GeneratedBodyGenerator()
			{
			}
			#endregion

			public void Generate(IContainerGenerator containerGenerator, IGenerator generator, GeneratorWriter writer, ICode graph, ParserErrorHandler parserErrorHandler, ScopeType scopeType)
			{
				// The scope is opened before and closed after the delegated output, so the type
				// writes only the inner content.
				if(scopeType != ScopeType.None)
				{
					writer.GenerateOpenScope(scopeType);
				}

				// Owner.Owner must be a MethodBase, and the owner above it must implement
				// ICustomClassGenerator. A mismatch in either throws ArgumentOutOfRangeException.
				if(!(((GeneratedBody)graph).Owner.Owner is MethodBase))
				{
					throw new ArgumentOutOfRangeException("Missing method.");
				}

				if(!(((GeneratedBody)graph).Owner.Owner.Owner is ICustomClassGenerator))
				{
					throw new ArgumentOutOfRangeException("Parent object must implement ICustomClassGenerator.");
				}

				((ICustomClassGenerator)((GeneratedBody)graph).Owner.Owner.Owner).PerformGeneratedBodyGeneration((object)((GeneratedBody)graph).Owner.Owner as MethodBase, containerGenerator, writer, graph, parserErrorHandler);

				if(scopeType != ScopeType.None)
				{
					writer.GenerateCloseScope(scopeType);
				}
			}
		}

		#region cTors
		public GeneratedBody(LanguageEntity owner) : base(owner)
		{
		}

		protected GeneratedBody(XmlLoaderInfo info) : base(info)
		{
		}
		#endregion

		public override ICodeGenerator CreateCodeGenerator()
		{
			return new GeneratedBodyGenerator();
		}

		public override bool IsEmpty
		{
			get
			{
				return false;
			}
		}
	}
}
