using System;

namespace MELMEREN.SourceCode 
{
	/// <summary>
	/// Contains event data for notifications when an object in a managed 
	/// collection has changed.
	/// </summary>
	public class CollectionChangeArgs: ChangeEventArgs
	{
		/// <summary>
		/// Each reportable change in a collection is represented by on of
		/// the following values
		/// </summary>
		public enum ChangeOperation  
		{
			/// <summary>
			/// Only these two operations are defined, so a replace or a clear has to be reported as
			/// Remove and Insert events.
			/// </summary>
			Insert,
			Remove,

			// Names other versions of the code use for the same operations.
			Added = Insert,
			Removed = Remove
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="changedObject">The changed object</param>
		/// <param name="changedCollection">The changed collection</param>
		/// <param name="operation">The ChangeOperation</param>
		/// <param name="item">Object that was changed</param>
		/// <param name="index">Index of the object inside the collection</param>
		public CollectionChangeArgs(
			IChangeNotifier changedObject, 
			IChangeReportingCollection changedCollection, 
			ChangeOperation operation, 
			object item, 
			int index): base (changedObject)
		{
			this.changedCollection = changedCollection;
			this.operation  = operation;
			this.item       = item;
			// The index is stored unchecked. Its meaning, before or after the change, is up to
			// whoever raises the event.
			this.index      = index;
		}

		/// <summary>
		/// Returns the changed collection
		/// </summary>
		public IChangeReportingCollection ChangedCollection 
		{
			get 
			{
				return changedCollection;
			}
		}

		/// <summary>
		/// Returns the ChangeOperation under which the argument was changed
		/// </summary>
		public ChangeOperation Operation 
		{
			get 
			{
				return operation;
			}
		}

		/// <summary>
		/// Returns the changed item
		/// </summary>
		public object Item 
		{
			get 
			{
				return item;
			}
		}

		/// <summary>
		/// Returns the index of the changed item
		/// </summary>
		public int Index 
		{
			get 
			{
				return index;
			}
		}

		private IChangeReportingCollection changedCollection;
		private ChangeOperation    operation;
		private object             item;
		private int                index;
	}
}
