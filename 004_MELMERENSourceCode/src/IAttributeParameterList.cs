namespace MELMEREN.SourceCode
{
	/// <summary>
	/// Represents the parameters passed to an attribute.
	/// </summary>
	public interface IAttributeParameterList
	{
		/// <summary>
		/// Gets the positional parameters.
		/// </summary>
		IPositionalParameterCollection PositionalParameters { get; }

		/// <summary>
		/// Gets the named parameters.
		/// </summary>
		INamedParameterCollection NamedParameters { get; }
	}
}
