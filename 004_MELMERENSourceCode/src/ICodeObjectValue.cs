namespace MELMEREN.SourceCode
{
	/// <summary>
	/// Represents a value that refers to a code object.
	/// </summary>
	public interface ICodeObjectValue : IGeneralValue
	{
		/// <summary>
		/// Gets the code object.
		/// </summary>
		ICodeObject Parent { get; }
	}
}
