using System;

namespace MELMEREN.Baltie4.Editor.Glyphs.Data
{
	/// <summary>
	/// Provides data for the change events of collections.
	/// </summary>
	public class CollectionChangeEventArgs : System.EventArgs
	{
		/// <summary>
		/// The row or object that was inserted or removed; it may be null, as when AddClonedEvents
		/// raises Inserted.
		/// </summary>
		private readonly object changedObject;

		public object ChangedObject
		{
			get
			{
				return changedObject;
			}
		}

		public CollectionChangeEventArgs(object changedObject)
		{
			this.changedObject = changedObject;
		}
	}
}
