/*
 * Represents a body with no code text; it reports itself as not empty, and its generator writes at
 * most a terminator.
 */
using System;

using MELMEREN.Parser;
using MELMEREN.SourceCode.Languages;
using MELMEREN.TextDocument;

namespace MELMEREN.SourceCode.UserData
{
	[Serializable]
	public class ExternCodeGenerator : ICodeGenerator
	{
		public void Generate(IContainerGenerator containerGenerator, IGenerator generator, GeneratorWriter writer, ICode graph, ParserErrorHandler parserErrorHandler, ScopeType scopeType)
		{
			if(writer == null)
			{
				throw new ArgumentNullException("writer");
			}

			// Only ScopeType.None is accepted; any other scope throws.
			if(scopeType != ScopeType.None)
			{
				throw new InvalidOperationException();
			}

			// Every language other than Visual Basic gets a single ";" in place of a body, and
			// Visual Basic gets nothing.
			if(writer.Language != LanguageManager.VisualBasicLanguage)
			{
				writer.Write(";");
			}
		}
	}

	[Serializable]
	public class ExternCode : Code, IExternCode
	{
		#region cTors
		protected ExternCode(XmlLoaderInfo info) : base(info)
		{
		}

		public ExternCode(LanguageEntity owner) : base(owner)
		{
		}
		#endregion

		public override ICodeGenerator CreateCodeGenerator()
		{
			return new ExternCodeGenerator();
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
