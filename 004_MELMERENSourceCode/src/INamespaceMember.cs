namespace MELMEREN.SourceCode {
	/// <summary>
	/// An object declared at namespace level or below it: a namespace, a type declaration or a
	/// type member.
	/// </summary>
	public interface INamespaceMember : ICodeObject, IHasAttributes, IChangeNotifier, IHasReadOnly, IHasMemorizer {
	}
}
