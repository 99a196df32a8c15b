namespace MELMEREN.CodeCompletion
{
	/// <summary>
	/// Default None means no class or struct constraint.
	/// </summary>
	public enum TypeConstraint
	{
		None,
		Reference,
		Value,

		// Names other versions of the code use for the same constraints.
		Class = Reference,
		Structure = Value,
		Struct = Value
	}
}
