using System;
using System.Drawing;
using System.Collections;
using MELMEREN.Threading;
using MELMEREN.Parser;
using MELMEREN.TextDocument.Editor;
using MELMEREN.CSharpParser;

namespace MELMEREN.TextDocument
{
  using CSharpParser = MELMEREN.CSharpParser.CSharpParser;

  /// <summary>
  /// Provides C# syntax highlighting and rendering.
  /// </summary>
  public partial class CSharpHighlightingProvider : IHighlightingProvider
  {
    #region [State Defnitions]

    /// <summary>
    /// Symbol caches filled lazily by the properties below; null means not yet looked up.
    /// </summary>
    private static MELMEREN.Parser.Symbol _identifierSymbol = null;
    private static MELMEREN.Parser.Symbol _lineCommentSymbol = null;
    private static MELMEREN.Parser.Symbol _commentBeginSymbol = null;
    private static MELMEREN.Parser.Symbol _commentEndSymbol = null;
    private static MELMEREN.Parser.Symbol _verbatimStringErrorSymbol = null;
    private static MELMEREN.Parser.Symbol _whitespaceSymbol = null;
    private static MELMEREN.Parser.Symbol _ppSignSymbol = null;

    #endregion

    #region [Static Code Configuration Initialization]
    /// <summary>
    /// Identifiers that are not keywords keep the default colour.
    /// </summary>
    private static readonly TextColorConfiguration ConfigurationIdentifier
      = TextColorConfiguration.Default;
    private static readonly TextColorConfiguration ConfigurationKeyword
      = new TextColorConfiguration(Color.Blue);
    private static readonly TextColorConfiguration ConfigurationComment
      = new TextColorConfiguration(Color.Green);
    private static readonly TextColorConfiguration ConfigurationPPDirGeneral
      = new TextColorConfiguration(Color.SaddleBrown);
    private static readonly TextColorConfiguration ConfigurationPPDirError
      = new TextColorConfiguration(Color.Red);
    private static readonly TextColorConfiguration ConfigurationPPDirWarning
      = new TextColorConfiguration(Color.Magenta);
    /// <summary>
    /// Maps parser symbols to colours; built on first use by the Configurations property.
    /// </summary>
    private static Hashtable _configurations = null;
    #endregion

    #region [Static Properties]
    /// <summary>Gets the symbol for the C# identifier. This property is read-only.</summary>
    private static MELMEREN.Parser.Symbol IdentifierSymbol
    {
      get
      {
        if (_identifierSymbol == null)
          _identifierSymbol
            = CSharpParser.GetCSharpSymbol(SymbolConstants.IDENTIFIER);

        return _identifierSymbol;
      }
    }

    /// <summary>Gets the symbol for the C# single line comment. This property is read-only.</summary>
    private static MELMEREN.Parser.Symbol LineCommentSymbol
    {
      get
      {
        if (_lineCommentSymbol == null)
          _lineCommentSymbol
            = CSharpParser.GetCSharpSymbol(SymbolConstants.COMMENTLINE);

        return _lineCommentSymbol;
      }
    }

    /// <summary>Gets the symbol for the C# multi line comment start. This property is read-only.</summary>
    private static MELMEREN.Parser.Symbol CommentBeginSymbol
    {
      get
      {
        if (_commentBeginSymbol == null)
          _commentBeginSymbol
            = CSharpParser.GetCSharpSymbol(SymbolConstants.COMMENTSTART);

        return _commentBeginSymbol;
      }
    }

    /// <summary>Gets the symbol for the C# multi line comment end. This property is read-only.</summary>
    private static MELMEREN.Parser.Symbol CommentEndSymbol
    {
      get
      {
        if (_commentEndSymbol == null)
          _commentEndSymbol
            = CSharpParser.GetCSharpSymbol(SymbolConstants.COMMENTEND);

        return _commentEndSymbol;
      }
    }

    /// <summary>Gets the symbol for the C# unterminated verbatim string constant. This property is read-only.</summary>
    private static MELMEREN.Parser.Symbol VerbatimStringErrorSymbol
    {
      get
      {
        if (_verbatimStringErrorSymbol == null)
          _verbatimStringErrorSymbol
            = CSharpParser.GetCSharpSymbol(SymbolConstants.VERBATIM_STRING_LITERAL_ERROR);

        return _verbatimStringErrorSymbol;
      }
    }

    /// <summary>Gets the symbol for the C# whitespace. This property is read-only.</summary>
    private static MELMEREN.Parser.Symbol WhitespaceSymbol
    {
      get
      {
        if (_whitespaceSymbol == null)
          _whitespaceSymbol
            = CSharpParser.GetCSharpSymbol(SymbolConstants.WHITESPACE);

        return _whitespaceSymbol;
      }
    }

