namespace MELMEREN.SourceCode {
	/// <summary>
	/// Passing mode of a parameter: by value, by reference or as output.
	/// </summary>
	public enum ParameterAccess {
		In,
		Ref,
		Out,

		// Names other versions of the code use for the same passing modes.
		[System.ComponentModel.Browsable(false)]
		None = In,
		[System.ComponentModel.Browsable(false)]
		InOut = Ref
	}
	public interface IParameterAccessValue : IGeneralValue, IChangeNotifier, IHasReadOnly {
		ParameterAccess Value { get; set; }
	}
}
