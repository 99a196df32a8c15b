namespace MELMEREN.SourceCode {
	/// <summary>
	/// A named namespace declared inside another namespace (the root namespace has no name).
	/// </summary>
	public interface INestedNamespace : INamespace, IHasName {
	}
}
