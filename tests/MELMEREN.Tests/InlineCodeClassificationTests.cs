using MELMEREN.Baltie4.IconCode;
using MELMEREN.CodeCompletion;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.Languages;
using Xunit;

namespace MELMEREN.Tests
{
	// Icon code (016): the inline C# icon is parsed by the C# grammar, and BaltieTokenizer gives it
	// the symbol of what was reduced at its top level; names of other versions map onto current ones.
	public class InlineCodeClassificationTests
	{
		static string SymbolOf(string text)
		{
			IconCode code = new IconCode(null);
			code.Icons.AddRange(new IconCommand[] { new InlineCodeCommand(text) });
			BaltieTokenizer tokenizer = new BaltieTokenizer(IconCodeParserBase.IconCodeGrammar, code.Icons, null);
			return tokenizer.Get().Symbol.Name;
		}

		[Fact]
		public void AnEmptyInlineIconIsEmptyCode()
		{
			Assert.Equal(SymbolConstants.INLINEEMPTY.ToString(), SymbolOf(""));
		}

		[Fact]
		public void InlineStatementsAreStatements()
		{
			Assert.Equal(SymbolConstants.INLINESTATEMENTS.ToString(), SymbolOf("a(); b();"));
			Assert.Equal(SymbolConstants.INLINESTATEMENTS.ToString(), SymbolOf("S s = null; a();"));
			Assert.Equal(SymbolConstants.INLINESTATEMENTS.ToString(), SymbolOf("S? s = null; a();"));
		}

		[Fact]
		public void NamesOfOtherVersionsMeanTheCurrentMembers()
		{
			Assert.Equal(MemberScope.Instance, MemberScope.Object);
			Assert.Equal("", LanguageManager.CurrentLanguage.CreateFormatter().FormatMemberScope(MemberScope.Public));
			Assert.Equal(MELMEREN.CSharpParser.CodeCompletion.CodeCompletionArea.Statements, MELMEREN.CSharpParser.CodeCompletion.CodeCompletionArea.CodeContent);
			Assert.Equal(CodeCompletionClassification.LocalVariable, CodeCompletionClassification.Variable);
		}
	}
}
