/*
 * Builds editor glyphs from values by wrapping an IconCode command, such as a literal, numeral,
 * operator, font, color, image load or named constant, and passing it to
 * GlyphFactory.CreateInstance. Literal helpers return a one-element array, the font, color and
 * image helpers a single glyph, and ExpandAsNumbers one glyph per recognised character.
 * ExpandAsLiteral picks the literal type by trying integer, single and double parsing in that
 * order, falling back to string. NaN numbers become constant glyphs rather than literals. Two
 * checks decide whether an extended glyph owns a following round bracket and whether a selection
 * on it is valid.
 */
namespace MELMEREN.Baltie4.Editor.Glyphs
{
	public class ExtendedGlyphUtility
	{
		/// <summary>
		/// The class exposes only static helpers and cannot be instantiated.
		/// </summary>
		private ExtendedGlyphUtility()
		{
		}

		public static Glyph[] ExpandAsStringLiteral(string value)
		{
			// Uses the value-and-subtype constructor, here with an empty subtype; the overload
			// below passes the caller's subtype instead.
			IconCode.IconCommand iconCommand = new IconCode.LiteralCommand(value, string.Empty);
			
			Glyph glyph = Data.GlyphFactory.CreateInstance(iconCommand);
			return new Glyph[]{glyph};
		}

		public static Glyph[] ExpandAsStringLiteral(string value, string subtype)
		{
			IconCode.IconCommand iconCommand = new IconCode.LiteralCommand(value, subtype);
			
			Glyph glyph = Data.GlyphFactory.CreateInstance(iconCommand);
			return new Glyph[]{glyph};
		}

		public static Glyph[] ExpandAsSingleLiteral(string value)
		{
			// The string overloads pass the text unchanged and give both literal type arguments
			// the same kind; the numeric overloads further down format the value first.
			IconCode.IconCommand iconCommand = new IconCode.LiteralCommand(value,
				IconCode.LiteralType.Single, IconCode.LiteralType.Single);
			
			Glyph glyph = Data.GlyphFactory.CreateInstance(iconCommand);
			return new Glyph[]{glyph};
		}

		public static Glyph[] ExpandAsDoubleLiteral(string value)
		{
			IconCode.IconCommand iconCommand = new IconCode.LiteralCommand(value,
				IconCode.LiteralType.Double, IconCode.LiteralType.Double);
			
			Glyph glyph = Data.GlyphFactory.CreateInstance(iconCommand);
			return new Glyph[]{glyph};
		}

		public static Glyph[] ExpandAsCharLiteral(string value)
		{
			IconCode.IconCommand iconCommand = new IconCode.LiteralCommand(value,
				IconCode.LiteralType.Char, IconCode.LiteralType.Char);
			
			Glyph glyph = Data.GlyphFactory.CreateInstance(iconCommand);
			return new Glyph[]{glyph};
		}

		/// <summary>
		/// Returns the glyph itself rather than an array; the style is passed through as an int.
		/// </summary>
		public static Glyph ExpandAsFont(string fontFamily, float size, int style)
		{
			return Data.GlyphFactory.CreateInstance(
				new IconCode.FontCommand(fontFamily, size, style));
		}

		public static Glyph ExpandAsColor(System.Drawing.Color color)
		{
			return Data.GlyphFactory.CreateInstance(
				new IconCode.ColorCommand(color));
		}

		public static Glyph ExpandAsLoadImage(string fileName)
		{
			// A null file name is replaced before the command is built, so the command never
			// receives null.
			if(fileName == null)
				fileName = "";
			return Data.GlyphFactory.CreateInstance(
				new IconCode.LoadImageCommand(fileName));
		}

		public static Glyph CreateConstantGlyph(string constantName)
		{
			// Looks up the constant prototype by name and wraps it in a variable-call command, so
			// the glyph refers to the named constant rather than holding a literal.
			IconCode.ConstantPrototypeManager.ConstantPrototype constantPrototype =
				IconCode.ConstantPrototypeManager.GetConstantPrototype(constantName);
			return Data.GlyphFactory.CreateInstance(new IconCode.VariableCallCommand(constantPrototype));
		}

		public static Glyph[] ExpandAsConstant(bool value)
		{
			// true maps to the True constant and false to False.
			return new Glyph[]{Data.GlyphFactory.CreateInstance(
				new IconCode.VariableCallCommand(
				IconCode.ConstantPrototypeManager.GetConstantPrototype(value ? "True" : "False")))};
		}

