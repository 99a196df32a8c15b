using System;
using System.Collections.Generic;

namespace MELMEREN
{
	internal sealed partial class FastArray<T>
	{
		/// <summary>
		///  Searches this array for the specified value.
		/// </summary>
		/// <param name="value">
		///  The value to be found; elements are compared with the default equality comparer of T.
		/// </param>
		/// <returns>
		///  The index of the first occurrence of the value, or -1 when it is not in this array.
		/// </returns>
		public int IndexOf(T value)
		{
			// Only the used range 0..count-1 is searched; free slots may still hold old elements.
			return Array.IndexOf(data, value, 0, count);
		}

		/// <summary>
		///  Determines whether this array contains the specified value.
		/// </summary>
		public bool Contains(T value)
		{
			return IndexOf(value) >= 0;
		}
	}
}
