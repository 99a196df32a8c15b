namespace MELMEREN.SourceCode
{
	/// <summary>
	/// Represents a fixed formal parameter of a method.
	/// </summary>
	public interface IFixedFormalParameter : IFormalParameter
	{
		/// <summary>
		/// Gets the access value of the formal parameter.
		/// </summary>
		IParameterAccessValue Access {
			// Out and Ref become a keyword prefix; any other value adds nothing.
			get;
		}
	}
}
