using System;
using MELMEREN.SourceCode;

namespace MELMEREN.CSharpParser.CodeCompletion
{
	/// <summary>
	/// Utilities for working with ICodeCompletionTextSource objects.
	/// </summary>
	public sealed class CodeCompletionTextSourceUtilities
	{
		private CodeCompletionTextSourceUtilities() {}

		/// <summary>
		/// Extracts the source between start (inclusive) and end (exclusive)
		/// from the given text using the newLineDelim string to detect end of
		/// lines.
		/// </summary>
		/// <remarks>
		/// Throws <see cref="ArgumentNullException"/> if text or newLineDelim is null.
		/// <br/>
		/// Returns empty string if the length of the region is approximately zero.
		/// <br/>
		/// Might return partial result if there are not enough lines in the text
		/// (all of which could be empty). 
		/// </remarks>
		public static string ExtractRegion(string text, TextCoordinates start, TextCoordinates end, string newLineDelim)
		{
			if (text == null)
			{
				throw new ArgumentNullException("text");
			}
			if (newLineDelim == null)
			{
				throw new ArgumentNullException("newLineDelim");
			}

			// Both coordinates compare as a whole, so an end at or before the start gives an empty
			// result instead of a negative length.
			if (start >= end)
			{
				return string.Empty;
			}

			int idxSource;
			int idxNextDelim = 0;
			int idxNextLine = text.IndexOf(newLineDelim, idxNextDelim);

			// Lines count from zero. Each pass skips one delimiter and shifts end down with start,
			// so end stays relative to the start line; e.g. start (2,4) and end (3,1) become (0,4)
			// and (1,1).
			while (start.Line > 0)
			{
				if (idxNextLine < 0)
				{
					// start line not found
					return string.Empty;
				}

				start.Line--;
				end.Line--;
				idxNextDelim = idxNextLine + newLineDelim.Length;
				idxNextLine = text.IndexOf(newLineDelim, idxNextDelim);
			}
			// Character is added without checking the line length, so a column past the line end
			// reaches into the next line.
			idxSource = idxNextDelim + start.Character;

			// End is now counted from the start line, so the scan resumes where the first loop
			// stopped.
			while (end.Line > 0)
			{
				if (idxNextLine < 0)
				{
					// reached the end of text before end line found
					return text.Substring(idxSource);
				}

				end.Line--;
				idxNextDelim = idxNextLine + newLineDelim.Length;
				idxNextLine = text.IndexOf(newLineDelim, idxNextDelim);
			}
			int idxEnd = idxNextDelim + end.Character;

			return text.Substring(idxSource, idxEnd - idxSource);
		}
	}
}
