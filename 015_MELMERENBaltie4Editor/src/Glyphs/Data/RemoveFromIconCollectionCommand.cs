using System;

using MELMEREN.Baltie4.IconCode;
using MELMEREN.IDE;
using static MELMEREN.IDE.CommandManager;
using static MELMEREN.SourceCode.UserData.DataObject;

namespace MELMEREN.Baltie4.Editor.Glyphs.Data
{
	/// <summary>
	/// Undoable removal of an icon command from an icon collection; reversing puts it back after
	/// the command that stood before it.
	/// </summary>
	public class RemoveFromIconCollectionCommand : Command
	{
		string name;

		IconCollection collection;
		IconCommand item;

		IconCommand prevItem;

		/// <summary>
		/// Made while the item is still in the collection, so its predecessor is known.
		/// </summary>
		public RemoveFromIconCollectionCommand(CommandManager commandManager, string name, IconCollection collection, IconCommand item) : base(commandManager)
		{
			if (collection == null)
				throw new ArgumentNullException("collection");
			if (item == null)
				throw new ArgumentNullException("item");

			this.name = name;
			this.collection = collection;
			this.item = item;
			this.prevItem = FindPrevious();
		}

		private IconCommand FindPrevious()
		{
			int index = collection.IndexOf(item);
			return index > 0 ? (IconCommand)collection.GetAt(index - 1) : null;
		}

		public override string Name
		{
			get
			{
				return name;
			}
		}

		protected internal override void Perform()
		{
			prevItem = FindPrevious();
			collection.Remove(item);
		}

		protected internal override void Reverse()
		{
			collection.InsertAfter(prevItem, item);
		}
	}
}
