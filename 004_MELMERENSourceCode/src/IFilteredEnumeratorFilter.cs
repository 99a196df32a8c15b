namespace MELMEREN.SourceCode
{
	/// <summary>
	/// Represents a class capable of filtering values for a
	/// <see cref="IFilteredEnumerator"/> enumerator.
	/// </summary>
	public interface IFilteredEnumeratorFilter
	{
		/// <summary>
		/// Determines whether the speciefied <paramref name="value">value</paramref>
		/// has to be filtered.
		/// </summary>
		bool IsFiltered(object value);
	}
}
