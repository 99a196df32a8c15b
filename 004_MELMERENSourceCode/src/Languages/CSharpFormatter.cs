/*
 * Turns code-model pieces and runtime values into C# source text. It covers keywords for
 * modifiers, operators and scopes, parameter and argument lists, and literals for strings, chars,
 * numbers, enums, IntPtr and arrays. Instance hands out one lazily created object, and numeric
 * literals go through a single static NumberFormatInfo built in the static constructor, so their
 * decimal separator does not follow the thread culture. FormatValue(object, bool) is the central
 * dispatcher: it picks a typed overload by the value's exact runtime type, and the array overload
 * calls back into it for each element. CanFormatValue lets a caller test a value or type against
 * the enum, array, string, decimal, IntPtr and primitive kinds before formatting.
 */
namespace MELMEREN.SourceCode.Languages
{
    using System;
    using System.Text;
    using System.Globalization;
    using MELMEREN.CodeCompletion;

    /// <summary>
    /// Holds no per-instance state, since its only fields are static, so any two instances produce
    /// the same text.
    /// </summary>
    [Serializable]
    internal sealed class CSharpFormatter : ILanguageFormatter
    {
        /// <summary>
        /// A dot as the decimal separator and empty group separators keep literals in C# syntax
        /// whatever the culture. For example, 1234.5m is written 1234.5m, never 1234,5m. The same
        /// object is handed out through the NumberFormatInfo property.
        /// </summary>
        static CSharpFormatter()
        {
            numberFormatInfo = new NumberFormatInfo();
            numberFormatInfo.NumberDecimalSeparator = ".";
            numberFormatInfo.CurrencyDecimalSeparator = ".";
            numberFormatInfo.CurrencyGroupSeparator = "";
            numberFormatInfo.NumberGroupSeparator = "";
            numberFormatInfo.PercentDecimalSeparator = ".";
            numberFormatInfo.PercentGroupSeparator = "";
        }

        private static ILanguageFormatter instance;
        private static NumberFormatInfo numberFormatInfo;

        /// <summary>
        /// Exposes the shared object itself, not a copy, so a caller that changes it changes the
        /// formatting of every later literal from every instance.
        /// </summary>
        public static NumberFormatInfo NumberFormatInfo
        {
            get { return numberFormatInfo; }
        }

        #region ILanguageFormatter Members

        /// <summary>
        /// The scope type is ignored: every scope opens with a brace, and FormatCloseScope likewise
        /// always closes with one.
        /// </summary>
        public string FormatOpenScope( ScopeType scopeType )
        {
            return "{";
        }

        public string FormatCloseScope( ScopeType scopeType )
        {
            return "}";
        }

        /// <summary>
        /// Created on first read and reused afterwards; the default constructor can still make
        /// other instances, which behave identically because there is no instance state.
        /// </summary>
        public static ILanguageFormatter Instance
        {
            get
            {
                if( instance == null )
                {
                    instance = new CSharpFormatter();
                }

                return instance;
            }
        }

        /// <summary>
        /// Maps both unary and binary operator kinds to their tokens; True and False map to the
        /// keywords used when overloading those operators. Any value not listed throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public string FormatOperatorSymbol( OperatorSymbol op )
        {
            switch( op )
            {
                case OperatorSymbol.Addition:
                    return "+";
                case OperatorSymbol.Subtraction:
                    return "-";

                case OperatorSymbol.Decrement:
                    return "--";
                case OperatorSymbol.False:
                    return "false";
                case OperatorSymbol.Increment:
                    return "++";
                case OperatorSymbol.LogicalNot:
                    return "!";
                case OperatorSymbol.OnesComplement:
                    return "~";
                case OperatorSymbol.True:
                    return "true";

                case OperatorSymbol.BitwiseAnd:
                    return "&";
                case OperatorSymbol.BitwiseOr:
                    return "|";
                case OperatorSymbol.Division:
                    return "/";
                case OperatorSymbol.Equality:
                    return "==";
                case OperatorSymbol.ExclusiveOr:
                    return "^";
                case OperatorSymbol.GreaterThan:
                    return ">";
                case OperatorSymbol.GreaterThanOrEqual:
                    return ">=";
                case OperatorSymbol.Inequality:
                    return "!=";
                case OperatorSymbol.LeftShift:
                    return "<<";
                case OperatorSymbol.LessThan:
                    return "<";
                case OperatorSymbol.LessThanOrEqual:
                    return "<=";
                case OperatorSymbol.Modulus:
                    return "%";
                case OperatorSymbol.Multiply:
                    return "*";
                case OperatorSymbol.RightShift:
                    return ">>";

                default:
                    throw new ArgumentOutOfRangeException( "op" );
            }
        }

