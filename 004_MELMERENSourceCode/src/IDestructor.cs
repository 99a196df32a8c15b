namespace MELMEREN.SourceCode {
	/// <summary>
	/// A destructor (finalizer) declaration.
	/// </summary>
	public interface IDestructor : IProperTypeMember, IHasMemberAccess, IHasCode {
	}
}
