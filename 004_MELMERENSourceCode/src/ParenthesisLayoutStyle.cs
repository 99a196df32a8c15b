/*
 * Parenthesis layout options as bit values: placement uses 1 and 2, extra indents for the opening
 * parenthesis use 0x10 to 0x80, and extra indents for the closing one use 0x100 to 0x800, so
 * values from different groups occupy separate bits.
 */
namespace MELMEREN.SourceCode {
	public enum ParenthesisLayoutStyle {
		AtEndOfLine = 0x00000001,
		AtNextLine = 0x00000002,
		OpenExtraIndent1 = 0x00000010,
		OpenExtraIndent2 = 0x00000020,
		OpenExtraIndent3 = 0x00000040,
		OpenExtraIndent4 = 0x00000080,
		CloseExtraIndent1 = 0x00000100,
		CloseExtraIndent2 = 0x00000200,
		CloseExtraIndent3 = 0x00000400,
		CloseExtraIndent4 = 0x00000800,

		// Names other versions of the code use for the same flags.
		AATwo = OpenExtraIndent1,
		ATwo = OpenExtraIndent2,
		Two = OpenExtraIndent3,
		TwoT = OpenExtraIndent4,
		TATwo = CloseExtraIndent1,
		TTwo = CloseExtraIndent2,
		ToTwo = CloseExtraIndent3,
		ToTwoT = CloseExtraIndent4
	}
}
