namespace MELMEREN.SourceCode {
	/// <summary>
	/// Basic interface for objects that can be read-only
	/// </summary>
	public interface IHasReadOnly {
		/// <summary>
		/// Gets the readonly-state of the object
		/// </summary>
		bool IsReadOnly { get; }
	}
}
