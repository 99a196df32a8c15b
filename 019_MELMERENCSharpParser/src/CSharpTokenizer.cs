using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Globalization;
using MELMEREN.Parser;

namespace MELMEREN.CSharpParser
{
	/// <summary>
	/// A tokenizer for the C# language source text.  The character literals, regular string literals
	/// and the verbatim string literals are translated to raw characters. The integer literals are
	/// stored using System.IConvertible values.  Real literals are stored using System.IConvertible 
	/// values.  The normalization of the numerics is done for the decimal floating point type values,
	/// see the comments and documentation of the class for more details.
	/// </summary>
	public class CSharpTokenizer:Tokenizer
	{
		private static Symbol CharacterLiteralErrorSymbol
		{
			get
			{
				// The symbol is looked up lazily on first use and then cached for the process. The
				// unsynchronized check is harmless, because two threads would fetch and store the
				// same symbol.
				if (_characterLiteralErrorSymbol == null)
					_characterLiteralErrorSymbol = CSharpParser.GetCSharpSymbol(SymbolConstants.CHARACTER_LITERAL_ERROR);
				
				return _characterLiteralErrorSymbol;
			}
		}
		private static Symbol RegularStringLiteralErrorSymbol
		{
			get
			{
				if (_regularStringLiteralErrorSymbol == null)
					_regularStringLiteralErrorSymbol = CSharpParser.GetCSharpSymbol(SymbolConstants.REGULAR_STRING_LITERAL_ERROR);
				
				return _regularStringLiteralErrorSymbol;
			}
		}
		private static Symbol VerbatimStringLiteralErrorSymbol
		{
			get
			{
				if (_verbatimStringLiteralErrorSymbol == null)
					_verbatimStringLiteralErrorSymbol = CSharpParser.GetCSharpSymbol(SymbolConstants.VERBATIM_STRING_LITERAL_ERROR);

				return _verbatimStringLiteralErrorSymbol;
			}
		}
		private static Symbol IdentifierSymbol
		{
			get
			{
				if (_identifierSymbol == null)
					_identifierSymbol = CSharpParser.GetCSharpSymbol(SymbolConstants.IDENTIFIER);
				
				return _identifierSymbol;
			}
		}
	
