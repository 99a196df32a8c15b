namespace MELMEREN.SourceCode {
	/// <summary>
	/// An object that carries a code value.
	/// </summary>
	public interface IHasCode {
		ICodeValue Code { get; }
	}
}
