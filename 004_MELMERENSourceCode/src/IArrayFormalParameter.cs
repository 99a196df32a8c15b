namespace MELMEREN.SourceCode {
	/// <summary>
	/// The trailing parameter array of a parameter list (params in C#, ParamArray in Visual Basic).
	/// </summary>
	public interface IArrayFormalParameter : IFormalParameter {
	}
}