		private static Symbol _characterLiteralErrorSymbol = null;
		private static Symbol _regularStringLiteralErrorSymbol = null;
		private static Symbol _verbatimStringLiteralErrorSymbol = null;
		private static Symbol _identifierSymbol = null;
		/// <summary>
		/// Returns a System.Globalization.NumberFormatInfo instance that should be
		/// used with .NET conversion functions (int.TryParse(), float.TryParse(),
		/// double.TryParse(), decimal.TryParse(), Convert.ToX(), etc.) in order to
		/// adhere to the numeric specifications of the C# language.
		/// </summary>
		public static NumberFormatInfo CSharpNumberFormatInfo
		{
			get{return numberFormatInfo;}
		}
		private static NumberFormatInfo numberFormatInfo;
		/// <summary>
		/// Returns a hashtable that maps the C# keyword sequences into the corresponding
		/// keyword symbols.
		/// </summary>
		private static Hashtable KeywordToSymbol
		{
			get
			{
				// The table is built once and then only read. There are 77 entries, so a capacity
				// of 128 avoids rehashing. Adding a duplicate keyword would throw
				// ArgumentException the first time the table is built. Parsers run on several
				// threads (the updaters), so the table is built under a lock that every reader
				// passes, and none sees it half filled.
				lock (keywordToSymbolLock)
				if (_keywordToSymbol == null)
				{
					_keywordToSymbol = new Hashtable(128);
					_keywordToSymbol.Add("abstract", CSharpParser.GetCSharpSymbol(SymbolConstants.ABSTRACT));
					_keywordToSymbol.Add("as", CSharpParser.GetCSharpSymbol(SymbolConstants.AS));
					_keywordToSymbol.Add("base", CSharpParser.GetCSharpSymbol(SymbolConstants.BASE));
					_keywordToSymbol.Add("bool", CSharpParser.GetCSharpSymbol(SymbolConstants.BOOL));
					_keywordToSymbol.Add("break", CSharpParser.GetCSharpSymbol(SymbolConstants.BREAK));
					_keywordToSymbol.Add("byte", CSharpParser.GetCSharpSymbol(SymbolConstants.BYTE));
					_keywordToSymbol.Add("case", CSharpParser.GetCSharpSymbol(SymbolConstants.CASE));
					_keywordToSymbol.Add("catch", CSharpParser.GetCSharpSymbol(SymbolConstants.CATCH));
					_keywordToSymbol.Add("class", CSharpParser.GetCSharpSymbol(SymbolConstants.CLASS));
					_keywordToSymbol.Add("const", CSharpParser.GetCSharpSymbol(SymbolConstants.CONST));
					_keywordToSymbol.Add("continue", CSharpParser.GetCSharpSymbol(SymbolConstants.CONTINUE));
					_keywordToSymbol.Add("decimal", CSharpParser.GetCSharpSymbol(SymbolConstants.DECIMAL));
					_keywordToSymbol.Add("default", CSharpParser.GetCSharpSymbol(SymbolConstants.DEFAULT));
					_keywordToSymbol.Add("delegate", CSharpParser.GetCSharpSymbol(SymbolConstants.DELEGATE));
					_keywordToSymbol.Add("do", CSharpParser.GetCSharpSymbol(SymbolConstants.DO));
					_keywordToSymbol.Add("double", CSharpParser.GetCSharpSymbol(SymbolConstants.DOUBLE));
					_keywordToSymbol.Add("else", CSharpParser.GetCSharpSymbol(SymbolConstants.ELSE));
					_keywordToSymbol.Add("enum", CSharpParser.GetCSharpSymbol(SymbolConstants.ENUM));
					_keywordToSymbol.Add("event", CSharpParser.GetCSharpSymbol(SymbolConstants.EVENT));
					_keywordToSymbol.Add("explicit", CSharpParser.GetCSharpSymbol(SymbolConstants.EXPLICIT));
					_keywordToSymbol.Add("extern", CSharpParser.GetCSharpSymbol(SymbolConstants.EXTERN));
					_keywordToSymbol.Add("false", CSharpParser.GetCSharpSymbol(SymbolConstants.FALSE));
					_keywordToSymbol.Add("finally", CSharpParser.GetCSharpSymbol(SymbolConstants.FINALLY));
					_keywordToSymbol.Add("fixed", CSharpParser.GetCSharpSymbol(SymbolConstants.FIXED));
					_keywordToSymbol.Add("float", CSharpParser.GetCSharpSymbol(SymbolConstants.FLOAT));
					_keywordToSymbol.Add("for", CSharpParser.GetCSharpSymbol(SymbolConstants.FOR));
					_keywordToSymbol.Add("foreach", CSharpParser.GetCSharpSymbol(SymbolConstants.FOREACH));
					_keywordToSymbol.Add("goto", CSharpParser.GetCSharpSymbol(SymbolConstants.GOTO));
					_keywordToSymbol.Add("char", CSharpParser.GetCSharpSymbol(SymbolConstants.CHAR));
					_keywordToSymbol.Add("checked", CSharpParser.GetCSharpSymbol(SymbolConstants.CHECKED));
					_keywordToSymbol.Add("if", CSharpParser.GetCSharpSymbol(SymbolConstants.IF));
					_keywordToSymbol.Add("implicit", CSharpParser.GetCSharpSymbol(SymbolConstants.IMPLICIT));
					_keywordToSymbol.Add("in", CSharpParser.GetCSharpSymbol(SymbolConstants.IN));
					_keywordToSymbol.Add("int", CSharpParser.GetCSharpSymbol(SymbolConstants.INT));
					_keywordToSymbol.Add("interface", CSharpParser.GetCSharpSymbol(SymbolConstants.INTERFACE));
					_keywordToSymbol.Add("internal", CSharpParser.GetCSharpSymbol(SymbolConstants.INTERNAL));
					_keywordToSymbol.Add("is", CSharpParser.GetCSharpSymbol(SymbolConstants.IS));
					_keywordToSymbol.Add("lock", CSharpParser.GetCSharpSymbol(SymbolConstants.LOCK));
					_keywordToSymbol.Add("long", CSharpParser.GetCSharpSymbol(SymbolConstants.LONG));
					_keywordToSymbol.Add("namespace", CSharpParser.GetCSharpSymbol(SymbolConstants.NAMESPACE));
					_keywordToSymbol.Add("new", CSharpParser.GetCSharpSymbol(SymbolConstants.NEW));
					_keywordToSymbol.Add("null", CSharpParser.GetCSharpSymbol(SymbolConstants.NULL));
					_keywordToSymbol.Add("object", CSharpParser.GetCSharpSymbol(SymbolConstants.OBJECT));
					_keywordToSymbol.Add("operator", CSharpParser.GetCSharpSymbol(SymbolConstants.OPERATOR));
					_keywordToSymbol.Add("out", CSharpParser.GetCSharpSymbol(SymbolConstants.OUT));
					_keywordToSymbol.Add("override", CSharpParser.GetCSharpSymbol(SymbolConstants.OVERRIDE));
					_keywordToSymbol.Add("params", CSharpParser.GetCSharpSymbol(SymbolConstants.PARAMS));
					_keywordToSymbol.Add("private", CSharpParser.GetCSharpSymbol(SymbolConstants.PRIVATE));
					_keywordToSymbol.Add("protected", CSharpParser.GetCSharpSymbol(SymbolConstants.PROTECTED));
					_keywordToSymbol.Add("public", CSharpParser.GetCSharpSymbol(SymbolConstants.PUBLIC));
					_keywordToSymbol.Add("readonly", CSharpParser.GetCSharpSymbol(SymbolConstants.READONLY));
					_keywordToSymbol.Add("ref", CSharpParser.GetCSharpSymbol(SymbolConstants.REF));
					_keywordToSymbol.Add("return", CSharpParser.GetCSharpSymbol(SymbolConstants.RETURN));
					_keywordToSymbol.Add("sbyte", CSharpParser.GetCSharpSymbol(SymbolConstants.SBYTE));
					_keywordToSymbol.Add("sealed", CSharpParser.GetCSharpSymbol(SymbolConstants.SEALED));
					_keywordToSymbol.Add("short", CSharpParser.GetCSharpSymbol(SymbolConstants.SHORT));
					_keywordToSymbol.Add("sizeof", CSharpParser.GetCSharpSymbol(SymbolConstants.SIZEOF));
					_keywordToSymbol.Add("stackalloc", CSharpParser.GetCSharpSymbol(SymbolConstants.STACKALLOC));
					_keywordToSymbol.Add("static", CSharpParser.GetCSharpSymbol(SymbolConstants.STATIC));
					_keywordToSymbol.Add("string", CSharpParser.GetCSharpSymbol(SymbolConstants.STRING));
					_keywordToSymbol.Add("struct", CSharpParser.GetCSharpSymbol(SymbolConstants.STRUCT));
					_keywordToSymbol.Add("switch", CSharpParser.GetCSharpSymbol(SymbolConstants.SWITCH));
					_keywordToSymbol.Add("this", CSharpParser.GetCSharpSymbol(SymbolConstants.THIS));
					_keywordToSymbol.Add("throw", CSharpParser.GetCSharpSymbol(SymbolConstants.THROW));
					_keywordToSymbol.Add("true", CSharpParser.GetCSharpSymbol(SymbolConstants.TRUE));
					_keywordToSymbol.Add("try", CSharpParser.GetCSharpSymbol(SymbolConstants.TRY));
					_keywordToSymbol.Add("typeof", CSharpParser.GetCSharpSymbol(SymbolConstants.TYPEOF));
					_keywordToSymbol.Add("uint", CSharpParser.GetCSharpSymbol(SymbolConstants.UINT));
					_keywordToSymbol.Add("ulong", CSharpParser.GetCSharpSymbol(SymbolConstants.ULONG));
					_keywordToSymbol.Add("unchecked", CSharpParser.GetCSharpSymbol(SymbolConstants.UNCHECKED));
					_keywordToSymbol.Add("unsafe", CSharpParser.GetCSharpSymbol(SymbolConstants.UNSAFE));
					_keywordToSymbol.Add("ushort", CSharpParser.GetCSharpSymbol(SymbolConstants.USHORT));
					_keywordToSymbol.Add("using", CSharpParser.GetCSharpSymbol(SymbolConstants.USING));
					_keywordToSymbol.Add("virtual", CSharpParser.GetCSharpSymbol(SymbolConstants.VIRTUAL));
					_keywordToSymbol.Add("void", CSharpParser.GetCSharpSymbol(SymbolConstants.VOID));
					_keywordToSymbol.Add("volatile", CSharpParser.GetCSharpSymbol(SymbolConstants.VOLATILE));
					_keywordToSymbol.Add("while", CSharpParser.GetCSharpSymbol(SymbolConstants.WHILE));
				}
				
				return _keywordToSymbol;
			}
		}
		private static Hashtable _keywordToSymbol = null;
		private static readonly object keywordToSymbolLock = new object();

