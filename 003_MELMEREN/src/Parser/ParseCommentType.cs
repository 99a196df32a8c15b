/*
 * Distinguishes line comments (zero) from block comments (one).
 */
namespace MELMEREN.Parser
{
	public enum ParseCommentType
	{
		Line = 0,
		Block = 1
	}
}
