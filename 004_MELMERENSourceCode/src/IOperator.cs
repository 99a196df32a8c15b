namespace MELMEREN.SourceCode {
	/// <summary>
	/// An operator declaration: a symbol operator or a conversion operator.
	/// </summary>
	public interface IOperator : IProperTypeMember, IHasMemberAccess, IHasType, IHasCode {
	}
}
