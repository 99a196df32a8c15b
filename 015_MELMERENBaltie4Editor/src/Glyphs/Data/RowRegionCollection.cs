using System;
using System.Collections;

namespace MELMEREN.Baltie4.Editor.Glyphs.Data
{
	/// <summary>
	/// The child regions of a <see cref="RowRegion"/>, in row order. A region put in gets the owner
	/// as its parent; a region taken out loses it, while it still knows its place among the
	/// children.
	/// </summary>
	public class RowRegionCollection : IEnumerable
	{
		private readonly RowRegion owner;
		private readonly ArrayList list = new ArrayList();

		public RowRegionCollection(RowRegion owner)
		{
			this.owner = owner;
		}

		public RowRegion this[int index]
		{
			get { return (RowRegion)list[index]; }
		}

		public int Count
		{
			get { return list.Count; }
		}

		public int IndexOf(RowRegion region)
		{
			return list.IndexOf(region);
		}

		public void Add(RowRegion region)
		{
			Insert(list.Count, region);
		}

		public void Insert(int index, RowRegion region)
		{
			if (region == null)
				throw new ArgumentNullException("region");
			list.Insert(index, region);
			region.AssignParentRegion(owner);
		}

		public void Remove(RowRegion region)
		{
			if (region == null)
				throw new ArgumentNullException("region");
			if (!list.Contains(region))
				return;
			region.AssignParentRegion(null);
			list.Remove(region);
		}

		public void Clear()
		{
			foreach (RowRegion region in list.ToArray())
				Remove(region);
		}

		public IEnumerator GetEnumerator()
		{
			return list.GetEnumerator();
		}
	}
}
