namespace MELMEREN.SourceCode {
	/// <summary>
	/// A formal parameter passed by value with no modifier, as the operands of an operator.
	/// </summary>
	public interface ISimpleFormalParameter : IFormalParameter {
	}
}
