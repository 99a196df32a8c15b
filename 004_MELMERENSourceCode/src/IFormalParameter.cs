namespace MELMEREN.SourceCode {
	/// <summary>
	/// A formal parameter of a method, indexer, delegate or operator: its name, type and attributes.
	/// </summary>
	public interface IFormalParameter : ICodeObject, IHasAttributes, IChangeNotifier, IHasReadOnly, IHasName, IHasType {
	}
}
