namespace MELMEREN.SourceCode {
	/// <summary>
	/// Represents a type declaration that supports the concept of a scope, in that a member can either belong to class
	/// or an object.
	/// </summary>
	public interface IHasMemberScope {
		/// <summary>
		/// Indiates whether a member is an instance member or a class member.
		/// </summary>
		IMemberScopeValue Scope { get; }
	}
}
