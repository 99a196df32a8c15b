namespace MELMEREN.SourceCode
{
	/// <summary>
	/// Represents a conversion operator declaration.
	/// </summary>
	public interface ICastOperator : IOperator, IHasType, IHasCode
	{
		/// <summary>
		/// Gets whether the conversion is implicit.
		/// </summary>
		IBooleanValue Implicit { get; }

		/// <summary>
		/// Gets the parameter holding the value to convert.
		/// </summary>
		ISimpleFormalParameter SourceParameter { get; }
	}
}
