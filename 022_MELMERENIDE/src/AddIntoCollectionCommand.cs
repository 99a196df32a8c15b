using MELMEREN.SourceCode;

namespace MELMEREN.IDE
{
	/// <summary>
	/// Undoable insertion of an item into a collection at an index; reversing removes it again.
	/// </summary>
	public class AddIntoCollectionCommand : CommandManager.Command
	{
		private IChangeReportingCollection collection;
		private IChangeNotifier item;
		private int index;

		public AddIntoCollectionCommand(CommandManager commandManager, IChangeReportingCollection collection, IChangeNotifier item, int index) : base(commandManager)
		{
			if (collection == null)
				throw new System.ArgumentNullException("collection");

			this.collection = collection;
			this.item = item;
			this.index = index;
		}

		public override string Name
		{
			get { return string.Empty; }
		}

		/// <summary>
		/// Gets the item the command inserts.
		/// </summary>
		public IChangeNotifier Item
		{
			get { return item; }
		}

		protected internal override void Perform()
		{
			collection.Insert(index, item);
		}

		protected internal override void Reverse()
		{
			collection.Remove(item);
		}
	}
}
