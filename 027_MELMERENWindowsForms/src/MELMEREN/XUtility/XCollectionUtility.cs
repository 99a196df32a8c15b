using System;
using System.Collections;

namespace MELMEREN.XUtility
{
	/// <summary>
	/// Helpers for untyped collections and arrays.
	/// </summary>
	public static class XCollectionUtility
	{
		/// <summary>
		/// Copies the elements of <paramref name="collection"/> into a new array of
		/// <paramref name="elementType"/>, in enumeration order.
		/// </summary>
		public static Array ToArray(ICollection collection, Type elementType)
		{
			if (collection == null)
				throw new ArgumentNullException("collection");
			if (elementType == null)
				throw new ArgumentNullException("elementType");
			Array result = Array.CreateInstance(elementType, collection.Count);
			int index = 0;
			// Enumerated rather than CopyTo, which some collections of the library do not
			// support for typed arrays.
			foreach (object item in collection)
			{
				result.SetValue(item, index++);
			}
			return result;
		}

		/// <summary>
		/// Returns a new array of <paramref name="elementType"/> holding the elements of
		/// <paramref name="array"/> with <paramref name="elements"/> inserted at
		/// <paramref name="index"/>. A null <paramref name="array"/> counts as empty.
		/// </summary>
		public static Array InsertElements(Type elementType, Array array, int index, params object[] elements)
		{
			if (elementType == null)
				throw new ArgumentNullException("elementType");
			int length = array == null ? 0 : array.Length;
			if (index < 0 || index > length)
				throw new ArgumentOutOfRangeException("index", index, string.Empty);
			if (elements == null)
				elements = new object[0];

			Array result = Array.CreateInstance(elementType, length + elements.Length);
			if (array != null)
			{
				Array.Copy(array, 0, result, 0, index);
				Array.Copy(array, index, result, index + elements.Length, length - index);
			}
			for (int i = 0; i < elements.Length; i++)
			{
				result.SetValue(elements[i], index + i);
			}
			return result;
		}
	}
}