    /// <summary>Gets the symbol for the C# preprocessing directive sign. This field is read only.</summary>
    private static MELMEREN.Parser.Symbol PPSignSymbol
    {
      get
      {
        if (_ppSignSymbol == null)
          _ppSignSymbol
            = CSharpParser.GetCSharpSymbol(SymbolConstants.PP_SIGN);

        return _ppSignSymbol;
      }
    }

    /// <summary>
    /// Built once on first access. Hashtable.Add throws on a duplicate key, so each symbol may
    /// appear only once here.
    /// </summary>
    private static Hashtable Configurations
    {
      get
      {
        if (_configurations == null)
        {
          _configurations = new Hashtable();
          TextColorConfiguration config;

          // Numeric, string and unterminated verbatim string literals share one colour object.
          config = new TextColorConfiguration(Color.DarkCyan);
          _configurations.Add(CSharpParser.GetCSharpSymbol(SymbolConstants.DECIMAL_INTEGER_LITERAL), config);
          _configurations.Add(CSharpParser.GetCSharpSymbol(SymbolConstants.HEXADECIMAL_INTEGER_LITERAL), config);
          _configurations.Add(CSharpParser.GetCSharpSymbol(SymbolConstants.REAL_LITERAL), config);
          _configurations.Add(CSharpParser.GetCSharpSymbol(SymbolConstants.REGULAR_STRING_LITERAL), config);
          _configurations.Add(CSharpParser.GetCSharpSymbol(SymbolConstants.VERBATIM_STRING_LITERAL), config);
          _configurations.Add(CSharpParser.GetCSharpSymbol(SymbolConstants.CHARACTER_LITERAL), config);
          // A verbatim string still open at line end keeps the literal colour on every line it
          // spans.
          _configurations.Add(CSharpParser.GetCSharpSymbol(SymbolConstants.VERBATIM_STRING_LITERAL_ERROR), config);

          config = new TextColorConfiguration(Color.DarkRed);
          _configurations.Add(CSharpParser.GetCSharpSymbol(SymbolConstants.BOOL), config);
          _configurations.Add(CSharpParser.GetCSharpSymbol(SymbolConstants.BYTE), config);
          _configurations.Add(CSharpParser.GetCSharpSymbol(SymbolConstants.CHAR), config);
          _configurations.Add(CSharpParser.GetCSharpSymbol(SymbolConstants.DECIMAL), config);
          _configurations.Add(CSharpParser.GetCSharpSymbol(SymbolConstants.DOUBLE), config);

          // Line comments get the same green as block comment text, which is reported as
          // LineCommentSymbol.
          config = new TextColorConfiguration(Color.Green);
          _configurations.Add(CSharpParser.GetCSharpSymbol(SymbolConstants.COMMENTLINE), config);
        }
        return _configurations;
      }
    }
    #endregion

    #region [State Defnitions]
    /// <summary>Represents open span values produced by <see cref="CSharpHighlightingProvider"/>.</summary>
    /// <remarks>All possible values are defined as static fields of this class. This class is sealed.</remarks>
    public sealed class OpenSpanValue : DefaultOpenSpanValue
    {
      #region [Constructors]
      /// <summary>
      /// Private so the static fields below are the only instances, and reference comparison with
      /// them is valid.
      /// </summary>
      private OpenSpanValue(string name) : base(name)
      {
      }
      #endregion

      #region [Static Members]
      /// <summary>Initial open span value.</summary>
      public static readonly OpenSpanValue None = new OpenSpanValue("None");
      /// <summary>Enumeration value that corresponds to a block comment span.</summary>
      public static readonly OpenSpanValue BlockComment = new OpenSpanValue("BlockComment");
      /// <summary>Enumeration value that corresponds to a verbatim string first line word.</summary>
      public static readonly OpenSpanValue VerbatimString = new OpenSpanValue("VerbatimString");
      #endregion
    }

    /// <summary>Defines various preprocessing directive states.</summary>
    [Flags]
    private enum PPState
    {
      /// <summary>
      /// The low nibble holds the major state, a single value 0 to 3, not separate flags.
      /// </summary>
      majorNone = 0,
      majorPrefixExpected = 1,
      majorDirectiveExpected = 2,
      majorContentsExpected = 3,
      /// <summary>
      /// Minor states occupy the high nibble; general is 0, so an unset minor means general
      /// contents.
      /// </summary>
      minorContentsGeneral = 0,
      minorContentsError = 0x10,
      minorContentsWarning = 0x20,
      /// <summary>
      /// Masks split ppState, for example 0x13 gives major 3 and minor 0x10 (error contents).
      /// </summary>
      MajorStateMask = 0x0F,
      MinorStateMask = 0xF0,
    }
    #endregion
  }
}
