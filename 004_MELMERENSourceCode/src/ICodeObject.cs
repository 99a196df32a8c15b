namespace MELMEREN.SourceCode
{
	/// <summary>
	/// Represents an object of the code model.
	/// </summary>
	public interface ICodeObject : IHasAttributes, IChangeNotifier, IHasReadOnly, IHasMemorizer
	{
		/// <summary>
		/// Gets the parent of the object.
		/// </summary>
		ICodeObject Parent { get; }

		/// <summary>
		/// When the parent of the object is changed.
		/// </summary>
		event ChangeEventHandler ParentChanged;
	}
}