		public static Glyph[] ExpandAsDoubleLiteral(double value)
		{
			return ExpandAsDoubleLiteral(value, null);
		}

		public static Glyph[] ExpandAsDoubleLiteral(double value, string subType)
		{
			Glyph glyph;
			// NaN has no literal form here and becomes the DoubleNaN constant; other values,
			// infinities included, are formatted with IconCommand.NumberFormatInfo rather than the
			// current culture.
			if(double.IsNaN(value))
			{
				glyph = CreateConstantGlyph("DoubleNaN");
			}
			else
			{
				IconCode.LiteralCommand literalCommand = new MELMEREN.Baltie4.IconCode.LiteralCommand(
					value.ToString(IconCode.IconCommand.NumberFormatInfo),
					IconCode.LiteralType.Double, IconCode.LiteralType.Double);
				// A null subType leaves the command's default subtype in place.
				if(subType != null)
					literalCommand.SubType.Value = subType;
				glyph = Data.GlyphFactory.CreateInstance(literalCommand);
			}
			return new Glyph[]{glyph};
		}

		public static Glyph[] ExpandAsCharLiteral(char value)
		{
			return ExpandAsCharLiteral(value, null);
		}

		public static Glyph[] ExpandAsCharLiteral(char value, string subType)
		{
			Glyph glyph;
			// Formats the character as a one-character string; as in the numeric overloads, a null
			// subType leaves the subtype untouched.
			IconCode.LiteralCommand literalCommand = new MELMEREN.Baltie4.IconCode.LiteralCommand(
				value.ToString(IconCode.IconCommand.NumberFormatInfo),
				IconCode.LiteralType.Char, IconCode.LiteralType.Char);
			if(subType != null)
				literalCommand.SubType.Value = subType;
			glyph = Data.GlyphFactory.CreateInstance(literalCommand);
			return new Glyph[]{glyph};
		}

		public static Glyph[] ExpandAsSingleLiteral(float value)
		{
			return ExpandAsSingleLiteral(value, null);
		}

		public static Glyph[] ExpandAsSingleLiteral(float value, string subType)
		{
			Glyph glyph;
			// Same as the double version, but NaN maps to the constant named NaN.
			if(float.IsNaN(value))
			{
				glyph = CreateConstantGlyph("NaN");
			}
			else
			{
				IconCode.LiteralCommand literalCommand = new MELMEREN.Baltie4.IconCode.LiteralCommand(
					value.ToString(IconCode.IconCommand.NumberFormatInfo),
					IconCode.LiteralType.Single, IconCode.LiteralType.Single);
				if(subType != null)
					literalCommand.SubType.Value = subType;
				glyph = Data.GlyphFactory.CreateInstance(literalCommand);
			}
			return new Glyph[]{glyph};
		}

		public static Glyph[] ExpandAsIntegerLiteral(string value, string subtype)
		{
			IconCode.LiteralCommand literalCommand = new IconCode.LiteralCommand(value,
				IconCode.LiteralType.Integer, IconCode.LiteralType.Integer);
			// Unlike the int overloads, the subtype is always assigned here, even when the caller
			// passes null.
			literalCommand.SubType.Value = subtype;
			Glyph glyph = Data.GlyphFactory.CreateInstance(literalCommand);
			return new Glyph[]{glyph};
		}

		public static Glyph[] ExpandAsIntegerLiteral(string value)
		{
			return ExpandAsIntegerLiteral(value, string.Empty);
		}

		public static Glyph[] ExpandAsIntegerLiteral(int value)
		{
			return ExpandAsIntegerLiteral(value, null);
		}

		public static Glyph[] ExpandAsIntegerLiteral(int value, string subType)
		{
			IconCode.LiteralCommand literalCommand = new MELMEREN.Baltie4.IconCode.LiteralCommand(
				value.ToString(IconCode.IconCommand.NumberFormatInfo),
				IconCode.LiteralType.Integer, IconCode.LiteralType.Integer);
			if(subType != null)
				literalCommand.SubType.Value = subType;
			Glyph glyph = Data.GlyphFactory.CreateInstance(literalCommand);
			return new Glyph[]{glyph};
		}