		private Tokenizer subTokenizer;

		static CSharpTokenizer()
		{
			// This invariant format makes parsing independent of the current culture: "." is
			// always the decimal separator and there is no group separator, so "1,5" never reads
			// as 1.5.
			numberFormatInfo = new NumberFormatInfo();
			numberFormatInfo.NumberDecimalSeparator = ".";
			numberFormatInfo.NumberGroupSeparator = "";
			numberFormatInfo.CurrencyDecimalSeparator = ".";
			numberFormatInfo.CurrencyGroupSeparator = "";
			numberFormatInfo.PercentDecimalSeparator = ".";
			numberFormatInfo.PercentGroupSeparator = "";
			numberFormatInfo.CurrencySymbol = "";
			numberFormatInfo.NaNSymbol = "NaN";
			numberFormatInfo.NegativeInfinitySymbol = "-Infinity";
			numberFormatInfo.NegativeSign = "-";
			numberFormatInfo.PositiveInfinitySymbol = "Infinity";
			// The positive sign is empty, so a leading "+" in a literal is not taken as a sign by
			// this format.
			numberFormatInfo.PositiveSign = "";
		}

		/// <summary>
		/// Creates a new C# tokenizer with the specified input.
		/// </summary>
		/// <param name="input">
		/// The input reader with which the new tokenizer should be initialized.
		/// </param>
		public CSharpTokenizer(AbstractScannerReader input)
			:this(new AutomatonTokenizer(CSharpParser.CSharpGrammar, input, new CSharpFiniteAutomaton()))
		{
		}
		
		/// <summary>
		/// Creates a new C# tokenizer with the specified automatonTokenizer.
		/// </summary>
		/// <param name="automatonTokenizer">
		/// The input automatonTokenizer with which the new tokenizer should be initialized.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// automatonTokenizer is null.
		/// </exception>
		/// <remarks>
		/// The constructor is private because it wraps the source automatonTokenizer with
		/// the second phase tokenizer which does the look ahead conversions of the tokens.
		/// </remarks>
		private CSharpTokenizer(AutomatonTokenizer automatonTokenizer)
		{
			if (automatonTokenizer == null)
				throw new ArgumentNullException("automatonTokenizer");
			
			// The order of wrapping matters. The second phase must see the EOF symbol and keyword
			// symbols produced by the first phase, and it relies on Get never returning null.
			subTokenizer = new FirstPhaseTokenizer(automatonTokenizer);
			subTokenizer = new SecondPhaseTokenizer(subTokenizer);
		}

		/// <summary>
		/// The current location of the input reader.  It is denoted by the position of the character 
		/// following the last character of the last returned token.
		/// </summary>
		/// <value> The current location is a character position in the input source text.</value>
		public override ParseLocation CurrentLocation
		{
			get{return subTokenizer.CurrentLocation;}
		}
		
		/// <summary>
		/// The current position of the input reader. It is denoted by the index of the character 
		/// following the last character of the last returned token.
		/// </summary>
		public override int CurrentPosition
		{
			get{return subTokenizer.CurrentPosition;}
		}

