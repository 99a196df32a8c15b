using System;

namespace MELMEREN.TextDocument
{
	/// <summary>
	/// Line delimiter service recognizing <c>\r\n</c>, <c>\r</c> and <c>\n</c> as line delimiters
	/// and using the environment's new line string.
	/// </summary>
	public sealed class EnvironmentLineDelimiterService : ILineDelimiterService
	{
		private static readonly char[] LineDelimiters = new char[] {'\n', '\r'};
		
		/// <summary>
		/// The single instance of <see cref="EnvironmentLineDelimiterService"/>.
		/// </summary>
		public static readonly EnvironmentLineDelimiterService Instance = new EnvironmentLineDelimiterService();
		
		private EnvironmentLineDelimiterService()
		{
		}
		
		/// <inherit-doc/>
		public string NewLine
		{
			get { return Environment.NewLine; }
		}
		
		/// <inherit-doc/>
		public bool FindDelimiter(string text, int fromOffset, out int delimiterOffset, out int delimiterLength)
		{
			if (text != null)
			{
				// "\r\n" counts as one two-character delimiter, and a lone '\r' or '\n' as one
				// character. For "a\r\nb" this gives offset 1, length 2.
				int index = text.IndexOfAny(LineDelimiters, fromOffset);
				
				if (index >= 0)
				{
					delimiterOffset = index;
					
					if (text[index] == '\r')
					{
						index++;
						
						// The bounds check makes a '\r' at the very end of the text a
						// one-character delimiter.
						if (index < text.Length && text[index] == '\n')
						{
							delimiterLength = 2;
							return true;
						}
					}
					
					delimiterLength = 1;
					return true;
				}
			}
			
			// Null text and text without a delimiter both return false with zero outputs.
			delimiterOffset = delimiterLength = 0;
			return false;
		}
	}
	
	/// <summary>
	/// Line delimiter service which never finds any delimiter.
	/// </summary>
	public sealed class NullLineDelimiterService : ILineDelimiterService
	{
		/// <summary>
		/// The single instance of <see cref="NullLineDelimiterService"/>.
		/// </summary>
		public static readonly NullLineDelimiterService Instance = new NullLineDelimiterService();
		
		private NullLineDelimiterService()
		{
		}
		
		/// <inherit-doc/>
		public string NewLine
		{
			get { return string.Empty; }
		}
		
		/// <inherit-doc/>
		public bool FindDelimiter(string text, int fromOffset, out int delimiterOffset, out int delimiterLength)
		{
			delimiterOffset = delimiterLength = 0;
			return false;
		}
	}
}
