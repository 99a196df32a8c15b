namespace MELMEREN.SourceCode {
	/// <summary>
	/// Basic interface for objects that might have a Memorizer
	/// </summary>
	public interface IHasMemorizer {
		/// <summary>
		/// Gets the Memorizer
		/// </summary>
		Memorizer Memorizer { get; }
	}
}
