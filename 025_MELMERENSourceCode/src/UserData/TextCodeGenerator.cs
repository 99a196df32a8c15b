/*
 * Writes a TextCode body's document text to the generator writer. It wraps the text in the
 * requested scope and in begin and end object marks for the code and its document.
 */
using System;
using System.IO;

using MELMEREN.Parser;
using MELMEREN.SourceCode.Languages;
using MELMEREN.TextDocument;

namespace MELMEREN.SourceCode.UserData
{
	[Serializable]
	public class TextCodeGenerator : ICodeGenerator
	{
		#region ICodeGenerator Members

		public void Generate(IContainerGenerator containerGenerator, IGenerator generator, GeneratorWriter writer, ICode graph, ParserErrorHandler parserErrorHandler, ScopeType scopeType)
		{
			if(writer == null)
			{
				throw new ArgumentNullException("writer");
			}

			TextCode textCode = (TextCode)graph;
			writer.BeginObject(textCode);

			if(scopeType != ScopeType.None)
			{
				writer.GenerateOpenScope(scopeType);
			}

			writer.Write(String.Empty);

			Document doc = textCode.Document;

			writer.BeginObject(doc);

			// Reader locks on the document and then on its text are held while the text streams
			// out, with line ends written as Environment.NewLine.
			using(IDisposable syncRead = doc.SyncLock.AcquireReader())
			{
				using(IDisposable syncText = doc.Text.SyncLock.AcquireReader())
				{
					using(TextReader tr = new DocumentTextReader(doc.Text, Environment.NewLine))
					{
						writer.Write(tr);
					}
				}
			}

			// Closes the document mark inside the scope; the last EndObject closes the code mark
			// outside it, in the reverse order of the BeginObject calls.
			writer.EndObject();

			if(scopeType != ScopeType.None)
			{
				writer.GenerateCloseScope(scopeType);
			}

			writer.EndObject();
		}

		#endregion
	}
}
