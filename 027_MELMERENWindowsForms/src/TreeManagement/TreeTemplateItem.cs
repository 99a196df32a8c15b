using System;
using System.Collections;

namespace MELMEREN.Windows.Forms.TreeManagement
{
	/// <summary>
	/// Abstract template for data node items.
	/// </summary>
	/// <remarks>
	/// Inheritance of this class is not encouraged.
	/// </remarks>
	public abstract class TreeTemplateItem
	{
		/// <summary>
		/// Raised whenever visible attribute is changed.
		/// </summary>
		public event EventHandler VisibleChanged;
		
		/// <summary>
		/// Visible attribute of this item template.
		/// </summary>
		public bool Visible
		{
			get
			{
				return visible;
			}
			set
			{
				// Setting the same value again raises no event.
				if (value != visible)
				{
					visible = value;
					FireVisibleChanged(EventArgs.Empty);
				}
			}
		}

		private void FireVisibleChanged(EventArgs e)
		{
			// Copying the delegate first avoids a null call if the last handler unsubscribes
			// between the test and the call.
			EventHandler invocationList = VisibleChanged;
			if (invocationList != null)
			{
				invocationList(this, e);
			}
		}

		/// <summary>
		/// True if item should be shown.
		/// </summary>
		private bool visible = true;

		/// <summary>
		/// An empty array of items.
		/// </summary>
		public static readonly TreeTemplateItem[] EmptyArray = new TreeTemplateItem[0];
	}

	/// <summary>
	/// Set of template items.
	/// </summary>
	public class TreeTemplateItemSet : TreeTemplateItem, IEnumerable
	{
		/// <summary>
		/// Raised whenever item is added into this set.
		/// </summary>
		public event TreeTemplateItemSetChangeEventHandler Added;

		/// <summary>
		/// Raised whenever item is removed from this set.
		/// </summary>
		public event TreeTemplateItemSetChangeEventHandler Removed;

		/// <summary>
		/// Constructor.
		/// </summary>
		public TreeTemplateItemSet() {}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="items">Items to be added initially.</param>
		public TreeTemplateItemSet(params TreeTemplateItem[] items) : this()
		{
			// A null array, as from a call with an explicit null, yields an empty set rather than
			// an error.
			if (items != null)
			{
				AddRange(items);
			}
		}

		/// <summary>
		/// Returns count of unique sub-items in this container.
		/// </summary>
		public int Count
		{
			get
			{
				// The table is created lazily on the first Add, so an empty set allocates nothing.
				if (storage == null)
				{
					return 0;
				}
				else
				{
					return storage.Count;
				}
			}
		}

		/// <summary>
		/// Adds specified item to this container.
		/// </summary>
		/// <param name="item">Item to be added.</param>
		public void Add(TreeTemplateItem item)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}
			
			if (storage == null)
			{
				storage = new Hashtable();
				// The first insertion of an item creates a counter of 1 and raises Added; later
				// insertions only increase the counter. Adding A twice then removing it once
				// leaves A present with multiplicity 1.
				storage.Add(item, new RedundancyCounter());
				FireAdded(item);
			}
			else
			{
				RedundancyCounter counter = (RedundancyCounter)storage[item];
				if (counter == null)
				{
					storage.Add(item, new RedundancyCounter());
					FireAdded(item);
				}
				else
				{
					counter.Value++;
				}
			}
		}

		/// <summary>
		/// Adds specified items to this container.
		/// </summary>
		/// <param name="items">Items to be added.</param>
		public void AddRange(params TreeTemplateItem[] items)
		{
			if (items == null)
			{
				throw new ArgumentNullException("items");
			}
			// All items are checked for null before any is added, so a bad array leaves the set
			// unchanged.
			if (Array.IndexOf(items, null) >= 0)
			{
				throw new ArgumentException("Item not set to an instance.", "items");
			}
			for (int i = 0, n = items.Length; i < n; i++)
			{
				Add(items[i]);
			}
		}
		
		//	INV:	item is not a null reference.
		/// <summary>
		/// Removes specified item from this container.
		/// </summary>
		/// <param name="item">Item to be removed.</param>
		public void Remove(TreeTemplateItem item)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}
			
			if (storage != null)
			{
				RedundancyCounter counter = (RedundancyCounter)storage[item];
				if (counter != null)
				{
					// Removed is raised only when the last insertion is taken away; removing an
					// absent item does nothing.
					if (--counter.Value == 0)
					{
						storage.Remove(item);
						FireRemoved(item);
					}
				}
			}
		}

		/// <summary>
		/// Tests whether item is contained in this container.
		/// </summary>
		/// <param name="item">Item to be tested.</param>
		/// <returns>Returns <c>True</c> if item is contained in this container, <c>False</c> otherwise.</returns>
		/// <remarks>
		/// This is just shortcut for "<see cref="MultiplicityOf"/>(<paramref name="item"/>) &gt; 0".
		/// </remarks>
		public bool Contains(TreeTemplateItem item)
		{
			// Throws on null, like MultiplicityOf.
			return MultiplicityOf(item) > 0;
		}
		
		/// <summary>
		/// Returns multiplicity of inserted item.
		/// </summary>
		/// <param name="item">Item to be tested.</param>
		/// <returns>Number of insertions of specified item.</returns>
		/// <remarks>
		/// If specified item is not contained in this container, 0 is returned.
		/// </remarks>
		public int MultiplicityOf(TreeTemplateItem item)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}
			
			if (storage != null)
			{
				RedundancyCounter counter = (RedundancyCounter)storage[item];
				if (counter != null)
				{
					return counter.Value;
				}
			}
			
			return 0;
		}

		/// <summary>
		/// Gets an enumerator over all items in this container.
		/// </summary>
		/// <returns>Returns enumerator.</returns>
		public IEnumerator GetEnumerator()
		{
			if (storage == null)
			{
				// An empty set enumerates the shared empty array; each item appears once, whatever
				// its multiplicity, in hashtable order.
				return TreeTemplateItem.EmptyArray.GetEnumerator();
			}
			else
			{
				return storage.Keys.GetEnumerator();
			}
		}

		private void FireAdded(TreeTemplateItem item)
		{
			TreeTemplateItemSetChangeEventHandler invocationList = Added;
			if (invocationList != null)
			{
				invocationList(this, new TreeTemplateItemSetChangeEventArgs(item));
			}
		}

		private void FireRemoved(TreeTemplateItem item)
		{
			TreeTemplateItemSetChangeEventHandler invocationList = Removed;
			if (invocationList != null)
			{
				invocationList(this, new TreeTemplateItemSetChangeEventArgs(item));
			}
		}

		/// <summary>
		/// Items of this set mapped to their redundancy counters.
		/// </summary>
		private Hashtable storage;

		/// <summary>
		/// Redundancy counter.
		/// </summary>
		private sealed class RedundancyCounter
		{
			/// <summary>
			/// Counter attribute.
			/// </summary>
			public int Value = 1;
		}
	}

	/// <summary>
	/// Event data for set change (addition/removal) events for sets of <see cref="TreeTemplateItem"/> instances.
	/// </summary>
	public class TreeTemplateItemSetChangeEventArgs : EventArgs
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="item">Affected item.</param>
		public TreeTemplateItemSetChangeEventArgs(TreeTemplateItem item)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}
			
			this.item = item;
		}

		/// <summary>
		/// Instance of <see cref="TreeTemplateItem"/> which has been added into or removed from container.
		/// </summary>
		public TreeTemplateItem Item
		{
			get
			{
				return item;
			}
		}

		private readonly TreeTemplateItem item;
	}

}
