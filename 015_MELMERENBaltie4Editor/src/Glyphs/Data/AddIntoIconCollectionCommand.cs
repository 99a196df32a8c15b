/*
 * An undoable command that inserts one or more icon commands into an IconCollection as one
 * contiguous run. Perform places the first item after the stored predecessor and chains each later
 * item after the one before it, so the array order is kept. Reverse removes every item again.
 * Construction only captures the target, items and predecessor; the collection changes only when
 * the CommandManager calls Perform or Reverse.
 */
using System;

using MELMEREN.Baltie4.IconCode;
using MELMEREN.IDE;
using static MELMEREN.IDE.CommandManager;
using static MELMEREN.SourceCode.UserData.DataObject;

namespace MELMEREN.Baltie4.Editor.Glyphs.Data
{
	public class AddIntoIconCollectionCommand : Command
	{
		int count;
		string name;

		IconCollection collection;
		IconCommand[] item;

		IconCommand prevItem;

		/// <summary>
		/// The predecessor defaults to the collection's LastCommand at construction time, so the
		/// items are appended after what was last then, even if the collection grows before Perform
		/// runs.
		/// </summary>
		public AddIntoIconCollectionCommand(CommandManager commandManager, string name, IconCollection collection, IconCommand item) : this(commandManager, name, collection, item, collection.LastCommand)
		{
		}

		public AddIntoIconCollectionCommand(CommandManager commandManager, string name, IconCollection collection, IconCommand item, IconCommand prev) : this(commandManager, name, collection, new IconCommand[] { item }, prev)
		{
		}

		public AddIntoIconCollectionCommand(CommandManager commandManager, string name, IconCollection collection, IconCommand[] item) : this(commandManager, name, collection, item, collection.LastCommand)
		{
		}

		public AddIntoIconCollectionCommand(CommandManager commandManager, string name, IconCollection collection, IconCommand[] item, IconCommand prev) : base(commandManager)
		{
			if (item == null)
				throw new ArgumentNullException("item");
			if (collection == null)
				throw new ArgumentNullException("collection");
			if (item == null || item.Length == 0)
				throw new ArgumentNullException("item");

			this.name = name;
			this.collection = collection;
			this.item = item;
			count = item.Length;

			this.prevItem = prev;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);

			if (disposing)
			{
				collection = null;
				// Setting count to -1 makes the loops in Perform and Reverse run zero times after
				// disposal.
				count = -1;
				name = null;
				prevItem = null;
				item = null;
			}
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
			IconCommand last = prevItem;

			// Example: items [A, B] with prevItem P give P, A, B, because each insert moves the
			// anchor to the item just placed.
			for (int i = 0; i < count; i++)
			{
				collection.InsertAfter(last, item[i]);
				last = item[i];
			}
		}

		protected internal override void Reverse()
		{
			// Removal goes by item and not by position, so it does not depend on where the
			// predecessor now sits.
			for (int i = 0; i < count; i++)
			{
				collection.Remove(item[i]);
			}
		}

		public IconCollection Collection
		{
			get
			{
				return collection;
			}
		}

		public IconCommand PrevItem
		{
			get
			{
				return prevItem;
			}
		}

		public IconCommand[] Item
		{
			get
			{
				return item;
			}
		}
	}
}
