namespace MELMEREN.SourceCode {
	/// <summary>
	/// Passing mode of a parameter: by value, by reference or as output.
	/// </summary>
	public enum ParameterAccess {
		In,
		Ref,
		Out
	}
	public interface IParameterAccessValue : IGeneralValue, IChangeNotifier, IHasReadOnly {
		ParameterAccess Value { get; set; }
	}
}
