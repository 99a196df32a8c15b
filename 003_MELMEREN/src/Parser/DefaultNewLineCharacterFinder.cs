using System;

namespace MELMEREN.Parser
{
	/// <summary>
	/// The default new-line-character finder searches either for a 
	/// carriage return or a line feed character, whichever comes first.
	/// </summary>
	public sealed class DefaultNewLineCharacterFinder : INewLineCharacterFinder
	{
		/// <summary>The single instance of <see cref="DefaultNewLineCharacterFinder"/>.</summary>
		public static readonly DefaultNewLineCharacterFinder Instance = new DefaultNewLineCharacterFinder();

		private DefaultNewLineCharacterFinder()
		{
		}

		/// <see cref="INewLineCharacterFinder.FindNewLineCharacter"/>
		public int FindNewLineCharacter(string text)
		{
			// A null text is rejected rather than treated as having no new line.
			if (text == null)
				throw new ArgumentNullException("text");
			// Returns the index of whichever of the two characters comes first, or -1 when the
			// text holds neither; a "\r\n" pair yields the index of the '\r'.
			return text.IndexOfAny(new char[] { '\r', '\n' });
		}
	}
}
