namespace MELMEREN.SourceCode {
	/// <summary>
	/// A collection of <code>IFixedFormalParameter</code> items.
	/// </summary>
	public interface IFixedFormalParameterCollection : IChangeReportingCollection {
		/// <summary>
		/// Appends a value at the end of the collection.
		/// </summary>
		/// <param name="value">The value to append.</param>
		/// <returns>The position where the value has been inserted.</returns>
		int Add(IFixedFormalParameter value);

		/// <summary>
		/// Removes a value from the collection.
		/// </summary>
		/// <param name="value">The value to remove.</param>
		void Remove(IFixedFormalParameter value);

		/// <summary>
		/// Inserts a value at a specific position into the collection.
		/// </summary>
		/// <param name="index">The position where to insert the <code>value</code>.</param>
		/// <param name="value">The value to insert.</param>
		void Insert(int index, IFixedFormalParameter value);

		/// <summary>
		/// Checks whether the collection contains a specific value.
		/// </summary>
		/// <param name="value">The value to look for.</param>
		/// <returns>true when <code>value</code> is contained in the collection.</returns>
		bool Contains(IFixedFormalParameter value);

		/// <summary>
		/// Copies the collection to an array of <code>IFixedFormalParameter</code> items.
		/// </summary>
		/// <param name="array">The array used to copy the collection.</param>
		/// <param name="index">The position in the target array.</param>
		void CopyTo(IFixedFormalParameter[] array, int index);

		/// <summary>
		/// Retrieves an item in the collection.
		/// </summary>
		IFixedFormalParameter this[int index] { get; }
	}
}
