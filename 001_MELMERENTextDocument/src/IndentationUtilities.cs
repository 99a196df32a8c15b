/*
 * Static helpers that measure a line's leading whitespace as a visual column, with ITextLine and
 * string overloads that run the same loop. A tab advances to the next multiple of the tab stop,
 * and every other whitespace character adds one. The out values give the index of the first
 * non-whitespace character and the full length.
 */
namespace MELMEREN.TextDocument {
	using System;
	
	public sealed class IndentationUtilities
	{
		private IndentationUtilities() {}
		
		public static int CalcIndentation(ITextLine line, int documentTabStop, out int indentIndex, out int lineLength)
		{
			return CalcIndentation(line, int.MaxValue, documentTabStop, out indentIndex, out lineLength);
		}
		
		public static int CalcIndentation(ITextLine line, int maxLength, int documentTabStop, out int indentIndex, out int lineLength)
		{
			if (line == null) {
				throw new ArgumentNullException("line");
			}
			
			int i = 0;
			int indent = 0;
			
			lineLength = line.Length;
			
			// maxLength only limits how far the scan goes: the int.MaxValue overloads scan the
			// whole line, and lineLength always holds the full length.
			if (lineLength < maxLength) {
				maxLength = lineLength;
			}
			
			while (i < maxLength && Char.IsWhiteSpace(line[i])) {
				char c = line[i];
				
				if (c == '\t') {
					// Example with a tab stop of 4: at column 2 a tab moves to 2 + (4 - 2) = 4,
					// and at column 4 it moves to 8.
					indent += documentTabStop - (indent % documentTabStop);
				} else {
					indent++;
				}
				
				i++;
			}
			
			indentIndex = i;
			
			return indent;
		}

		public static int CalcIndentation(string text, int documentTabStop, out int indentIndex, out int lineLength)
		{
			return CalcIndentation(text, int.MaxValue, documentTabStop, out indentIndex, out lineLength);
		}
				
		public static int CalcIndentation(string text, int maxLength, int documentTabStop, out int indentIndex, out int lineLength)
		{
			if (text == null) {
				throw new ArgumentNullException("text");
			}
			
			int i = 0;
			int indent = 0;
			
			lineLength = text.Length;
			
			if (lineLength < maxLength) {
				maxLength = lineLength;
			}
	
			while (i < maxLength && Char.IsWhiteSpace(text[i])) {
				char c = text[i];
				
				if (c == '\t') {
					indent += documentTabStop - (indent % documentTabStop);
				} else {
					indent++;
				}
				
				i++;
			}
			
			indentIndex = i;
			
			return indent;
		}
	}
}
