namespace MELMEREN.SourceCode {
	/// <summary>
	/// A static (type) constructor declaration.
	/// </summary>
	public interface ITypeConstructor : IProperTypeMember, IHasMemberAccess, IHasCode {
	}
}