		/// <summary>
		/// Returns the next token from the input source. This method modifies
		/// <code>CurrentPosition</code>s and <code>Messages</code> properties.
		/// </summary>
		/// <returns>
		/// The next symbol from the input source. If end of file has been reached,
		/// the EOF symbol is returned.
		/// </returns>
		public override ParseSymbol Get()
		{
			return subTokenizer.Get();
		}

		/// <summary>
		/// Determines whether the whole specified text forms a single C# identifier.
		/// </summary>
		/// <param name="text">
		/// The text to check.
		/// </param>
		/// <returns>
		/// True if the text is exactly one identifier token, false otherwise.
		/// </returns>
		public static bool IsValidIdentifier(string text)
		{
			if (text == null)
				throw new ArgumentNullException("text");
			
			using (TextReader reader = new StringReader(text))
			{
				CSharpTokenizer tokenizer = new CSharpTokenizer(new ScannerReader(reader));
				ParseSymbol symbol = tokenizer.Get();
				// All of these must hold: the first token starts at index 0, ends at the text
				// length and is an identifier. So "a b" is rejected because the token ends at 1, a
				// keyword such as "int" is rejected, and "" returns false through the EOF symbol.
				return symbol != null && symbol.RegionStart == 0 && symbol.RegionEnd == text.Length &&
					symbol.Symbol.Equals(IdentifierSymbol);
			}
		}
		
		#region Lexner symbol to IConvertible conversions
		
		/// <summary>
		/// Replaces the "+" symbol following the scientific exponent character "E"
		/// with an empty string in the given numeral.
		/// </summary>
		/// <param name="literal">
		/// A real literal from which to replace the unneeded plus symbol.
		/// </param>
		/// <returns>
		/// The normalized literal.
		/// </returns>
		private static string NormalizeRealLiteral(string literal)
		{
			// An empty literal is returned unchanged, because the regex would gain nothing from
			// running on it.
			if (literal.Length > 0)
				literal = RealLiteralNormalizer.Replace(literal, String.Empty);
			
			return literal;
		}
		
		// A regular expression that matches the plus symbol following the case insensitive scientific
		// exponent character "E" in a real literal.
		private static readonly Regex RealLiteralNormalizer = new Regex(@"(?<=\A[+-]?[0-9]*(\.[0-9]*)?[eE])\+(?=[0-9]*.?\Z)", RegexOptions.CultureInvariant);
		
		/// <summary>
		/// Interprets the C# or .NET integer literal.
		/// </summary>
		/// <param name="literal">
		/// A integer literal to interpret.
		/// </param>
		/// <returns>
		/// The interpreted int, uint, long or ulong value.
		/// </returns>
		public static object TranslateIntegerLiteral(string literal)
		{
			bool explicitSpec, valid;
			return TranslateIntegerLiteral(literal, out explicitSpec, out valid);
		}
		
		/// <summary>
		/// Interprets the C# or .NET integer literal.
		/// </summary>
		/// <param name="literal">
		/// A integer literal to interpret.
		/// </param>
		/// <param name="explicitSpec">
		/// An output parameter set to "true" in the case that explicit c# classification of the
		/// literal is made using "L", "l", "U" or "u" character suffix and a value of the literal
		/// is within the bounds of one of the explicitly specified classification, false otherwise.
		/// </param>
		/// <exception cref="ArgumentOutOfRangeException">
		/// The integer value is too large to be represented by any type supported
		/// by the C# language.
		/// </exception>
		/// <returns>
		/// The interpreted kind of integer.
		/// </returns>
		public static object TranslateIntegerLiteral(string literal, out bool explicitSpec)
		{
			bool valid;
			object value = TranslateIntegerLiteral(literal, out explicitSpec, out valid);

			// The two-argument overload turns every failure into an exception, including malformed
			// text and not just oversized values.
			if (!valid)
				throw new ArgumentOutOfRangeException("literal", literal, "The literal value is too large");
			
			return value;
		}
		
		/// <summary>
		/// Interprets the C# or .NET integer literal.
		/// </summary>
		/// <param name="literal">
		/// A integer literal to interpret.
		/// </param>
		/// <param name="explicitSpec">
		/// An output parameter set to "true" in the case that explicit c# classification of the
		/// literal is made using "L", "l", "U" or "u" character suffix and a value of the literal
		/// is within the bounds of one of the explicitly specified classification, false otherwise.
		/// </param>
		/// <param name="valid">
		/// An output parameter set to "false" in the case that the conversion completes unsuccessfully,
		/// "true" otherwise.
		/// </param>
		/// <returns>
		/// The interpreted kind of integer.
		/// </returns>
		public static object TranslateIntegerLiteral(string literal, out bool explicitSpec, out bool valid)
		{
			if (literal == null)
				throw new ArgumentNullException("literal");
			
			valid = true;
			explicitSpec = false;
			
			// An empty literal is marked not valid instead of throwing, so callers using the valid
			// flag get null.
			if (literal.Length == 0)
			{
				valid = false;
				return null;
			}

			int lit_len = literal.Length;
			bool ulSpec = false, lSpec = false;
			bool suffixEnded = false;
			// At most two suffix characters are removed, in any order and case, so "10UL", "10lu"
			// and "10Lu" are all accepted. A repeated suffix such as "LL" is also accepted here.
			for(int count = 2; count > 0 && lit_len > 0 && !suffixEnded; count--)
			{
				switch(literal[lit_len - 1])
				{
					case 'l':
					case 'L':
						lSpec = true;
						lit_len--;
						break;
					case 'u':
					case 'U':
						ulSpec = true;
						lit_len--;
						break;
					default:
						suffixEnded = true;
						break;
				}
			}
			