        public string FormatFixedFormalParameter( IFixedFormalParameter par, bool includeNames )
        {
            return this.FormatFixedFormalParameter( par , includeNames , false );
        }

        /// <summary>
        /// Concatenates the ParameterAccess prefix ("ref ", "out " or empty), the type text from
        /// Utility.Format with the C# builtin type table, and, when includeNames is set, a space
        /// and the name. For example, a Ref parameter named count gives "ref " + type text + "
        /// count".
        /// </summary>
        public string FormatFixedFormalParameter( IFixedFormalParameter par, bool includeNames , bool shortTypeNames )
        {
            string text = this.FormatParameterAccess( par.Access.Value );

            text += Utility.Format( par.Type.Value , !shortTypeNames , LanguageManager.CSharpLanguage.BuiltinTypes , true );

            if( includeNames )
                text += ' ' + par.Name.Value;

            return text;
        }

        public string FormatArrayFormalParameter( IArrayFormalParameter par, bool includeNames )
        {
            return this.FormatArrayFormalParameter( par , includeNames , false );
        }

        /// <summary>
        /// Reads the pointer as a 64-bit number, so any pointer size fits. Zero becomes the
        /// IntPtr.Zero field and anything else a constructor call; for example, 4096 gives new
        /// System.IntPtr(4096).
        /// </summary>
        public string FormatValue( IntPtr value )
        {
            long longValue = value.ToInt64();

            if( longValue == 0 )
                return "System.IntPtr.Zero";
            else
                return "new System.IntPtr(" + this.FormatValue( longValue ) + ")";
        }

        /// <summary>
        /// Enum.ToString gives a comma-separated list for combined flags, so each part becomes its
        /// own qualified name joined by " | ". For example, Colors.Red|Colors.Blue prints "Red,
        /// Blue" and becomes "Colors.Red | Colors.Blue". A part starting with a digit, which
        /// ToString gives for a value with no matching name, is written bare. Only the simple type
        /// name is used, without its namespace.
        /// </summary>
        public string FormatValue( Enum value )
        {
            if( value == null )
                throw new ArgumentNullException( "value" );

            string valueString = value.ToString();
            string [] named = valueString.Split( ',' );
            StringBuilder result = new System.Text.StringBuilder();

            for( int i = 0 , l = named.Length ; i < l ; i++ )
            {
                if( named[ i ].Length > 0 )
                {
                    if( i != 0 )
                        result.Append( " | " );

                    if( !char.IsDigit( named[ i ][ 0 ] ) ) // named
                    {
                        result.Append( value.GetType().Name );
                        result.Append( '.' );
                        result.Append( named[ i ].Trim() );
                    }
                    else // numerical value
                    {
                        result.Append( named[ i ].Trim() );
                    }
                }
            }

            return result.ToString();
        }

        /// <summary>
        /// Same shape as the fixed-parameter overload, but always prefixed with "params " and never
        /// with an access keyword.
        /// </summary>
        public string FormatArrayFormalParameter( IArrayFormalParameter par, bool includeNames , bool shortTypeNames )
        {
            string text = string.Empty;

            text += "params ";

            text += Utility.Format( par.Type.Value , !shortTypeNames , LanguageManager.CSharpLanguage.BuiltinTypes , true );

            if( includeNames )
                text += ' ' + par.Name.Value;

            return text;
        }

        public string FormatFormalParameterList( IFormalParameterList parList, bool includeNames, bool spaceSeparation )
        {
            return this.FormatFormalParameterList( parList , includeNames , spaceSeparation , false );
        }

