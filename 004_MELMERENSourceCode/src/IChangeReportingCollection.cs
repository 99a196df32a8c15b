using System.Collections;

namespace MELMEREN.SourceCode
{
	/// <summary>
	/// Represents a collection, the changes of which can be reported.
	/// </summary>
	public interface IChangeReportingCollection : ICollection
	{
		/// <summary>
		/// Gets whether the collection is read only.
		/// </summary>
		bool IsReadOnly { get; }
		/// <summary>
		/// Adds an object to the end of the <see cref="IChangeReportingCollection"/>.
		/// </summary>
    int Add(IChangeNotifier value);

		/// <summary>
		/// Removes all objects from the <see cref="IChangeReportingCollection"/>.
		/// </summary>
		void Clear();
		/// <summary>
		/// Inserts an object to the <see cref="IChangeReportingCollection"/> at the specified index.
		/// </summary>
    void Insert(int index, IChangeNotifier value);

		/// <summary>
		/// Removes the first occurrence of a specific object from the
		/// <see cref="IChangeReportingCollection"/>.
		/// </summary>
    void Remove(IChangeNotifier value);
    /// <summary>
		/// Removes the object at the specified index of the <see cref="IChangeReportingCollection"/>.
		/// </summary>
		void RemoveAt(int index);

		/// <summary>
		/// Determines if an object is in the <see cref="IChangeReportingCollection"/>.
		/// </summary>
    bool Contains(IChangeNotifier value);
    /// <summary>
		/// Determines the first occurrence of an object within the <see cref="IChangeReportingCollection"/>
		/// </summary>
    int IndexOf(IChangeNotifier value);

    /// <summary>
    /// Retrieves the object at the specified index of the <see cref="IChangeReportingCollection"/>.
    /// </summary>
    IChangeNotifier GetAt(int index);

		/// <summary>
		/// Subscribe to be notified when an item is inserted.
		/// Do not forget to clear your event being unsubscribed.
		/// </summary>
		/// <remarks>Leaving dead references can impact performance.</remarks>
    event CollectionChangeHandler Inserted;
    /// <summary>
    /// Subscribe to be notified when an item is removed.
    /// </summary>
    /// <remarks>Leaving dead references can impact performance.</remarks>
    event CollectionChangeHandler Removed;
	}
}