		public static bool ExtendedGlyphIsParenthesisOwner(Glyph glyph,
			string parenthesisType, Data.LeftRight leftRight)
		{
			// Throws for a null glyph or one whose command is not IExtendableCommand; the same
			// preconditions apply in ExtendedGlyphValidateSelection.
			if(glyph == null)
				throw new System.ArgumentNullException("glyph");
			if(!(glyph.IconCommand is MELMEREN.Baltie4.IconCode.IExtendableCommand))
				throw new System.ArgumentException(
					"Glyph.IconCommand have to be IExendableCommand");

			if(!((IconCode.IExtendableCommand)glyph.IconCommand).IsExtended.Value)
				return false;

			// An extended glyph owns only the right side of a round bracket, so the left side or
			// any other bracket type returns false.
			return leftRight == Data.LeftRight.Right &&
				parenthesisType == "RoundBracket";
		}

		public static bool ExtendedGlyphValidateSelection(Glyph glyph, ValidateSelectionArgs e)
		{
			if(glyph == null)
				throw new System.ArgumentNullException("glyph");
			if(!(glyph.IconCommand is MELMEREN.Baltie4.IconCode.IExtendableCommand))
				throw new System.ArgumentException(
					"Glyph.IconCommand have to be IExendableCommand");

			if(!((IconCode.IExtendableCommand)glyph.IconCommand).IsExtended.Value)
				return false;

			// Checks the glyph right after this one in its collection with the parenthesis
			// validator for RoundBracket; a glyph at the end of the collection returns false.
			if(glyph.Index + 1 < glyph.GlyphCollection.Count &&
				Data.ParenthesisSelectionValidator.Instance.ValidateSelection(
				glyph.GlyphCollection[glyph.Index + 1], e, "RoundBracket"))
			{
				return true;
			}
			return false;
		}

		public static Glyph[] ExpandAsLiteral(string value)
		{
			FastArray<Glyph> glyphs = new FastArray<Glyph>();
			//add an object Glyph with IconCode.LiteralCommand
			IconCode.LiteralCommand command;
			// The infinity texts are matched exactly and typed as Single without parsing.
			if (value == "-∞")
			{
				command = new MELMEREN.Baltie4.IconCode.LiteralCommand(value,
					IconCode.LiteralType.Single, IconCode.LiteralType.Single);
			}
			else if (value == "∞")
			{
				command = new MELMEREN.Baltie4.IconCode.LiteralCommand(value,
					IconCode.LiteralType.Single, IconCode.LiteralType.Single);
			}
			else
			{
				int intValue;
				float singleValue;
				double doubleValue;
				// Order decides the type: "42" parses as int and becomes Integer; "1.5" fails int
				// and parses as float, so it becomes Single; "3000000000" overflows int and also
				// becomes Single. Double is tried only when float parsing fails, and text no
				// parser accepts, such as "abc", becomes String.
				if(
					int.TryParse(value, System.Globalization.NumberStyles.Integer,
						IconCode.IconCommand.NumberFormatInfo, out intValue)
				)
				{
					command = new MELMEREN.Baltie4.IconCode.LiteralCommand(value,
						IconCode.LiteralType.Integer,
						IconCode.LiteralType.Integer);
				}
				else if(
					float.TryParse(value, System.Globalization.NumberStyles.Float,
						IconCode.IconCommand.NumberFormatInfo, out singleValue)
				)
				{
					command = new MELMEREN.Baltie4.IconCode.LiteralCommand(value,
						IconCode.LiteralType.Single,
						IconCode.LiteralType.Single);
				}
				else if(
					double.TryParse(value, System.Globalization.NumberStyles.Float,
						IconCode.IconCommand.NumberFormatInfo, out doubleValue)
				)
				{
					command = new MELMEREN.Baltie4.IconCode.LiteralCommand(value,
						IconCode.LiteralType.Double,
						IconCode.LiteralType.Double);
				}
				else
				{
					command = new MELMEREN.Baltie4.IconCode.LiteralCommand(value,
						IconCode.LiteralType.String,
						IconCode.LiteralType.String );
				}
			}
			// The result always holds exactly one glyph.
			glyphs.Add(Data.GlyphFactory.CreateInstance( command));
			return glyphs.ToArray();
		}
		
