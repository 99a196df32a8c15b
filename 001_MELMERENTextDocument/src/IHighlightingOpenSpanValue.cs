namespace MELMEREN.TextDocument
{
	/// <summary>
	/// The state a highlighting provider leaves open at the end of a line (an unterminated comment,
	/// string or tag), handed back to it as the entering state of the following line.
	/// </summary>
	/// <remarks>
	/// Providers compare the values by reference only; <see cref="DefaultOpenSpanValue"/> gives them a name.
	/// </remarks>
	public interface IHighlightingOpenSpanValue
	{
	}
}
