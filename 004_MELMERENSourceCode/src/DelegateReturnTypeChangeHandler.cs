namespace MELMEREN.SourceCode
{
	/// <summary>
	/// Represents a method that handles event <see cref="IDelegate.ReturnTypeChanged"/>
	/// of all <see cref="IDelegate"/> instances.
	/// </summary>
	public delegate void DelegateReturnTypeChangeHandler(object sender, DelegateReturnTypeChangeArgs e);
}
