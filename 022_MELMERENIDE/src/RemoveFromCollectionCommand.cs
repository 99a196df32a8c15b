using MELMEREN.SourceCode;

namespace MELMEREN.IDE
{
	/// <summary>
	/// Undoable removal of an item from a collection; reversing puts it back where it stood.
	/// </summary>
	public class RemoveFromCollectionCommand : CommandManager.Command
	{
		private IChangeReportingCollection collection;
		private IChangeNotifier item;
		private int index;

		public RemoveFromCollectionCommand(CommandManager commandManager, IChangeReportingCollection collection, IChangeNotifier item) : base(commandManager)
		{
			if (collection == null)
				throw new System.ArgumentNullException("collection");

			this.collection = collection;
			this.item = item;
			this.index = collection.IndexOf(item);
		}

		public override string Name
		{
			get { return string.Empty; }
		}

		/// <summary>
		/// Gets the item the command removes.
		/// </summary>
		public IChangeNotifier Item
		{
			get { return item; }
		}

		protected internal override void Perform()
		{
			index = collection.IndexOf(item);
			collection.Remove(item);
		}

		protected internal override void Reverse()
		{
			collection.Insert(index, item);
		}
	}
}
