/*
 * Recognises one token at a time, character by character, for the C# tokenizer. A table automaton
 * built from the grammar handles most tokens, while identifiers, including '@'-prefixed ones, are
 * matched by hand using Unicode categories. Move advances by one character and returns false once
 * the token cannot continue. Accepting then holds the symbol matched so far, and Reset must be
 * called before the next token.
 */
namespace MELMEREN.CSharpParser
{
	using MELMEREN.Parser;

	using System;
	using System.Diagnostics;
	using System.Globalization;

	public class CSharpFiniteAutomaton : IFiniteAutomaton
	{
		#region Enums

		/// <summary>
		/// Initial starts a token and Error stays set until Reset. TableFA defers to the table. The
		/// CustomHandling states cover the character after '@', the same point when the table also
		/// took '@', and the characters after an identifier's first.
		/// </summary>
		private enum State
		{
			Initial,

			Error,

			TableFA,

			CustomHandlingIDFirst,

			CustomHandlingIDFirstVerbatim,

			CustomHandlingIDNext
		}

		#endregion Enums

		#region Public Properties

		public Symbol Accepting
		{
			get
			{
				return this.accepting;
			}
		}

		#endregion Public Properties

		#region Methods

		/// <summary>
		/// On success it copies the table's accepting symbol and switches to TableFA. On failure it
		/// changes nothing, so each caller chooses its own fallback.
		/// </summary>
		private bool MoveFA( char inputCharacter )
		{
			if ( !this.tableFA.Move( inputCharacter ) )
			{
				return false;
			}

			this.accepting = this.tableFA.Accepting;
			this.state = State.TableFA;
			return true;
		}

		#endregion Methods

		#region Constructors and Destructors

		public CSharpFiniteAutomaton()
		{
			this.tableFA = new TableFiniteAutomaton( CSharpParser.CSharpGrammar );
			this.state = State.Initial;
		}

		#endregion Constructors and Destructors

		#region Methods

		private static bool IsIdentifierFirst( char inputCharacter )
		{
			UnicodeCategory uc = char.GetUnicodeCategory( inputCharacter );
			switch ( uc )
			{
				case UnicodeCategory.UppercaseLetter:
				case UnicodeCategory.LowercaseLetter:
				case UnicodeCategory.TitlecaseLetter:
				case UnicodeCategory.ModifierLetter:
				case UnicodeCategory.OtherLetter:
				case UnicodeCategory.LetterNumber:
					return true;
			}

			if ( inputCharacter == '_' )
			{
				return true;
			}
			return false;
		}

		#endregion Methods

		#region Static Methods

		/// <summary>
		/// Later characters also allow marks, decimal digits, format characters and connector
		/// punctuation, which covers '_'.
		/// </summary>
		private static bool IsIdentifierNext( char inputCharacter )
		{
			UnicodeCategory uc = char.GetUnicodeCategory( inputCharacter );
			switch ( uc )
			{
				case UnicodeCategory.UppercaseLetter:
				case UnicodeCategory.LowercaseLetter:
				case UnicodeCategory.TitlecaseLetter:
				case UnicodeCategory.ModifierLetter:
				case UnicodeCategory.OtherLetter:
				case UnicodeCategory.NonSpacingMark:
				case UnicodeCategory.SpacingCombiningMark:
				case UnicodeCategory.DecimalDigitNumber:
				case UnicodeCategory.LetterNumber:
				case UnicodeCategory.Format:
				case UnicodeCategory.ConnectorPunctuation:
					return true;
			}
			return false;
		}

		#endregion Static Methods

		#region Public Methods and Operators

		public bool Move( char inputCharacter )
		{
			switch ( this.state )
			{
				case State.Initial:
					// '@' is offered to the table too. If the table accepts it, the verbatim state
					// keeps both readings open; otherwise only an identifier may follow. Accepting
					// is cleared first, so '@' alone matches nothing unless the table accepts it.
					if ( inputCharacter == '@' )
					{
						this.accepting = null;
						this.state = this.MoveFA( inputCharacter ) ? State.CustomHandlingIDFirstVerbatim : State.CustomHandlingIDFirst;
						return true;
					}

					// From this state, identifier-start characters never reach the table. They are
					// accepted as IDENTIFIER at once, so 'x' yields IDENTIFIER after one
					// character.
					if ( IsIdentifierFirst( inputCharacter ) )
					{
						this.accepting = CSharpParser.GetCSharpSymbol( SymbolConstants.IDENTIFIER );
						this.state = State.CustomHandlingIDNext;
						return true;
					}

					goto case State.TableFA;

				case State.TableFA:
					if ( !this.MoveFA( inputCharacter ) )
					{
						goto case State.Error;
					}
					return true;

				case State.CustomHandlingIDFirstVerbatim:
					// If the table cannot continue after '@', the character is tried as an
					// identifier start instead.
					if ( !this.MoveFA( inputCharacter ) )
					{
						goto case State.CustomHandlingIDFirst;
					}
					return true;

				case State.CustomHandlingIDFirst:
					if ( !IsIdentifierFirst( inputCharacter ) )
					{
						goto case State.Error;
					}
					this.accepting = CSharpParser.GetCSharpSymbol( SymbolConstants.IDENTIFIER );
					this.state = State.CustomHandlingIDNext;
					return true;

				case State.CustomHandlingIDNext:
					if ( !IsIdentifierNext( inputCharacter ) )
					{
						goto case State.Error;
					}
					return true;

				// Every later Move returns false until Reset.
				case State.Error:
					this.state = State.Error;
					this.accepting = null;
					return false;

				default:
					Debug.Fail( "Should not get here!" );
					throw new InvalidOperationException();
			}
		}

		public void Reset()
		{
			this.tableFA.Reset();
			// Takes the table's accepting symbol, which is what empty input matches.
			this.accepting = this.tableFA.Accepting;
			this.state = State.Initial;
		}

		#endregion Public Methods and Operators

		#region Fields

		private Symbol accepting;

		private TableFiniteAutomaton tableFA;

		private State state;

		#endregion Fields
	}
}