        /// <summary>
        /// Fixed parameters come first, then the params array if there is one. A separator is added
        /// only when the builder already holds text; for example, with names and spaceSeparation,
        /// two fixed parameters and an array give "A a, B b, params C c". A parameter that formats
        /// to empty text also suppresses the separator before the next one.
        /// </summary>
        public string FormatFormalParameterList( IFormalParameterList parList, bool includeNames, bool spaceSeparation , bool shortTypeNames )
        {
            StringBuilder result = new StringBuilder();

            IFixedFormalParameter [] tmpFixed = new IFixedFormalParameter[ parList.FixedParameters.Count ];
            parList.FixedParameters.CopyTo( tmpFixed , 0 );

            for( int i = 0 ; i < tmpFixed.Length ; i++ )
            {
                if( result.Length > 0 )
                    result.Append( spaceSeparation ? ", " : "," );
                result.Append( this.FormatFixedFormalParameter( tmpFixed[ i ] , includeNames , shortTypeNames ) );
            }

            if( parList.ArrayParameter != null )
            {
                if( result.Length > 0 )
                    result.Append( spaceSeparation ? ", " : "," );
                result.Append( this.FormatArrayFormalParameter( parList.ArrayParameter , includeNames , shortTypeNames ) );
            }

            return result.ToString();
        }

        /// <summary>
        /// Unlike the overload above, the separator is chosen by index, so it goes before every
        /// item after the first even if an earlier item produced empty text. Each item is formatted
        /// by FormatFormalParameter, and a null list throws.
        /// </summary>
        public string FormatFormalParameterList( ICodeCompletionParameters parList, bool includeNames, bool spaceSeparation , bool shortTypeNames )
        {
            if( parList == null )
                throw new ArgumentNullException( "parList" );

            StringBuilder result = new StringBuilder();

            for( int i = 0 , l = parList.Count ; i < l ; i++ )
            {
                if( i > 0 )
                    result.Append( spaceSeparation ? ", " : "," );

                ICodeCompletionObject obj = parList[ i ];

                result.Append( this.FormatFormalParameter( parList[ i ] , includeNames , shortTypeNames ) );
            }

            return result.ToString();
        }

        /// <summary>
        /// The Params flag wins over Modifier. With Modifier set, In selects ref and its absence
        /// selects out, so Modifier|In gives "ref " and Modifier alone gives "out ". Type and name
        /// are read directly from the completion object rather than through Value wrappers.
        /// </summary>
        public string FormatFormalParameter( ICodeCompletionObject par, bool includeNames, bool shortTypeNames )
        {
            if( par == null )
                throw new ArgumentNullException( "par" );

            string text;

            if( ( par.Additionals & CodeCompletionAdditionals.Params ) != 0 ) // params
                text = "params ";
            else if( ( par.Additionals & CodeCompletionAdditionals.Modifier ) != 0 ) // out or ref
                text = ( par.Additionals & CodeCompletionAdditionals.In ) != 0 ? "ref " : "out ";
            else // ""
                text = string.Empty;

            text += Utility.Format( par.Type , !shortTypeNames , LanguageManager.CSharpLanguage.BuiltinTypes , true );

            if( includeNames )
                text += ' ' + par.Name;

            return text;
        }

        /// <summary>
        /// Trailing spaces let the results be concatenated straight into a declaration; any other
        /// linkage value yields an empty string.
        /// </summary>
        public string FormatVirtualityModifier( CodeLinkage value )
        {
            switch( value )
            {
                case CodeLinkage.Abstract:
                    return "abstract ";
                case CodeLinkage.Override:
                    return "override ";
                case CodeLinkage.OverrideSealed:
                    return "override sealed ";
                case CodeLinkage.Virtual:
                    return "virtual ";
                default:
                    return string.Empty;

            }
        }

        /// <summary>
        /// Each target is written as its attribute-target prefix with colon and space;
        /// TypeParameter becomes "typevar: ". Unknown gives no prefix, while a value outside the
        /// listed ones throws, unlike the other modifier formatters, which fall back to empty.
        /// </summary>
        public string FormatAttributeTarget( AttributeTarget value )
        {
            switch( value )
            {
                case AttributeTarget.Event:
                    return "event: ";
                case AttributeTarget.Field:
                    return "field: ";
                case AttributeTarget.Method:
                    return "method: ";
                case AttributeTarget.Parameter:
                    return "param: ";
                case AttributeTarget.Property:
                    return "property: ";
                case AttributeTarget.ReturnValue:
                    return "return: ";
                case AttributeTarget.Type:
                    return "type: ";
                case AttributeTarget.TypeParameter:
                    return "typevar: ";

                case AttributeTarget.Assembly:
                    return "assembly: ";
                case AttributeTarget.Module:
                    return "module: ";

                case AttributeTarget.Unknown:
                    return string.Empty;
                default:
                    throw new ArgumentOutOfRangeException();

            }
        }