			if (lit_len < literal.Length)
				literal = literal.Substring(0, lit_len);
			
			try
			{
				if (literal.StartsWith("-"))
				{
					long l;
					if (!long.TryParse(literal, NumberStyles.Integer, CSharpTokenizer.CSharpNumberFormatInfo, out l))
					{
						valid = false;
						return null;
					}
					
					// explicitSpec is true when any U or L suffix is present. The documented rule
					// about the value fitting the chosen type is not checked here.
					explicitSpec = ulSpec ? true : lSpec;
					
					// A negative value with a U suffix falls through every branch and is reported
					// as not valid, because a negative literal cannot be unsigned.
					if (l <= int.MaxValue && l >= int.MinValue && !ulSpec && !lSpec)
						return (int)l;
					if (l <= long.MaxValue && l >= long.MinValue && !ulSpec)
						return l;
					
					valid = false;
					return null;
				}
				else
				{
					ulong ul;
					// Hex digits are converted with Convert.ToUInt64 in base 16. An out-of-range
					// or malformed hex literal throws and is caught below as not valid, rather
					// than going through TryParse.
					if (literal.ToUpper(CultureInfo.InvariantCulture).StartsWith("0X"))
						ul = Convert.ToUInt64(literal, 16);
					else if (!ulong.TryParse(literal, NumberStyles.Integer, CSharpTokenizer.CSharpNumberFormatInfo, out ul))
					{
						valid = false;
						return null;
					}
					
					explicitSpec = ulSpec ? true : lSpec;
					
					// The result takes the first type that fits, in this order: int, uint, long,
					// ulong. A U suffix skips the signed types, and an L suffix skips int and
					// uint. For example, "3000000000" becomes a uint and "3000000000L" becomes a
					// long.
					if (ul <= int.MaxValue && !ulSpec && !lSpec)
						return (int)ul;
					if (ul <= uint.MaxValue && !lSpec)
						return (uint)ul;
					if (ul <= long.MaxValue && !ulSpec)
						return (long)ul;

					// This is reached for values above long.MaxValue whatever the suffix, so
					// "10000000000000000000L" still comes back as a ulong.
					return ul;
				}
			}
			catch(Exception)
			{
				valid = false;
				return null;
			}
		}

		/// <summary>
		/// Interprets the C# or .NET real number literal.
		/// </summary>
		/// <param name="literal">
		/// A float, double or decimal typed literal to interpret.
		/// </param>
		/// <returns>
		/// The interpreted kind of real number.
		/// </returns>
		public static object TranslateRealLiteral(string literal)
		{
			bool explicitSpec;
			return TranslateRealLiteral(literal, out explicitSpec);
		}
		
		/// <summary>
		/// Interprets the C# or .NET real number literal.
		/// </summary>
		/// <param name="literal">
		/// A float, double or decimal typed literal to interpret.
		/// </param>
		/// <param name="explicitSpec">
		/// An output parameter set to "true" in the case that explicit c# classification of the
		/// literal is made using the "D", "F" or "M" (case insensitive) character suffix and a
		/// value of the literal is within the bounds of one of the explicitly specified
		/// classification, "false" otherwise.
		/// </param>
		/// <exception cref="ArgumentOutOfRangeException">
		/// The literal value is too large to be represented by any type supported
		/// by the C# language.
		/// </exception>
		/// <returns>
		/// The interpreted kind of real number.
		/// </returns>
		public static object TranslateRealLiteral(string literal, out bool explicitSpec)
		{
			bool valid;
			object value = TranslateRealLiteral(literal, out explicitSpec, out valid);
			
			if (!valid)
				throw new ArgumentOutOfRangeException("literal", literal, "The literal value is too large");
			
			return value;
		}
		
		/// <summary>
		/// Interprets the C# or .NET real number literal.
		/// </summary>
		/// <param name="literal">
		/// A float, double or decimal typed literal to interpret.
		/// </param>
		/// <param name="explicitSpec">
		/// An output parameter set to "true" in the case that explicit c# classification of the
		/// literal is made using the "D", "F" or "M" (case insensitive) character suffix and a
		/// value of the literal is within the bounds of one of the explicitly specified
		/// classification, false otherwise.
		/// </param>
		/// <param name="valid">
		/// An output parameter set to "false" in the case that the conversion completes unsuccessfully,
		/// "true" otherwise.
		/// </param>
		/// <returns>
		/// A new object storing the value of the interpreted float, double or decimal literal.
		/// </returns>
		public static object TranslateRealLiteral(string literal, out bool explicitSpec, out bool valid)
		{
			if (literal == null)
				throw new ArgumentNullException("literal");
			
			explicitSpec = false;
			valid = true;
			if (literal.Length == 0)
			{
				valid = false;
				return null;
			}
			
