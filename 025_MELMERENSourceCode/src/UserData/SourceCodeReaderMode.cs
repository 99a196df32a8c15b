/*
 * Lists five reading modes: everything, code, comments, descriptions, or descriptions with
 * content.
 */
namespace MELMEREN.SourceCode.UserData
{
	public enum SourceCodeReaderMode
	{
		ReadAll = 0,
		ReadOnlyCode = 1,
		ReadOnlyComment = 2,
		ReadOnlyDescription = 3,
		ReadDescriptionWithContent = 4,
	}
}
