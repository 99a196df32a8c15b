/*
 * Highlighting source for a range of one line. Acquire takes the line, the range and an entering
 * open span. Get returns one word's offset, length, colors and renderer through out parameters,
 * and Release ends work on the line.
 */
namespace MELMEREN.TextDocument {
	using MELMEREN.TextDocument.Editor;

	public interface IHighlightingProvider : ISynchronized
	{
		IHighlightingOpenSpanValue StartingOpenSpan {
			get;
		}
		
		void Acquire(ITextLine line, int startIndex, int length, IHighlightingOpenSpanValue enterOpenSpan);

		void Release(ITextLine line);
		
		IHighlightingOpenSpanValue OpenSpan {
			get;
		}
		
		bool Get(out int wordOffset, out int wordLength, out TextColorConfiguration wordConfiguration, out IDocumentTextRenderer wordTextRenderer);
	}
}