			try
			{
				// The exponent "+" is removed before the suffix is examined, so "1e+5f" parses as
				// "1e5".
				literal = NormalizeRealLiteral(literal);
				// A one-character literal such as "5" skips the suffix check, so a lone digit is
				// never mistaken for a suffixed value.
				if (literal.Length > 1)
					switch(literal[literal.Length - 1])
				{
					case 'f':
					case 'F':
						explicitSpec = true;
						float f;
						if (!float.TryParse(literal.Substring(0, literal.Length - 1),
						                    NumberStyles.Float | NumberStyles.AllowThousands, CSharpTokenizer.CSharpNumberFormatInfo, out f))
						{
							valid = false;
							return null;
						}
						return f;
					case 'm':
					case 'M':
						explicitSpec = true;
						decimal d;
						// Decimal uses NumberStyles.Number, which has no exponent, so "1e5m" fails
						// and is reported as not valid.
						if (!decimal.TryParse(literal.Substring(0, literal.Length - 1),
						                      NumberStyles.Number, CSharpTokenizer.CSharpNumberFormatInfo, out d))
						{
							valid = false;
							return null;
						}
						return d;
					case 'd':
					case 'D':
						explicitSpec = true;
						// A "d" or "D" suffix is removed and the value falls through to the double
						// parse below, just like a literal with no suffix.
						literal = literal.Substring(0, literal.Length - 1);
						break;
				}
				
				double doubleValue;
				// A literal with no suffix is parsed as a double. Thousands separators are
				// allowed, but the group separator is empty, so this has no effect on C# text.
				valid = double.TryParse(literal, NumberStyles.Float | NumberStyles.AllowThousands, CSharpTokenizer.CSharpNumberFormatInfo, out doubleValue);
				if (!valid)
					return null;
				return doubleValue;
			}
			catch
			{
				valid = false;
				return null;
			}
		}
		/// <summary>
		/// Translates the specified character literal according to the C# rules.
		/// </summary>
		/// <param name="literal">
		/// The literal to translate. This parameter can optionally contain apostrophes
		/// as the first and the last character of the string.
		/// </param>
		/// <returns>
		/// The translated character.
		/// </returns>
		public static char TranslateCharacterLiteral(string literal)
		{
			if (literal == null)
				throw new ArgumentNullException("literal");
			
			// An opening apostrophe is only skipped. A closing one is never checked, so "'a'" and
			// "a" both give 'a'. An empty literal throws from TranslateRawCharacter.
			bool apostrophes = literal.Length > 0 && literal[0] == '\'';
			int index = apostrophes ? 1 : 0;
			return TranslateRawCharacter(literal, ref index);
		}
		
		/// <summary>
		/// Translates the specified character literal according to the C# rules and
		/// translates the raw character into its value.
		/// </summary>
		/// <param name="literal">
		/// The literal to translate.
		/// </param>
		/// <param name="apostrophes">
		/// The argument "should" be true if the first and the last character of the
		/// literal are apostrophes, and "should not" be true if the first character
		/// is not an apostrophe. Any other combinations will cause the error to
		/// be reported.
		/// </param>
		/// <param name="errorIndex">
		/// An out parameter that stores the index at which the unexpected symbol was
		/// encountered or -1 if no parsing errors have occurred.
		/// </param>
		/// <returns>
		/// The translated character.
		/// </returns>
		public static char TranslateCharacterLiteral(string literal, bool apostrophes, out int errorIndex)
		{
			if (literal == null)
				throw new ArgumentNullException("literal");
			
			// errorIndex ends at -1 only when exactly one character, plus the apostrophes if
			// expected, uses up the whole literal. Otherwise it holds the index where reading
			// stopped. For example, "'ab'" stops at 2.
			errorIndex = 0;
			
			char value = '\0';
			// An empty literal returns '\0' with errorIndex 0, so it is reported as an error at
			// the first position.
			if (literal.Length > 0)
			{
				if (apostrophes)
				{
					if (literal[errorIndex] == '\'')
					{
						errorIndex++;
						
						if (errorIndex < literal.Length)
						{
							value = TranslateRawCharacter(literal, ref errorIndex);

							if (errorIndex < literal.Length &&
							    literal[errorIndex] == '\'')
							{
								errorIndex++;
								if (errorIndex >= literal.Length)
									errorIndex = -1;
							}
						}
					}
				}
				else
				{
					errorIndex = 0;
					value = TranslateRawCharacter(literal, ref errorIndex);
					
					if (errorIndex >= literal.Length)
						errorIndex = -1;
				}
			}

			return value;
		}
		
		/// <summary>
		/// Translates the specified string literal of any kind into a string according
		/// to the C# rules.
		/// </summary>
		/// <returns>
		/// The translated string.
		/// </returns>
		public static string TranslateStringLiteral(string literal)
		{
			if (literal == null)
				throw new ArgumentNullException("literal");
			
			StringBuilder r = new StringBuilder();
			bool hasEndingStringQuotes = true;
			bool isVerbatimString = false;
			int index = 0;

			if (literal.Length > 0)
			{
				switch(literal[0])
				{
					case '"':
						index = 1;
						break;
					case '@':
						if (literal.Length > 1 && literal[1] == '"')
						{
							index = 2;
							isVerbatimString = true;
						}
						else
							hasEndingStringQuotes = false;
						break;
					default:
						hasEndingStringQuotes = false;
						break;
				}
			}
			
			// When the literal is quoted, its last character is taken as the closing quote and
			// skipped. Unquoted text gives an end index of 0 and so an empty result.
			int endingQuoteIndex = (hasEndingStringQuotes) ? Math.Max(literal.Length - 1, 0) : 0;
			
			while(index < endingQuoteIndex)
			{
				if (isVerbatimString)
				{
					char c = literal[index++];
					r.Append(c);

					// In a verbatim string a doubled quote "" stands for one quote. The first is
					// appended and the second skipped, so @"a""b" becomes a"b.
					if (c == '\"' && index < endingQuoteIndex && literal[index] == '\"')
						index++;
				}
				else
				{
					int start = index;
					try
					{
						r.Append(TranslateRawCharacter(literal, ref index));
					}
					catch (OverflowException)
					{
						// An escape beyond the basic plane is appended as a surrogate pair.
						r.Append(char.ConvertFromUtf32(Convert.ToInt32(literal.Substring(start + 2, index - start - 2), 16)));
					}
				}
			} // while
			
			return r.ToString();
		}
		
