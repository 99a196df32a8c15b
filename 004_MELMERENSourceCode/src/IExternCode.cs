namespace MELMEREN.SourceCode {
	/// <summary>
	/// The body of an extern member: the code is implemented outside, so none is generated.
	/// </summary>
	public interface IExternCode : ICode {
	}
}
