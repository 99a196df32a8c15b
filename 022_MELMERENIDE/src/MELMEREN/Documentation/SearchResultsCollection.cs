using System;
using System.Collections;
using MELMEREN.SourceCode;

namespace MELMEREN.Documentation
{
	/// <summary>
	/// A collection of <see cref="ICodeObject"/> instances.
	/// </summary>
	public class SearchResultsCollection : ReadOnlyCollectionBase
	{
		/// <summary>
		/// Creates a new <see cref="SearchResultsCollection"/> inclass.
		/// </summary>
		public SearchResultsCollection()
		{
		}

		/// <summary>
		/// Gets a <see cref="ICodeObject"/> instance at
		/// the index <paramref name="index"/>
		/// </summary>
		public ICodeObject this[int index] {
			get {
				return (ICodeObject)InnerList[index];
			}
		}

		internal void Add(ICodeObject codeObject)
		{
			// Duplicates are skipped. Contains uses Equals and is linear, so AddRange costs
			// O(n·m).
			if (!InnerList.Contains(codeObject))
				InnerList.Add(codeObject);
		}

		internal void AddRange(System.Collections.ArrayList codeObjectList)
		{
			// Each element is cast, so a non-ICodeObject entry throws InvalidCastException.
			foreach (ICodeObject codeObject in codeObjectList)
				Add(codeObject);
		}
	}
}