		/// <summary>
		/// Translates the specified character literal according to the C# rules.
		/// </summary>
		/// <param name="literal">
		/// The literal to translate.
		/// </param>
		/// <param name="index">
		/// An in/out parameter that stores the current position during the literal
		/// parsing.
		/// </param>
		/// <exception cref="ArgumentOutOfRangeException">
		/// Thrown when the initial value of the index parameter is specifies a position
		/// that is outside of the passed string.
		/// </exception>
		/// <returns>
		/// The translated character.
		/// </returns>
		private static char TranslateRawCharacter(string literal, ref int index)
		{
			// Callers must keep index inside the string. Each call moves index past one plain
			// character or one whole escape sequence.
			if (index >= literal.Length)
				throw new ArgumentOutOfRangeException("index", "Character index is out of the string.");
			
			char c = literal[index++];
			
			// A lone backslash at the end of the literal is returned as it is, not treated as an
			// escape.
			if (c != '\\' || index >= literal.Length)
				return c;
			
			switch(c = literal[index++])
			{
				case '\'':
					return '\'';
				case '"':
					return '"';
				case '0':
					return '\0';
				case 'a':
					return '\a';
				case 'b':
					return '\b';
				case '\\':
					return '\\';
				case 'f':
					return '\f';
				case 'n':
					return '\n';
				case 'r':
					return '\r';
				case 't':
					return '\t';
				case 'v':
					return '\v';
				case 'u':
				case 'U':
				case 'x':
					long value = 0;
					for(int count = ((c == 'U') ? 8 : 4); count > 0 && index < literal.Length; count--)
					{
						c = literal[index];
						if ('0' <= c && c <= '9')
							value = value * 16 + c - '0';
						else if ('A' <= c && c <= 'F')
							value = value * 16 + c - 'A' + 10;
						else if ('a' <= c && c <= 'f')
							value = value * 16 + c - 'a' + 10;
						else
							break;
						index++;
					}
					// Convert.ToChar throws OverflowException for values above 0xFFFF. So a "\U"
					// escape beyond the basic plane, such as "\U0001F600", throws rather than
					// giving a surrogate pair.
					return Convert.ToChar(value);
				default:
					// An unknown escape such as "\q" gives the character after the backslash, here
					// 'q', rather than an error.
					return c;
			}
		}
		
		/// <summary>
		/// Finds the symbol representing the keyword in the current input source text. The
		/// keywords symbols are associated with the corresponding symbols in the prodution
		/// system.
		/// </summary>
		/// <param name="identifier">
		/// A string containing the keyword or contextual keyword to be tranlated into a
		/// production system symbol.
		/// </param>
		/// <returns>
		/// A production symbol reprsenting the keyword or an contextual keyword passed into the
		/// method.
		/// In the case that the symbol with the passed identifier is not
		/// a keyword, the method returns a null reference. All identifiers in the C# languages are
		/// case sensitive.
		/// </returns>
		public static Symbol TranslateKeywordToSymbol(string identifier)
		{
			// Hashtable returns null for a key that is missing. A null identifier throws
			// ArgumentNullException from the indexer.
			object value = KeywordToSymbol[identifier];
			if (value == null) return null;
			else return (Symbol)value;
		}
		#endregion

		#region Second phase tokenizer
		/// <summary>
		/// This phase turns end of input into an EOF symbol, maps literal errors to the error
		/// symbol, and turns identifiers that spell keywords into keyword symbols.
		/// </summary>
		private class FirstPhaseTokenizer:Tokenizer
		{
			private readonly Tokenizer sourceTokenizer;

			public FirstPhaseTokenizer(Tokenizer sourceTokenizer)
			{
				if (sourceTokenizer == null)
					throw new ArgumentNullException("sourceTokenizer");
				
				this.sourceTokenizer = sourceTokenizer;
			}

			/// <summary>
			/// The current location of the input reader.  It is denoted by the position of the character 
			/// that will be scanned by the next invocation to this method.
			/// </summary>
			/// <value> The current location is a character position in the input source text.</value>
			public override ParseLocation CurrentLocation
			{
				get{return sourceTokenizer.CurrentLocation;}
			}
			
			/// <summary>
			/// The current position of the input reader. It is denoted by the index the character that will
			/// be scanned by the next invocation to this method.
			/// </summary>
			public override int CurrentPosition
			{
				get{return sourceTokenizer.CurrentPosition;}
			}
			