		public static Glyph[] ExpandAsNumbers( string value)
		{
			FastArray<Glyph> glyphs = new FastArray<Glyph>();
			// The value must not be null. The format's infinity symbols are handled first:
			// negative infinity yields a minus operator followed by a positive-infinity numeral.
			if(value == MELMEREN.Baltie4.IconCode.IconCommand.NumberFormatInfo.NegativeInfinitySymbol)
			{
				glyphs.Add(Data.GlyphFactory.CreateInstance(
					new IconCode.OperatorSymbolCommand(SourceCode.OperatorSymbol.Unary_Subtraction)));
				glyphs.Add(Data.GlyphFactory.CreateInstance(
					new IconCode.NumeralCommand(MELMEREN.Baltie4.IconCode.Number.PositiveInfinity)));
				return glyphs.ToArray();
			}
			else if(value == MELMEREN.Baltie4.IconCode.IconCommand.NumberFormatInfo.PositiveInfinitySymbol)
			{
				glyphs.Add(Data.GlyphFactory.CreateInstance(
					new IconCode.NumeralCommand(MELMEREN.Baltie4.IconCode.Number.PositiveInfinity)));
				return glyphs.ToArray();
			}
			// Each recognised character adds exactly one glyph and anything else, such as a space,
			// adds none. For "-1.5e+3" the loop yields minus, 1, point, 5, E, plus, 3: seven
			// glyphs.
			for(int i=0; i < value.Length; i++)
			{
				if(value[i] == '.')
					glyphs.Add(Data.GlyphFactory.CreateInstance(
						new IconCode.NumeralCommand(MELMEREN.Baltie4.IconCode.Number.Point)));
				if(value[i] == 'e' || value[i] == 'E')
					glyphs.Add(Data.GlyphFactory.CreateInstance(
						new IconCode.NumeralCommand(MELMEREN.Baltie4.IconCode.Number.ESymbol)));
				if(value[i] == '+')
					glyphs.Add(Data.GlyphFactory.CreateInstance(
						new IconCode.OperatorSymbolCommand(SourceCode.OperatorSymbol.Unary_Add)));
				// The minus test heads an if/else, so only non-minus characters reach the digit
				// switch; '.', 'e', 'E' and '+' pass through it without matching.
				if(value[i] == '-' )
					glyphs.Add(Data.GlyphFactory.CreateInstance(
						new IconCode.OperatorSymbolCommand(SourceCode.OperatorSymbol.Unary_Subtraction)));
				else
					switch(value[i])
					{
						case '0':
							glyphs.Add(Data.GlyphFactory.CreateInstance(
								new IconCode.NumeralCommand(MELMEREN.Baltie4.IconCode.Number._0)));
							break;
						case '1':
							glyphs.Add(Data.GlyphFactory.CreateInstance(
								new IconCode.NumeralCommand(MELMEREN.Baltie4.IconCode.Number._1)));
							break;
						case '2':
							glyphs.Add(Data.GlyphFactory.CreateInstance(
								new IconCode.NumeralCommand(MELMEREN.Baltie4.IconCode.Number._2)));
							break;
						case '3':
							glyphs.Add(Data.GlyphFactory.CreateInstance(
								new IconCode.NumeralCommand(MELMEREN.Baltie4.IconCode.Number._3)));
							break;
						case '4':
							glyphs.Add(Data.GlyphFactory.CreateInstance(
								new IconCode.NumeralCommand(MELMEREN.Baltie4.IconCode.Number._4)));
							break;
						case '5':
							glyphs.Add(Data.GlyphFactory.CreateInstance(
								new IconCode.NumeralCommand(MELMEREN.Baltie4.IconCode.Number._5)));
							break;
						case '6':
							glyphs.Add(Data.GlyphFactory.CreateInstance(
								new IconCode.NumeralCommand(MELMEREN.Baltie4.IconCode.Number._6)));
							break;
						case '7':
							glyphs.Add(Data.GlyphFactory.CreateInstance(
								new IconCode.NumeralCommand(MELMEREN.Baltie4.IconCode.Number._7)));
							break;
						case '8':
							glyphs.Add(Data.GlyphFactory.CreateInstance(
								new IconCode.NumeralCommand(MELMEREN.Baltie4.IconCode.Number._8)));
							break;
						case '9':
							glyphs.Add(Data.GlyphFactory.CreateInstance(
								new IconCode.NumeralCommand(MELMEREN.Baltie4.IconCode.Number._9)));
							break;
					}
			}
			// An empty string, or one with no recognised characters, returns an empty array.
			return (glyphs.Count == 0)? 
				new Glyph[0] : glyphs.ToArray();
		}
	}
}
