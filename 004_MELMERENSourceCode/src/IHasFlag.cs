namespace MELMEREN.SourceCode {
	/// <summary>
	/// A class that provides a generalized query path for filtering code objects.
	/// </summary>
	public interface IHasFlag {
		/// <summary>
		/// Sets or resets the parsing flags in a object.
		/// </summary>
		/// <param name="flag">The flag to set or reset</param>
		/// <param name="set">True if to set, false to reset.</param>
		void SetFlag(object flag, bool set);

		/// <summary>
		/// Gets whether the flag of a node is set or not. This method optionally
		/// gets the property of the relevant structures.
		/// </summary>
		/// <param name="flag">The flag to query for set or not.</param>
		/// <param name="searchParent">True if the parent node structure also to be
		/// queried.</param>
		/// <returns>True of the flag is currently set, else false.</returns>
		bool IsFlagSet(object flag, bool searchParent);
	}
}