			/// <summary>
			/// Returns the next token from the input source. This method modifies
			/// <code>CurrentPosition</code>s and <code>Messages</code> properties.
			/// </summary>
			/// <returns>
			/// The next symbol from the input source. If end of file has been reached,
			/// the EOF symbol is returned.
			/// </returns>
			public override ParseSymbol Get()
			{
				ParseSymbol symbol = sourceTokenizer.Get();
				
				// A null from the automaton means end of input. Turning it into an EOF symbol with
				// an empty region keeps the second phase from dereferencing null. Repeated calls
				// past the end keep producing EOF symbols.
				if (symbol == null)
				{
					// the original tokenizer returned an null reference indicating that the end of file was
					// encountered creates a new symbol initialized with EOF symbol and a region starting and
					// ending at the CurrentLocation and returns it
					ParseLocation currentLocation = CurrentLocation;
					int currentPosition = CurrentPosition;
					return new ParseSymbol(CSharpParser.GetCSharpSymbol(SymbolConstants.EOF),
					                       new ParseRegion(currentLocation), currentPosition, currentPosition);
				}

				// The three literal error symbols are folded into the parser's single error
				// symbol, so the parser handles every faulty literal the same way.
				if (symbol.Symbol == CharacterLiteralErrorSymbol ||
				    symbol.Symbol == RegularStringLiteralErrorSymbol ||
				    symbol.Symbol == VerbatimStringLiteralErrorSymbol)
					symbol.Symbol = CSharpParser.ErrorSymbol;
				else if (symbol.Symbol == IdentifierSymbol)
				{
					string id = symbol.Data as string;
					if (id != null)
						if (id.Length > 0)
						{
							// A verbatim identifier such as "@class" loses its "@" and stays an
							// identifier. It is never looked up as a keyword, which is how C#
							// allows keywords as names.
							if (id[0] == '@')
								symbol.Data = id.Substring(1);
							else
							{
								// The keyword lookup is case sensitive, so "Class" stays an
								// identifier. When a keyword matches, the token's symbol is
								// replaced and the token is flagged as a keyword.
								Symbol keywordSymbol = TranslateKeywordToSymbol(id);
								if (keywordSymbol != null)
								{
									symbol.Symbol = keywordSymbol;
									symbol.Keyword = true;
								}
							}
						}
				}
				return symbol;
			}
		}
		/// <summary>
		/// This phase wraps the first phase and rewrites a "&gt;" token when it is followed by
		/// "&gt;" or "&gt;=". It holds at most one lookahead token, and tracks its own location so
		/// that reading ahead does not move the reported position.
		/// </summary>
		private class SecondPhaseTokenizer:Tokenizer
		{
			private readonly Tokenizer sourceTokenizer;
			private ParseLocation currentLocation;
			private int currentPosition;
			private ParseSymbol lookaheadSymbol;

			public SecondPhaseTokenizer(Tokenizer sourceTokenizer)
			{
				if (sourceTokenizer == null)
					throw new ArgumentNullException("sourceTokenizer");
				
				this.sourceTokenizer = sourceTokenizer;
				// The location starts as the source's initial one, so CurrentLocation is valid
				// before the first Get call.
				currentLocation = this.sourceTokenizer.CurrentLocation;
				currentPosition = this.sourceTokenizer.CurrentPosition;
			}
			
			/// <summary>
			/// The current location of the input reader.  It is denoted by the position of the character 
			/// that will be scanned by the next invocation to this method.
			/// </summary>
			/// <value> The current location is a character position in the input source text.</value>
			public override ParseLocation CurrentLocation
			{
				get{return currentLocation;}
			}
			
			/// <summary>
			/// The current position of the input reader. It is denoted by the index the character that will
			/// be scanned by the next invocation to this method.
			/// </summary>
			public override int CurrentPosition
			{
				get{return currentPosition;}
			}
			
			/// <summary>
			/// Returns the next token from the input source. This method modifies
			/// <code>CurrentPosition</code>s and <code>Messages</code> properties.
			/// </summary>
			/// <returns>
			/// The next symbol from the input source. If end of file has been reached,
			/// the EOF symbol is returned.
			/// </returns>
			public override ParseSymbol Get()
			{
				ParseSymbol token;
				// A buffered lookahead is returned before any new read. Only then are the location
				// and position moved to the end of that token, which the source tokenizer already
				// passed when it was read.
				if (lookaheadSymbol != null)
				{
					token = lookaheadSymbol;
					currentLocation = sourceTokenizer.CurrentLocation;
					currentPosition = sourceTokenizer.CurrentPosition;
					lookaheadSymbol = null;
				}
				else
				{
					token = sourceTokenizer.Get();
					currentLocation = sourceTokenizer.CurrentLocation;
					currentPosition = sourceTokenizer.CurrentPosition;
				}
				
				// Only a plain ">" triggers a lookahead read. The split into "GT before GT" or "GT
				// before GTEQ" gives the grammar a way to tell a shift operator from the ends of
				// nested generic lists.
				if (token.Symbol.Equals(Symbol_GT))
				{
					// The lookahead token is handed out and checked the same way by the next Get call.
					// Meanwhile CurrentLocation and CurrentPosition keep pointing after the ">"
					// token and not after the lookahead, so callers never see the read-ahead.
					lookaheadSymbol = sourceTokenizer.Get();
					if (lookaheadSymbol.Symbol.Equals(Symbol_GT))
						token.Symbol = Symbol_GT_BEFORE_GT;
					else if (lookaheadSymbol.Symbol.Equals(Symbol_GTEQ))
						token.Symbol = Symbol_GT_BEFORE_GTEQ;
				}
				
				Debug.Assert(token != null);
				return token;
			}
			
			private static readonly Symbol Symbol_GT = CSharpParser.GetCSharpSymbol(SymbolConstants.GT);
			private static readonly Symbol Symbol_GTEQ = CSharpParser.GetCSharpSymbol(SymbolConstants.GTEQ);
			private static readonly Symbol Symbol_GT_BEFORE_GT = CSharpParser.GetCSharpSymbol(SymbolConstants.GT_BEFORE_GT);
			private static readonly Symbol Symbol_GT_BEFORE_GTEQ = CSharpParser.GetCSharpSymbol(SymbolConstants.GT_BEFORE_GTEQ);
		}
		#endregion
	} // class CSharpTokenizer
} // namespace MELMEREN.CSharpParser
