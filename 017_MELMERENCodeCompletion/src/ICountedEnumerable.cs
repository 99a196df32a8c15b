/*
 * An enumerable that also reports its element count up front.
 */
using System.Collections.Generic;

namespace MELMEREN.CodeCompletion
{
	public interface ICountedEnumerable<T> : IEnumerable<T>
	{
		int Count
		{
			get;
		}
	}
}
