using MELMEREN.SourceCode;
using MELMEREN.SourceCode.Project;

using MELMEREN.Localization;

namespace MELMEREN.Documentation
{
	/// <summary>
	/// How a search term must line up with a name to count as a match.
	/// </summary>
	public enum MatchModes
	{
		Anywhere,
		WholeWord,
		StartsWith,
		EndsWith
	}
}
