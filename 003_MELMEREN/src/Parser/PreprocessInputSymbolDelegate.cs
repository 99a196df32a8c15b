/*
 * A callback that gets a parse run and may replace the symbol, since it is passed by ref.
 */
namespace MELMEREN.Parser
{
	public delegate void PreprocessInputSymbolDelegate(Parser.ParseRun run, ref ParseSymbol symbol);
}
