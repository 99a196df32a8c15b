/*
 * Finds the first line break in a string for the C# parser, through one shared instance.
 */
namespace MELMEREN.CSharpParser
{
	using MELMEREN.Parser;

	using System;
	using System.Diagnostics.CodeAnalysis;

	public sealed class CSharpNewLineCharacterFinder : INewLineCharacterFinder
	{
		#region Static Fields

		[ SuppressMessage( "Microsoft.Design", "CA1000:DoNotDeclareStaticMembersOnGenericTypes" ) ]
		public static readonly CSharpNewLineCharacterFinder Instance = new CSharpNewLineCharacterFinder();

		#endregion Static Fields

		#region Constructors and Destructors

		private CSharpNewLineCharacterFinder()
		{
		}

		#endregion Constructors and Destructors

		#region Public Methods and Operators

		/// <summary>
		/// Returns the index of the first carriage return, line feed, U+2028 line separator or
		/// U+2029 paragraph separator, or -1 when none occurs. Throws on null.
		/// </summary>
		public int FindNewLineCharacter( string text )
		{
			if ( text == null )
			{
				throw new ArgumentNullException( "text" );
			}

			const string NewLineCharacterSet = "\r" + "\n" + "\x2028" + "\x2029";
			return text.IndexOfAny( NewLineCharacterSet.ToCharArray() );
		}

		#endregion Public Methods and Operators
	}
}
