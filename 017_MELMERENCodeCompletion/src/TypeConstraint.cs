namespace MELMEREN.CodeCompletion
{
	/// <summary>
	/// Default None means no class or struct constraint.
	/// </summary>
	public enum TypeConstraint
	{
		None,
		Reference,
		Value
	}
}
