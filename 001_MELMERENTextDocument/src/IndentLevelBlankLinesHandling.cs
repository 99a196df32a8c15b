/*
 * Three choices for whether trailing blank lines count with an indent level.
 */
namespace MELMEREN.TextDocument {
	public enum IndentLevelBlankLinesHandling {
		IncludeTrailing,
		ExcludeTrailing,
		IncludeTrailingIfNonblankLevel
	}
}
