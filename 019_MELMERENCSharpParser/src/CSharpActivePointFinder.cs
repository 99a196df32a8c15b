/*
 * Finds the grammar symbol at a stop location. A FindIn* method prepares a parser, casts it to
 * CSharpParser and runs one grammar entry point over the tokenizer, while the base StateFinder
 * passes each parser state to HandleState. When the stop symbol arrives, HandleState records its
 * start as the result, keeps an identifier's text as the pre-selection and ends the parse.
 * Subclasses supply ActivePoint and may replace either the parser or the state handling.
 */
using MELMEREN.Parser;
using System;

namespace MELMEREN.CSharpParser
{
  public abstract class CSharpActivePointFinder : StateFinder
  {
    private readonly Tokenizer input;

    public abstract ActivePoint ActivePoint
    {
      get;
    }

    private string preSelection = string.Empty;

    /// <summary>
    /// The stop location is wrapped in a StopPoint for the base class, and a null tokenizer is
    /// rejected here so every FindIn* call has input.
    /// </summary>
    public CSharpActivePointFinder(ParseLocation stopLocation, Tokenizer input)
      : base(new StopPoint(stopLocation))
    {
      if (input == null)
        throw new ArgumentNullException(nameof(input));
      this.input = input;
    }

    /// <summary>
    /// Each FindIn* differs only in the entry rule it parses from; the cast throws
    /// InvalidCastException unless the prepared parser derives from CSharpParser.
    /// </summary>
    public void FindInFile()
    {
      CSharpParser.Launcher.Default.ParseFile((CSharpParser) this.PrepareParser(), this.input);
    }

    public void FindInExpression()
    {
      CSharpParser.Launcher.Default.ParseExpression((CSharpParser) this.PrepareParser(), this.input);
    }

    public void FindInBlock()
    {
      CSharpParser.Launcher.Default.ParseBlock((CSharpParser) this.PrepareParser(), this.input);
    }

    public void FindInClassBody()
    {
      CSharpParser.Launcher.Default.ParseClassBody((CSharpParser) this.PrepareParser(), this.input);
    }

    public void FindInNamespaceBody()
    {
      CSharpParser.Launcher.Default.ParseNamespaceBody((CSharpParser) this.PrepareParser(), this.input);
    }

    public void FindInType()
    {
      CSharpParser.Launcher.Default.ParseType((CSharpParser) this.PrepareParser(), this.input);
    }

    public void FindInNonArrayType()
    {
      CSharpParser.Launcher.Default.ParseNonArrayType((CSharpParser) this.PrepareParser(), this.input);
    }

    public void FindInStructDirectExpr()
    {
        CSharpParser.Launcher.Default.ParseStructDirectExpr((CSharpParser) this.PrepareParser(), this.input);
    }

    public void FindInStructDirectCatch()
    {
      CSharpParser.Launcher.Default.ParseStructDirectCatch((CSharpParser) this.PrepareParser(), this.input);
    }
    
    public void FindInStructDirectFor()
    {
      CSharpParser.Launcher.Default.ParseStructDirectFor((CSharpParser) this.PrepareParser(), this.input);
    }

    public void FindInStructDirectForeach()
    {
      CSharpParser.Launcher.Default.ParseStructDirectForeach((CSharpParser) this.PrepareParser(), this.input);
    }

    public void FindInStructDirectUsing()
    {
      CSharpParser.Launcher.Default.ParseStructDirectUsing((CSharpParser) this.PrepareParser(), this.input);
    }

    public string PreSelection
    {
      get
      {
        return this.preSelection;
      }
    }

    /// <summary>
    /// Null is refused, so PreSelection, which starts empty, never returns null.
    /// </summary>
    protected void SetPreSelection(string preSelection)
    {
      if (preSelection == null)
        throw new ArgumentNullException(nameof(preSelection));
      this.preSelection = preSelection;
    }

    protected override Parser.Parser CreateParserInstance()
    {
      return new CSharpParser();
    }

    /// <summary>
    /// Symbols other than the stop symbol let parsing continue. At the stop symbol the result is
    /// set from both start forms, and only an IDENTIFIER's Data, taken as its text, becomes the
    /// pre-selection; EndOnTop then stops the run.
    /// </summary>
    protected override StateFinder.HandleStateAction HandleState(Parser.Parser.ParseRun run, ParseSymbol symbol, bool stateMarkAssigned, int stateMark)
    {
      if (!this.IsStopSymbol(symbol))
        return StateFinder.HandleStateAction.Continue;
      this.SetResult(symbol.Region.Start);
      this.SetResult(symbol.RegionStart);
      if (symbol.Symbol.Equals(CSharpParser.GetCSharpSymbol(SymbolConstants.IDENTIFIER)))
        this.SetPreSelection((string) symbol.Data);
      return StateFinder.HandleStateAction.EndOnTop;
    }
  }
}
