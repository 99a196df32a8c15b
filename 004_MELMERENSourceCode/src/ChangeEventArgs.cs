using System;

namespace MELMEREN.SourceCode 
{
	/// <summary>
	/// Contains event data for notifications when an object has changed.
	/// </summary>
	[Serializable]
	public class ChangeEventArgs: EventArgs
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="changedObject">Object that was changed</param>
		public ChangeEventArgs(IChangeNotifier changedObject) 
		{
			// Null is stored as given; nothing here checks it.
			this.changedObject  = changedObject;
		}

		/// <summary>
		/// Returns the changed object
		/// </summary>
		public IChangeNotifier ChangedObject 
		{
			get 
			{
				return changedObject;
			}
		}

		private IChangeNotifier changedObject;
	}
}
