using System;
using System.Globalization;
using MELMEREN.CSharpParser;
using MELMEREN.SourceCode.UserData;
using MELMEREN.Parser;
using MELMEREN.Localization;
using MELMEREN.SourceCode.Languages;
using MELMEREN.SourceCode;
using MELMEREN.XUtility;
using MELMEREN.SourceCode.Project;

namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// Represents an instance of a literal
	/// </summary>
	[Serializable]
	[XMLAttribute( "literalType", "LiteralType" )]
	[XMLAttribute( "text", "Text" )]
	[XMLAttribute( "subType", "SubType", Default = "" )]
	[XMLAttribute( "implicitLiteralType", "ImplicitType" )]
	[XMLAttribute( "customRenderer", "CustomRenderer", Default = true )]
	public class LiteralCommand : IconCommand
	{
		/// <summary>
		/// Determines that the value of this command is a file name.
		/// </summary>
		public const string SubTypeFileName = "FileName";

		/// <summary>
		/// Determines that the value of this command contains file name and is used to load an image.
		/// </summary>
		public const string SubTypeImage = "Image";

		/// <summary>
		/// Determines that the value of this command contains file name and is used to load a bitmap.
		/// </summary>
		public const string SubTypeBitmap = "Bitmap";

		/// <summary>
		/// Determines that the value of this command contains file name and is used to load a game texture.
		/// </summary>
		public const string SubTypeTexture = "Texture";

		/// <summary>
		/// Determines that the value of this command contains file name and is used to load an image.
		/// </summary>
		public const string SubTypeImageFileName = "ImageFileName";

		/// <summary>
		/// Determines that the value of this command contains file name and is used to load a 3D scene.
		/// </summary>
		public const string SubTypeSceneFileName = "SceneFileName";

		/// <summary>
		/// Determines that the value of this command is used to load a 3D scene.
		/// </summary>
		public const string SubTypeScene = "Scene";

		/// <summary>
		/// Determines that the value of this command contains file name and is used to load a video.
		/// </summary>
		public const string SubTypeVideoFileName = "VideoFileName";

		/// <summary>
		/// Determines that the value of this command contains file name and is used to load an audio.
		/// </summary>
		public const string SubTypeAudioFileName = "AudioFileName";

		/// <summary>
		/// Determines that the value of this command is a tile.
		/// </summary>
		public const string SubTypeTile = "Tile";

		/// <summary>
		/// Determines that the value of this command is a model.
		/// </summary>
		public const string SubTypeModel = "Model";

		/// <summary>
		/// The tile type.
		/// </summary>
		public const string TileType = "MELMEREN.Baltie2D.Baltie2DTile";
		public const string NegativeInfinitySymbol = "-∞";
		public const string PositiveInfinitySymbol = "∞";
		static Symbol _csSymbolIntegerDecimal;
		static Symbol _csSymbolIntegerHexadecimal;
		static Symbol _csSymbolReal;
		static Symbol _csSymbolDouble;
		static Symbol _csSymbolChar;
		/// <summary>
		/// Determines type of the value of this command.
		/// </summary>
		protected LiteralTypeValue literalType;
		/// <summary>
		/// Type that should the string value of this command be converted to implicitly.
		/// </summary>
		protected LiteralTypeValue implicitLiteralType;
		/// <summary>
		/// Additional type information.
		/// </summary>
		protected StringValue subType;
		/// <summary>
		/// Flag that indicates that the renderer of this command should custom. That means 
		/// the renderer prints its command name and value separately if possible.
		/// </summary>
		protected BooleanValue customRenderer;
		/// <summary>
		/// Value of this command that determines the value of the parameter represented by this command.
		/// </summary>
		protected StringValue text;

		/// <summary>
		/// Tells that whether or not this command is supported in specified template.
		/// </summary>
		public override bool IsCommandSupported( Template template )
		{
			if( template == null ) {
				throw new ArgumentNullException( "template" );
			}
			return true;
		}

		/// <summary>
		/// The C# symbol for decimal integer
		/// </summary>
		static Symbol CSSymbolIntegerDecimal {
			get {
				// Each symbol is looked up on first use and cached in a static field for all
				// instances.
				if( _csSymbolIntegerDecimal == null ) {
					_csSymbolIntegerDecimal = CSharpParser.CSharpParser.GetCSharpSymbol(
						MELMEREN.CSharpParser.SymbolConstants.DECIMAL_INTEGER_LITERAL );
				}
				return _csSymbolIntegerDecimal;
			}
		}

		/// <summary>
		/// The C# symbol for hexadecimal integer
		/// </summary>
		static Symbol CSSymbolIntegerHexadecimal {
			get {
				if( _csSymbolIntegerHexadecimal == null ) {
					_csSymbolIntegerHexadecimal = CSharpParser.CSharpParser.GetCSharpSymbol(
						MELMEREN.CSharpParser.SymbolConstants.HEXADECIMAL_INTEGER_LITERAL );
				}
				return _csSymbolIntegerHexadecimal;
			}
		}

		/// <summary>
		/// The C# symbol for float
		/// </summary>
		static Symbol CSSymbolReal {
			get {
				if( _csSymbolReal == null ) {
					_csSymbolReal = CSharpParser.CSharpParser.GetCSharpSymbol(
						MELMEREN.CSharpParser.SymbolConstants.REAL_LITERAL );
				}
				return _csSymbolReal;
			}
		}

		/// <summary>
		/// The C# symbol for double
		/// </summary>
		static Symbol CSSymbolDouble {
			get {
				if( _csSymbolDouble == null ) {
					_csSymbolDouble = CSharpParser.CSharpParser.GetCSharpSymbol(
						MELMEREN.CSharpParser.SymbolConstants.REAL_LITERAL );
				}
				return _csSymbolDouble;
			}
		}

		/// <summary>
		/// The C# symbol for char
		/// </summary>
		static Symbol CSSymbolChar {
			get {
				if( _csSymbolChar == null ) {
					_csSymbolChar = CSharpParser.CSharpParser.GetCSharpSymbol(
						MELMEREN.CSharpParser.SymbolConstants.CHARACTER_LITERAL );
				}
				return _csSymbolChar;
			}
		}

		/// <summary>
		/// Flag that indicates that the renderer of this command should custom. That means 
		/// the renderer prints its command name and value separately if possible.
		/// </summary>
		public BooleanValue CustomRenderer {
			get {
				return customRenderer;
			}
		}

		/// <summary>
		/// Additional type information.
		/// </summary>
		public StringValue SubType {
			get {
				return subType;
			}
		}

		/// <summary>
		/// Value of this command that determines the value of the parameter represented by this command.
		/// </summary>
		public StringValue Text {
			get {
				return text;
			}
		}

		/// <summary>
		/// Type of the value of this command.
		/// </summary>
		public LiteralType LiteralType {
			get {
				return literalType.Value;
			}
		}

		/// <summary>
		/// Type that should the string value of this command be converted to implicitly.
		/// </summary>
		public LiteralTypeValue ImplicitLiteralType {
			get {
				return implicitLiteralType;
			}
		}

		/// <summary>
		/// Gets the tool tip associated with this command.
		/// You can use this to create visual feedback that helps users.
		/// </summary>
		public override string ToolTip {
			get {
				if( DesignMode ) {
					return base.ToolTip;
				}
				else {
					// A tile shows its raw text in the tooltip. Every other subtype shows the
					// formatted value followed by its type name.
					if( SubType.Value == SubTypeTile ) {
						return LocalizationManager.GetString( ToolTipBaseKey + ".ToolTip.Tile", MakeToolTipSafeString( Text.Value ) );
					}
					else {
						return LocalizationManager.GetString( ToolTipBaseKey + ".ToolTip.Editable", MakeToolTipSafeString( FormatLiteralTooltip() ) );
					}
				}
			}
		}

		/// <summary>
		/// Initializes a new instance of this class
		/// </summary>
		protected LiteralCommand( XmlLoaderInfo info ) : base( info )
		{
		}

		/// <summary>
		/// The field may still be null, and the write is skipped when the type is already the
		/// requested one.
		/// </summary>
		void SetLiteralType( LiteralType value )
		{
			if( literalType != null && literalType.Value != value )
				literalType.Value = value;
		}

		/// <summary>
		/// Determines that whether the conversion determined by the parameter is allowed?
		/// </summary>
		public bool CanConvertTo( LiteralType value )
		{
			switch( value ) {
				case LiteralType.Int32:
					return CanConvertToInt32;
				case LiteralType.Single:
					return CanConvertToSingle;
				case LiteralType.Double:
					return CanConvertToDouble;
				case LiteralType.String:
					return CanConvertToString;
				case LiteralType.Char:
					return CanConvertToChar;
				// Only the five literal types have a conversion check. Any other value throws.
				default:
					throw new InvalidOperationException(
						"Invalid value +" + value.ToString() );
			}
		}

		/// <summary>
		/// Determines that whether the conversion from value of this command to char is allowed?
		/// </summary>
		public bool CanConvertToChar {
			get {
				Template template = CurrentTemplate;
				if( template != null && template.ProjectTemplate != null && !template.ProjectTemplate.SupportsCharLiteral )
					return false;
				try {
					// Attempt to parse it with the char literal tokenizer
					int parseError;
					// Only the parse error matters here, and -1 means the text is a valid
					// character literal. Tokenizer exceptions are logged and treated as "not
					// convertible".
					CSharpTokenizer.TranslateCharacterLiteral(
						text.Value,
						false,
						out parseError );
					return parseError == -1;
				} catch( Exception ex ) {
					ErrorReportingLogger.ReportNonfatalException( ex );
					return false;
				}
			}
		}

		/// <summary>
		/// Determines that whether the conversion from value of this command to float is allowed?
		/// </summary>
		public bool CanConvertToSingle {
			get {
				Template template = CurrentTemplate;
				if( template != null && template.ProjectTemplate != null && !template.ProjectTemplate.SupportsSingleLiteral )
					return false;

				try {
					// The infinity symbols are accepted before parsing because FormatLiteral emits
					// them as float.PositiveInfinity or float.NegativeInfinity.
					if( text.Value == PositiveInfinitySymbol ||
						text.Value == NegativeInfinitySymbol ) {
						return true;
					}
					bool isIntegerType;
					string convertedString = MakeCultureIndependentNumber( text.Value );
					bool parseSuccessfull;
					object literalValue = CSharpTokenizer.TranslateRealLiteral(
						convertedString,
						out isIntegerType,
						out parseSuccessfull );

					if( !parseSuccessfull ) {
						return false;
					}

					// A float result converts directly. A double result whose text had no decimal
					// point or exponent is refused, so plain integers such as "7" are not offered
					// as float. Other results are accepted.
					if( literalValue is float ) { // if a literal is in float type, conversion to float is possible
						return true;
					}
					else if( literalValue is double ) {
						if( isIntegerType ) { // the value is double but there is no decimal point or exponent.
							return false;
						}
					}
					return true;
				} catch( Exception ex ) {
					ErrorReportingLogger.ReportNonfatalException( ex );
					return false;
				}
			}
		}

		/// <summary>
		/// Converts the value parameter to invariant culture string in order to C# parser could 
        /// parse the input string.
		/// </summary>
		public static string MakeCultureIndependentNumber( string value )
		{
			// The cultures are tried in order: UI culture, then current culture, then invariant.
			// The first culture that parses the text decides which decimal separator is swapped
			// for ".". For example, "3,5" under a culture using "," becomes "3.5". Text that no
			// culture parses, even after trimming a trailing exponent marker, is returned
			// unchanged.
			if( value == null ) {
				throw new ArgumentNullException( "value" );
			}
			double num;
			foreach( CultureInfo cultureInfo in new CultureInfo[]{ 
				LocalizationManager.CurrentUICulture, 
				CultureInfo.CurrentCulture, 
				CultureInfo.InvariantCulture } ) {
				string number = value;
				if( double.TryParse( number, NumberStyles.Float, cultureInfo, out num ) ) {
					if( cultureInfo.NumberFormat.NumberDecimalSeparator != CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator ) {
						number = number.Replace(
							cultureInfo.NumberFormat.NumberDecimalSeparator,
							CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator );
					}
					return number;
				}
				else {
					string buffer;
					if( OmitExponent( value, out buffer, cultureInfo ) )
						return buffer;
				}
			}
			return value;
		}

		/// <summary>
		/// This strips an unfinished exponent marker so that partly typed input still yields a
		/// number. "2.5e" becomes "2.5", and "1,5E-" under a comma culture becomes "1.5". The rest
		/// of the text must parse in the given culture, otherwise false is returned and number
		/// keeps the original value.
		/// </summary>
		static bool OmitExponent( string value, out string number, CultureInfo cultureInfo )
		{
			number = value;
			if( value.EndsWith( "e" ) ||
				value.EndsWith( "E" ) ) {

				double power;
				if( double.TryParse( number.Substring( 0, number.Length - 1 ), NumberStyles.Float, cultureInfo, out power ) ) {
					if( cultureInfo.NumberFormat.NumberDecimalSeparator != CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator ) {
						number = number.Replace(
							cultureInfo.NumberFormat.NumberDecimalSeparator,
							CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator );
					}
					number = number.Substring( 0, number.Length - 1 );
					return true;
				}
			}
			else {
				// The sign strings come from the culture, so only that culture's positive and
				// negative signs after "e" or "E" are recognised.
				string positive = cultureInfo.NumberFormat.PositiveSign;
				string negative = cultureInfo.NumberFormat.NegativeSign;
				if( value.EndsWith( "e" + positive ) ||
					value.EndsWith( "E" + positive ) ||
					value.EndsWith( "e" + negative ) ||
					value.EndsWith( "E" + negative ) ) {

						double power;
						if( double.TryParse( number.Substring( 0, number.Length - 2 ), NumberStyles.Float, cultureInfo, out power ) ) {
							if( cultureInfo.NumberFormat.NumberDecimalSeparator != CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator ) {
								number = number.Replace(
									cultureInfo.NumberFormat.NumberDecimalSeparator,
									CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator );
							}
							number = number.Substring( 0, number.Length - 2 );
							return true;
						}
				}
			}
			return false;
		}

		/// <summary>
		/// Determines that whether the conversion from value of this command to int is allowed?
		/// </summary>
		public bool CanConvertToInt32 {
			get {
				Template template = CurrentTemplate;
				if( template != null && template.ProjectTemplate != null && !template.ProjectTemplate.SupportsIntegerLiteral )
					return false;
				try {
					bool parseSuccessful, isUnsign;
					// Only the success flag is used. The parsed value and its signedness are
					// discarded.
					CSharpTokenizer.TranslateIntegerLiteral(
						text.Value,
						out isUnsign,
						out parseSuccessful );
					if( !parseSuccessful ) {
						return false;
					}
					return true;
				} catch( Exception ex ) {
					ErrorReportingLogger.ReportNonfatalException( ex );
					return false;
				}
			}
		}

		/// <summary>
		/// Determines that whether the conversion from value of this command to string is allowed?
		/// </summary>
		public bool CanConvertToString {
			get {
				Template template = CurrentTemplate;
				// Any text can be a string, so only the template can refuse this conversion.
				if( template != null && template.ProjectTemplate != null && !template.ProjectTemplate.SupportsStringLiteral )
					return false;
				return true;
			}
		}

		/// <summary>
		/// Determines that whether the conversion from value of this command to double is allowed?
		/// </summary>
		public bool CanConvertToDouble {
			get {
				try {
					Template template = CurrentTemplate;
					if( template != null && template.ProjectTemplate != null && !template.ProjectTemplate.SupportsDoubleLiteral )
						return false;
					// The infinity symbols are accepted here too, emitted as
					// double.PositiveInfinity or double.NegativeInfinity.
					if( text.Value == PositiveInfinitySymbol ||
						text.Value == NegativeInfinitySymbol ) {
						return true;
					}
					bool isIntegerType;
					string convertedString = MakeCultureIndependentNumber( text.Value );
					bool parseSuccessfull;
					object literalValue = CSharpTokenizer.TranslateRealLiteral(
						convertedString,
						out isIntegerType,
						out parseSuccessfull );

					if( !parseSuccessfull ) {
						return false;
					}

					// A double result converts directly. A float result whose text looked like an
					// integer is refused, and other results are accepted.
					if( literalValue is double ) { // if a literal is in double type, conversion to double is possible
						return true;
					}
					else if( literalValue is float && isIntegerType ) {
						return false;
					}
					return true;
				} catch( Exception ex ) {
					ErrorReportingLogger.ReportNonfatalException( ex );
					return false;
				}
			}
		}

		/// <summary>
		/// Calculates the appropriate literal type
		/// </summary>
		public void CalcLiteralType( string value )
		{
			try {
				// Without an implicit type there is nothing to infer, so the literal type is left
				// as it is.
				if( implicitLiteralType == null ) {
					return;
				}

				// We must do these checks in order of priority since there are many values that
				// can convert to more than one type.  We do it in reverse order so that string
				// comes last, our catch-all type.

				// Check for char
				try {
					if( implicitLiteralType.Value == LiteralType.Char ) {
						int parseError;
						CSharpTokenizer.TranslateCharacterLiteral(
							value,
							false,
							out parseError );
						if( parseError == -1 && SupportsLiteralType( LiteralType.Char ) ) {
							SetLiteralType( LiteralType.Char );
							return;
						}
					}
				} catch( Exception ex ) {
					ErrorReportingLogger.ReportNonfatalException( ex );
				}

				// Check for int
				try {
					if( implicitLiteralType.Value == LiteralType.Int32 ) {
						bool parseSuccessful, isUnsign;
						CSharpTokenizer.TranslateIntegerLiteral(
							value,
							out isUnsign,
							out parseSuccessful );
						if( parseSuccessful && SupportsLiteralType( LiteralType.Int32 ) ) {
							SetLiteralType( LiteralType.Int32 );
							return;
						}
					}
				} catch( Exception ex ) {
					ErrorReportingLogger.ReportNonfatalException( ex );
				}

				// Check for float or double
				try {
					if( implicitLiteralType.Value == LiteralType.Int32 ||
						implicitLiteralType.Value == LiteralType.Single ||
						implicitLiteralType.Value == LiteralType.Double ) {
						bool isIntegerType, parseSuccessful;
						string convertedString = MakeCultureIndependentNumber( value );
						// The infinity symbols are not numbers the tokenizer can read, so they are
						// handled before parsing. They become Double only when Double is the
						// implicit type and is supported, otherwise Single if supported, otherwise
						// String.
						if( text.Value == PositiveInfinitySymbol ||
							text.Value == NegativeInfinitySymbol ) {

							if( implicitLiteralType.Value == LiteralType.Double && SupportsLiteralType( LiteralType.Double ) )
								SetLiteralType( LiteralType.Double );
							else if( SupportsLiteralType( LiteralType.Single ) )
								SetLiteralType( LiteralType.Single );
							else
								SetLiteralType( LiteralType.String );
							return;
						}
						else {
							object literalValue = CSharpTokenizer.TranslateRealLiteral(
								convertedString,
								out isIntegerType,
								out parseSuccessful );

							if( parseSuccessful ) {
								// The normalised form is written back into Text, so a value such
								// as "3,5" typed under a comma culture is stored as "3.5" and
								// later emitted as valid C#.
								if( convertedString != value ) {
									Text.Value = convertedString;
								}
								if( literalValue is double && isIntegerType != false && SupportsLiteralType( LiteralType.Double ) ) {
									SetLiteralType( LiteralType.Double );
								}
								else if( literalValue is float && isIntegerType != false && SupportsLiteralType( LiteralType.Single ) ) {
									SetLiteralType( LiteralType.Single );
								}
								else
								{
									// An Int32 implicit type whose text parses only as a real
									// number, such as "2.5", is promoted to Single rather than
									// kept as Int32.
									if( implicitLiteralType.Value == LiteralType.Int32 && SupportsLiteralType( LiteralType.Single ) ) {
										SetLiteralType( LiteralType.Single );
									}
									else if( SupportsLiteralType( implicitLiteralType.Value ) ) {
										SetLiteralType( implicitLiteralType.Value );
									}
								}
								if( convertedString != value ) {
									Text.Value = convertedString;
								}
								return;
							}
						}
					}
				} catch( Exception ex ) {
					ErrorReportingLogger.ReportNonfatalException( ex );
				}

				// Fall back to text
				if( SupportsLiteralType( LiteralType.String ) ) {
					SetLiteralType( LiteralType.String );
				}
			}
			catch( Exception ex ) {
				ErrorReportingLogger.ReportNonfatalException( ex );
			}
		}

		protected override void OnChanged( ChangeEventArgs e )
		{
			base.OnChanged( e );

			// Sanity check
			if( implicitLiteralType == null || literalType == null || text == null ) {
				return;
			}

			// Only a change to the text or the implicit type, or an unspecified change, triggers
			// recalculation. Changes to the subtype or the renderer flag do not.
			if( e == null || e.ChangedObject == null || // If an unspecified change happens, just assume it happened for us
				e.ChangedObject == Text || e.ChangedObject == ImplicitLiteralType ) {
				CalcLiteralType( Text.Value );
			}
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public LiteralCommand() : this( string.Empty )
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="text">Literal text to be used in source code</param>
		public LiteralCommand( string text, string subType ) : this( text, LiteralType.String, LiteralType.String )
		{
			// This constructor uses String as both the current and the implicit type, so the text
			// is never inferred as a number or character.
			this.subType.Value = subType;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="text">Literal text to be used in source code</param>
		public LiteralCommand( string text ) : this( text, LiteralType.String, LiteralType.Int32 )
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="text">Literal text to be used in source code</param>
		/// <param name="literalType">Literal Type</param>
		/// <param name="implicitLiteralType">Type that should the string value of this command be converted to implicitly</param>
		public LiteralCommand( string text, LiteralType literalType, LiteralType implicitLiteralType ) : base()
		{
			// Every value object is created with this command as its owner, and customRenderer
			// starts as true.
			this.literalType = new LiteralTypeValue( this, literalType );
			this.text = new StringValue( this, text );
			this.subType = new StringValue( this, string.Empty );
			this.implicitLiteralType = new LiteralTypeValue( this, implicitLiteralType );
			this.customRenderer = new BooleanValue( this, true );
		}

		/// <summary>
		/// Clones this command.
		/// </summary>
		/// <returns>A new instance of this class that stores the same information
		/// as this object.</returns>  
		public override IconCommand Clone()
		{
			// The clone receives its own value objects from base.Clone, and the values are then
			// copied into them one by one.
			LiteralCommand literalCommand = (LiteralCommand)base.Clone();
			literalCommand.literalType.Value = this.literalType.Value;
			literalCommand.subType.Value = this.subType.Value;
			literalCommand.implicitLiteralType.Value = this.implicitLiteralType.Value;
			literalCommand.text.Value = this.text.Value;
			literalCommand.customRenderer.Value = this.customRenderer.Value;
			return literalCommand;
		}

		/// <summary>
		/// Determines that whether the command is the same as this instance in specified settings.
		/// </summary>
		public override bool Matchs( IconCommand iconCommand, IconCommandMatchSettings settings )
		{
			if( !base.Matchs( iconCommand, settings ) ) {
				return false;
			}
			// When only the icon type must match, the literal type and text are not compared.
			if( settings.MatchIconTypeOnly ) {
				return true;
			}
			// The text comparison ignores case unless MatchCase is set, and the literal types must
			// always be equal.
			return this.literalType.Value == ( (LiteralCommand)iconCommand ).literalType.Value &&
				string.Compare(
					this.text.Value,
					( (LiteralCommand)iconCommand ).text.Value,
					!settings.MatchCase ) == 0;
		}

		/// <summary>
		/// Formats literal to a string suitable to C# 
		/// </summary>
		/// <returns></returns>
		public string FormatLiteral()
		{
			switch( this.LiteralType ) {
			case LiteralType.String:
				return LanguageManager.CurrentLanguage.CreateFormatter().FormatValue(
					Text.Value );
			case LiteralType.Single:
				if( text.Value == PositiveInfinitySymbol ) {
					return "float.PositiveInfinity";
				}
				else if( text.Value == NegativeInfinitySymbol ) {
					return "float.NegativeInfinity";
				}
				else if( !Text.Value.EndsWith( "f", StringComparison.InvariantCultureIgnoreCase ) ) {
					return Text.Value + "f";
				}
				else {
					return Text.Value;
				}
			case LiteralType.Int32:
				// A tile value is emitted as a call that converts the integer, for example "5"
				// becomes MELMEREN.Baltie2D.Baltie2DTile.ConvertToTile(5).
				if( this.SubType != null && this.SubType.Value == SubTypeTile ) {
					return TileType + ".ConvertToTile(" + Text.Value + ")";
				}
				return Text.Value;
			case LiteralType.Double:
				if( text.Value == PositiveInfinitySymbol ) {
					return "double.PositiveInfinity";
				}
				else if( text.Value == NegativeInfinitySymbol ) {
					return "double.NegativeInfinity";
				}
				else if( !Text.Value.EndsWith( "d", StringComparison.InvariantCultureIgnoreCase ) ) {
					return Text.Value + "d";
				}
				else {
					return Text.Value;
				}
			case LiteralType.Char:
				// The text is escaped before being wrapped in single quotes, so the generated code
				// stays a single valid character literal.
				return "'" + MakeGeneratedCodeSafeString( Text.Value ) + "'";
			default:
				throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Formats literal to a string suitable for tooltip
		/// </summary>
		/// <returns></returns>
		public string FormatLiteralTooltip()
		{
			string value = null;
			switch( this.LiteralType ) {
			case LiteralType.String:
				return LanguageManager.CurrentLanguage.CreateFormatter().FormatValue(
					Text.Value ) + " (" +
					LocalizationManager.GetString( "MELMEREN.Baltie4.IconCode.Type.String.ToolTip" ) + ")";
			case LiteralType.Single:
				if( text.Value == PositiveInfinitySymbol ) {
					value = "float.PositiveInfinity";
				}
				else if( text.Value == NegativeInfinitySymbol ) {
					value = "float.NegativeInfinity";
				}
				else {
					value = Text.Value;
				}
				return value + " (" +
					LocalizationManager.GetString( "MELMEREN.Baltie4.IconCode.Type.Float.ToolTip" ) + ")";
			case LiteralType.Int32:
				if( this.SubType != null && this.SubType.Value == SubTypeTile ) {
					value = TileType + ".ConvertToTile(" + Text.Value + ")";
				}
				else {
					value = Text.Value;
				}
				return value + " (" +
					LocalizationManager.GetString( "MELMEREN.Baltie4.IconCode.Type.Int.ToolTip" ) + ")";
			case LiteralType.Double:
				if( text.Value == PositiveInfinitySymbol ) {
					value = "double.PositiveInfinity";
				}
				else if( text.Value == NegativeInfinitySymbol ) {
					value = "double.NegativeInfinity";
				}
				else {
					value = Text.Value;
				}
				return value + " (" +
					LocalizationManager.GetString( "MELMEREN.Baltie4.IconCode.Type.Double.ToolTip" ) + ")";
			case LiteralType.Char:
				return "'" + MakeGeneratedCodeSafeString( Text.Value ) + "'" + " (" +
					LocalizationManager.GetString( "MELMEREN.Baltie4.IconCode.Type.Char.ToolTip" ) + ")";
			default:
				throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Determines that whether specified type of literal is supported by the project or builder.
		/// </summary>
		public bool SupportsLiteralType( LiteralType type )
		{
			Template template = CurrentTemplate;
			// When a project template is present, its flags decide. Otherwise every type is
			// allowed only during a command-line build and refused in every other case, which
			// makes CalcLiteralType leave the type unchanged.
			if( template != null && template.ProjectTemplate != null ) {
				switch( type ) {
				case LiteralType.String:
					return template.ProjectTemplate.SupportsStringLiteral;

				case LiteralType.Single:
					return template.ProjectTemplate.SupportsSingleLiteral;

				case LiteralType.Int32:
					return template.ProjectTemplate.SupportsIntegerLiteral;

				case LiteralType.Double:
					return template.ProjectTemplate.SupportsDoubleLiteral;

				case LiteralType.Char:
					return template.ProjectTemplate.SupportsCharLiteral;

				default:
					throw new ArgumentOutOfRangeException();
				}
			}
			else {
				if( ProjectCommandLineBuilder.BuildingFromCommandLine ) {
					return true;
				}
				else {
					return false;
				}
			}
		}
	}
}
