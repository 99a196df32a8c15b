using System;
using System.Collections;

using MELMEREN.CodeCompletion;

namespace MELMEREN.SourceCode
{
	/// <summary>
	/// Represents a collection of attributes.
	/// </summary>
	[CLSCompliant(false)]
	public interface IAttributeCollection : IChangeReportingCollection
	{
		/// <summary>
		/// Adds an attribute to the collection.
		/// </summary>
		int Add(IAttribute value);
		/// <summary>
		/// Removes an attribute from the collection.
		/// </summary>
		void Remove(IAttribute value);
		/// <summary>
		/// Gets whether an attribute is part of the collection.
		/// </summary>
		bool Contains(IAttribute value);
		/// <summary>
		/// Copies the collection of attributes into a single-dimension array.
		/// </summary>
		void CopyTo(IAttribute[] array, int index);
		/// <summary>
		/// Gets whether an attribute of the specified type name is defined.
		/// </summary>
		bool IsDefined(GeneralName name);
		/// <summary>
		/// Gets all attributes of the specified type name.
		/// </summary>
		IAttribute[] GetAttributes(GeneralName typeName);
		/// <summary>
		/// Gets the attribute of the collection at the specified index.
		/// </summary>
		IAttribute this[int index] { get; }
		/// <summary>
		/// Enumerates the attributes of the specified type name.
		/// </summary>
		IEnumerable FilterAttributes(GeneralName typeName);
	}
}