        public string FormatInheritanceModifier( ClassInheritance value )
        {
            switch( value )
            {
                case ClassInheritance.Abstract:
                    return "abstract ";
                case ClassInheritance.Sealed:
                    return "sealed ";
                default:
                    return string.Empty;
            }
        }

        public string FormatFieldModifier( FieldModifier value )
        {
            switch( value )
            {
                case FieldModifier.ReadOnly:
                    return "readonly ";
                case FieldModifier.Constant:
                    return "const ";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Every unmatched value, not only Public, ends up as "public ". The combined access is
        /// written with internal first.
        /// </summary>
        public string FormatAccessModifier( MemberAccess value )
        {
            switch( value )
            {
                case MemberAccess.Private:
                    return "private ";
                case MemberAccess.Protected:
                    return "protected ";
                case MemberAccess.Internal:
                    return "internal ";
                case MemberAccess.ProtectedInternal:
                    return "internal protected ";
                default: // MemberAccess.Public
                    return "public ";
            }
        }

        public string FormatValue( string value )
        {
            // Only escape when not verbatim string literal, because we don't know the originaly value.
            if( value.IndexOf( "\\" ) != -1 && value.IndexOf( "\n" ) == -1 )
            {
                // A string with a backslash and no newline becomes a verbatim literal in which
                // only quotes are doubled. For example, C:\dir\"x is written @"C:\dir\""x".
                // Strings with a newline, or with no backslash, take the escaping loop below.
                return "@\"" + value.Replace( "\"", "\"\"" ) + "\"";
            }

            // Builds a regular literal one char at a time. Quotes, backslashes, NUL, CR, LF and
            // tab get short escapes, and a single quote is copied as is because it needs no escape
            // inside double quotes.
            StringBuilder b = new StringBuilder();
            b.Append( "\"" );
            for( int i = 0 ; i < value.Length ; ++i )
            {
                switch( value[i] )
                {
                    case '\'':
                        b.Append( "'" );
                        break;
                    case '\\':
                        b.Append( @"\\" );
                        break;
                    case '\0':
                        b.Append( @"\0" );
                        break;
                    case '\n':
                        b.Append( @"\n" );
                        break;
                    case '\r':
                        b.Append( @"\r" );
                        break;
                    case '\t':
                        b.Append( @"\t" );
                        break;
                    case '"':
                        b.Append( "\\\"" );
                        break;
                    case '\x0084':
                    case '\x0085':
                    case '\x2028':
                    case '\x2029':
                        b.Append( "\\u" + ( (int)value[i] ).ToString( "X4" , CultureInfo.InvariantCulture ) );
                        break;
                    default:
                        if( Char.IsSurrogate( value[ i ] ) )
                        {
                            b.Append( "\\u" + ( (int)value[i] ).ToString( "X4" , numberFormatInfo ) );
                        }
                        else
                        {
                            // Every other character, including other control characters, is copied
                            // into the literal unchanged.
                            b.Append( value[ i ].ToString( numberFormatInfo ) );
                        }
                        break;
                }
            }
            b.Append( "\"" );
            return b.ToString();
        }

        public string FormatValue( bool value )
        {
            return ( value ) ? "true" : "false";
        }

        /// <summary>
        /// The single-argument integer and char overloads all delegate with hexadecimal false;
        /// FormatValue(object, bool) calls the two-argument forms directly so it can pass its own
        /// flag on.
        /// </summary>
        public string FormatValue( short value )
        {
            return FormatValue( value , false );
        }

        public string FormatValue( int value )
        {
            return FormatValue( value , false );
        }

        public string FormatValue( long value )
        {
            return FormatValue( value , false );
        }

        public string FormatValue( ushort value )
        {
            return FormatValue( value , false );
        }

        public string FormatValue( uint value )
        {
            return FormatValue( value , false );
        }

        public string FormatValue( ulong value )
        {
            return FormatValue( value , false );
        }

        public string FormatValue( char value )
        {
            return FormatValue( value , false );
        }

        public string FormatValue( byte value )
        {
            return FormatValue( value , false );
        }

        public string FormatValue( sbyte value )
        {
            return FormatValue( value , false );
        }

        public string FormatValue( object value )
        {
            return FormatValue( value , false );
        }

        /// <summary>
        /// The hex form is "0x" plus unpadded lowercase digits, e.g. 255 gives 0xff. Negative
        /// values print their two's-complement bits, e.g. (short)-1 gives 0xffff. The other integer
        /// overloads follow the same pattern.
        /// </summary>
        public string FormatValue( short value, bool hexadecimal )
        {
            if( hexadecimal )
                return "0x" + value.ToString( "x" , CSharpFormatter.numberFormatInfo );
            else
                return value.ToString( CSharpFormatter.numberFormatInfo );
        }

        public string FormatValue( int value, bool hexadecimal )
        {
            if( hexadecimal )
                return "0x" + value.ToString( "x" , CSharpFormatter.numberFormatInfo );
            else
                return value.ToString( CSharpFormatter.numberFormatInfo );
        }

        public string FormatValue( long value, bool hexadecimal )
        {
            if( hexadecimal )
                return "0x" + value.ToString( "x" , CSharpFormatter.numberFormatInfo );
            else
                return value.ToString( CSharpFormatter.numberFormatInfo );
        }

        public string FormatValue( ushort value, bool hexadecimal )
        {
            if( hexadecimal )
                return "0x" + value.ToString( "x" , CSharpFormatter.numberFormatInfo );
            else
                return value.ToString( CSharpFormatter.numberFormatInfo );
        }

        public string FormatValue( uint value, bool hexadecimal )
        {
            if( hexadecimal )
                return "0x" + value.ToString( "x" , CSharpFormatter.numberFormatInfo );
            else
                return value.ToString( CSharpFormatter.numberFormatInfo );
        }

        public string FormatValue( ulong value, bool hexadecimal )
        {
            if( hexadecimal )
                return "0x" + value.ToString( "x" , CSharpFormatter.numberFormatInfo );
            else
                return value.ToString( CSharpFormatter.numberFormatInfo );
        }

        public string FormatValue( char value, bool hexadecimal )
        {
            if( hexadecimal )
                return "'\\u" + ( (int)value ).ToString( "x4" , numberFormatInfo ) + "'";

            switch( value )
            {
                case '\'':
                    return @"'\''";
                case '\\':
                    return @"'\\'";
                case '\0':
                    return @"'\0'";
                case '\n':
                    return @"'\n'";
                case '\r':
                    return @"'\r'";
                case '\t':
                    return @"'\t'";
                case '"':
                    return @"'\""'";
                case '\x0084':
                case '\x0085':
                case '\x2028':
                case '\x2029':
                    return "'\\u" + ( (int)value ).ToString( "X4" , CultureInfo.InvariantCulture ) + "'";
                default:
                    if( Char.IsSurrogate( value ) )
                        return "'\\u" + ( (int)value ).ToString( "X4" , numberFormatInfo ) + "'";
                    else
                        return "'" + value.ToString( numberFormatInfo ) + "'";
            }
        }

        /// <summary>
        /// The m suffix makes the text a decimal literal; decimal.ToString keeps the value's scale,
        /// so 1.50m stays 1.50m.
        /// </summary>
        public string FormatValue( decimal value )
        {
            return value.ToString( CSharpFormatter.numberFormatInfo ) + "m"; //1234567.8m
        }

        /// <summary>
        /// NaN and the infinities have no literal form, so they become the double constants; other
        /// values get no suffix, e.g. 0.5 gives 0.5.
        /// </summary>
        public string FormatValue( double value )
        {
            if( double.IsNaN( value ) )
                return "double.NaN";
            if( double.IsNegativeInfinity( value ) )
                return "double.NegativeInfinity";
            if( double.IsPositiveInfinity( value ) )
                return "double.PositiveInfinity";

            return value.ToString( CSharpFormatter.numberFormatInfo );
        }

        /// <summary>
        /// Same as the double overload but with the float constants and an f suffix, e.g. 0.5f
        /// gives 0.5f.
        /// </summary>
        public string FormatValue( float value )
        {
            if( float.IsNaN( value ) )
                return "float.NaN";
            if( float.IsNegativeInfinity( value ) )
                return "float.NegativeInfinity";
            if( float.IsPositiveInfinity( value ) )
                return "float.PositiveInfinity";

            return value.ToString( CSharpFormatter.numberFormatInfo ) + "f";
        }

        public string FormatValue( byte value, bool hexadecimal )
        {
            if( hexadecimal )
                return "0x" + value.ToString( "x" , CSharpFormatter.numberFormatInfo );
            else
                return value.ToString( CSharpFormatter.numberFormatInfo );
        }

        public string FormatValue( sbyte value, bool hexadecimal )
        {
            if( hexadecimal )
                return "0x" + value.ToString( "x" , CSharpFormatter.numberFormatInfo );
            else
                return value.ToString( CSharpFormatter.numberFormatInfo );
        }

        /// <summary>
        /// Null counts as formattable because the dispatcher writes it as null. An array qualifies
        /// only through its element type, so a jagged array such as int[][] fails the element test
        /// and then every later test, and yields false.
        /// </summary>
        public bool CanFormatValue( object value )
        {
            if( value == null )
                return true;

            if( value.GetType().IsSubclassOf( typeof( Enum ) ) )
                return true;

            if( value.GetType().IsArray )
            {
                // GetElementType returns a Type, so this binds to the Type overload. An array
                // counts as formattable when its element type does and is not itself an array.
                if( !value.GetType().GetElementType().IsArray && CanFormatValue( value.GetType().GetElementType() ) )
                {
                    return true;
                }
            }

            if(
              ( value.GetType() == typeof( System.IntPtr ) )
              || value.GetType().Equals( typeof( string ) )
              || value.GetType().Equals( typeof( decimal ) )
              || ( !value.GetType().IsPointer && value.GetType().IsPrimitive )
              )
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Dispatches on the exact runtime type, so an enum value reaches the enum branch rather
        /// than its underlying integer type. The hexadecimal flag affects integers, bytes and chars
        /// and is passed on to array elements; float, double, decimal, bool, string and IntPtr
        /// ignore it. For example, a boxed 10 with hexadecimal gives 0xa, and any unlisted type
        /// throws NotSupportedException.
        /// </summary>
        public string FormatValue( object value, bool hexadecimal )
        {
            if( value == null )
                return "null";

            Type type = value.GetType();

            if( type == typeof( System.String ) )
                return this.FormatValue( (string)value );
            else if( type == typeof( System.SByte ) )
                return this.FormatValue( (sbyte)value , hexadecimal );
            else if( type == typeof( System.Byte ) )
                return this.FormatValue( (byte)value , hexadecimal );
            else if( type == typeof( System.Single ) )
                return this.FormatValue( (float)value );
            else if( type == typeof( System.Double ) )
                return this.FormatValue( (double)value );
            else if( type == typeof( System.Decimal ) )
                return this.FormatValue( (decimal)value );
            else if( type == typeof( System.Char ) )
                return this.FormatValue( (char)value , hexadecimal );
            else if( type == typeof( System.UInt64 ) )
                return this.FormatValue( (ulong)value , hexadecimal );
            else if( type == typeof( System.UInt32 ) )
                return this.FormatValue( (uint)value , hexadecimal );
            else if( type == typeof( System.UInt16 ) )
                return this.FormatValue( (ushort)value , hexadecimal );
            else if( type == typeof( System.Boolean ) )
                return this.FormatValue( (bool)value );
            else if( type == typeof( System.Int64 ) )
                return this.FormatValue( (long)value , hexadecimal );
            else if( type == typeof( System.Int32 ) )
                return this.FormatValue( (int)value , hexadecimal );
            else if( type == typeof( System.Int16 ) )
                return this.FormatValue( (short)value , hexadecimal );
            else if( type == typeof( System.IntPtr ) )
                return this.FormatValue( (System.IntPtr)value );
            else if( type.IsSubclassOf( typeof( System.Enum ) ) )
                return this.FormatValue( (System.Enum)value );
            else if( type.IsSubclassOf( typeof( System.Array ) ) )
                return this.FormatValue( (Array)value , hexadecimal );
            else
                throw new NotSupportedException( "Cannot format value of type " + type.FullName );
        }

        /// <summary>
        /// Applies the same kind tests as the object overload to a type rather than a value, and
        /// also accepts a null type.
        /// </summary>
        public bool CanFormatValue( Type type )
        {
            if( type == null )
                return true;

            if( type.IsArray )
            {
                if( !type.GetElementType().IsArray && CanFormatValue( type.GetElementType() ) )
                {
                    return true;
                }
            }

            if(
              type.IsSubclassOf( typeof( Enum ) )
              || ( type == typeof( System.IntPtr ) )
              || type.Equals( typeof( string ) )
              || type.Equals( typeof( decimal ) )
              || ( !type.IsPointer && type.IsPrimitive )
              )
            {
                return true;
            }

            return false;
        }

        public string FormatValue( Array array )
        {
            return this.FormatValue( array , false );
        }

        /// <summary>
        /// Writes an array creation expression: "new", the element type name, "[]{", the items
        /// formatted through FormatValue(object, bool) with ", " between them, and "}". For
        /// example, a byte array {1, 255} with hexadecimal gives new, byte's builtin name, then
        /// []{0x1, 0xff}. Other element types throw, so an object[] fails even when its items could
        /// be formatted.
        /// </summary>
        public string FormatValue( Array array , bool hexadecimal )
        {
            // A null array is routed through the object overload, which yields "null".
            if( array == null )
                return FormatValue( (object)null );

            StringBuilder b = new StringBuilder();

            b.Append( "new " );

            Type elementType = array.GetType().GetElementType();
            // Enum element types use FullName, so the namespace appears here, while each item
            // written by FormatValue(Enum) uses the simple type name.
            if( elementType == typeof( System.IntPtr ) )

                b.Append( "IntPtr" );

            else if( elementType.IsSubclassOf( typeof( Enum ) ) )

                b.Append( elementType.FullName );

            else if( elementType.Equals( typeof( string ) )
              || elementType.Equals( typeof( decimal ) )
              || ( !elementType.IsPointer && elementType.IsPrimitive ) )

                b.Append( Utility.Format( LanguageManager.CSharpLanguage.BuiltinTypes.GetBuiltinTypeFromSystemType( elementType ).Value , false , null , true ) );
            else
                throw new NotSupportedException( "Cannot format value of type " + elementType.FullName );

            b.Append( "[]{" );

            int ctItems = 0;

            // foreach visits every element in storage order, so a multidimensional array is
            // flattened into one brace list.
            foreach( object item in array )
            {
                if( ctItems++ != 0 )
                    b.Append( ", " );
                b.Append( this.FormatValue( item , hexadecimal ) );
            }

            b.Append( "}" );

            return b.ToString();
        }

        /// <summary>
        /// Only Out and Ref produce a keyword with a trailing space; any other access produces
        /// nothing.
        /// </summary>
        public string FormatParameterAccess( ParameterAccess typeDecl )
        {
            switch( typeDecl )
            {
                case ParameterAccess.Out:
                    return "out ";
                case ParameterAccess.Ref:
                    return "ref ";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Positional arguments come first, then named ones. notFirst is shared by both loops, so a
        /// separator also falls between the last positional and the first named argument, and null
        /// collections are skipped. For example, with spaceSeparation, positionals 1 and 2 plus
        /// Name=x give "1, 2, Name= x"; note that the space goes only after the equals sign.
        /// </summary>
        public string FormatArguments( IPositionalParameterCollection posPars, INamedParameterCollection namedPars, bool spaceSeparation )
        {
            StringBuilder result = new StringBuilder();
            bool notFirst = false;

            if( posPars != null )
            {
                IPositionalParameter [] tmpPositional = new IPositionalParameter[ posPars.Count ];
                posPars.CopyTo( tmpPositional , 0 );

                for( int i = 0 ; i < tmpPositional.Length ; i++ )
                {
                    if( notFirst )
                        result.Append( spaceSeparation ? ", " : "," );
                    else
                        notFirst = true;

                    IPositionalParameter parameter = tmpPositional[ i ];

                    result.Append( parameter.Expression.Value );
                }
            }

            if( namedPars != null )
            {
                INamedParameter [] tmpNamed = new INamedParameter[ namedPars.Count ];
                namedPars.CopyTo( tmpNamed , 0 );

                for( int i = 0 ; i < tmpNamed.Length ; i++ )
                {
                    if( notFirst )
                        result.Append( spaceSeparation ? ", " : "," );
                    else
                        notFirst = true;

                    INamedParameter parameter = tmpNamed[ i ];

                    result.Append( parameter.MemberName.Value );
                    result.Append( spaceSeparation ? "= " : "=" );
                    result.Append( parameter.Expression.Value );
                }
            }

            return result.ToString();
        }

        /// <summary>
        /// Class scope maps to the static keyword; every other scope yields nothing.
        /// </summary>
        public string FormatMemberScope( MemberScope memberScope )
        {
            if( memberScope == MemberScope.Class )
                return "static ";
            else
                return string.Empty;
        }

        #endregion
    }
}
