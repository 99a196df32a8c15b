namespace MELMEREN.SourceCode
{
	/// <summary>
	/// Represents a field declaration.
	/// </summary>
	public interface IField : IProperTypeMember, IHasFieldModifier, IHasType, IHasName, IHasMemberAccess
	{
		/// <summary>
		/// Gets the initialization expression for the field.
		/// </summary>
		IStringValue InitialExpression { get; }
	}
}
