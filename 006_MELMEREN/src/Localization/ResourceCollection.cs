/*
 * A list of Resource objects kept in step with a name-to-resource Hashtable through
 * CollectionBase's insert, remove, set and clear hooks. Adding a resource claims ownership by
 * setting its owner link, and a resource already owned elsewhere is rejected. When two resources
 * share a name, the list holds both but the table keeps only the first, since the duplicate-key
 * error is swallowed.
 */
using System;
using System.Collections;

namespace MELMEREN.Localization;

public class ResourceCollection : CollectionBase
{
	private Hashtable table = new Hashtable();

	public bool ContainsResource(string name)
	{
		return table.ContainsKey(name);
	}

	/// <summary>
	/// Sorts by name and returns true when any slot now holds a different object than before,
	/// compared by reference.
	/// </summary>
	public bool Sort()
	{
		ArrayList arrayList = (ArrayList)InnerList.Clone();
		InnerList.Sort(new ResourceNameComparer());
		ArrayList innerList = InnerList;
		if (arrayList.Count != innerList.Count)
		{
			return true;
		}
		int i = 0;
		for (int count = arrayList.Count; i < count; i++)
		{
			if (!object.ReferenceEquals(arrayList[i], innerList[i]))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Rebuilds the table from the list when it is null; an unknown name returns null.
	/// </summary>
	public Resource GetResource(string name)
	{
		if (table == null)
		{
			table = new Hashtable();
			foreach (Resource inner in List)
			{
				table[inner.Name] = inner;
			}
		}
		return (Resource)table[name];
	}

	public bool IsSynchronized
	{
		get
		{
			return false;
		}
	}

	public object SyncRoot => List.SyncRoot;

	/// <summary>
	/// Clears the owner links first, so the removed resources can be added to another collection.
	/// </summary>
	protected override void OnClear()
	{
		foreach (Resource item in this)
		{
			RemoveFromHashtable(item);
		}
		base.OnClear();
	}

	protected override void OnInsert(int index, object value)
	{
		base.OnInsert(index, value);
		AddToHashtable(value);
	}

	protected override void OnRemove(int index, object value)
	{
		base.OnRemove(index, value);
		RemoveFromHashtable(value);
	}

	protected override void OnSet(int index, object oldValue, object newValue)
	{
		base.OnSet(index, oldValue, newValue);
		RemoveFromHashtable(oldValue);
		AddToHashtable(newValue);
	}

	/// <summary>
	/// Removes the key only when it maps to this very object, so dropping a duplicate keeps the
	/// original's lookup.
	/// </summary>
	internal void RemoveFromHashtable(object value)
	{
		Resource resource = (Resource)value;
		resource.resources = null;
		if (table != null && object.ReferenceEquals(table[resource.Name], resource))
		{
			table.Remove(resource.Name);
		}
	}

	internal void AddToHashtable(object value)
	{
		Resource resource = (Resource)value;
		if (resource.resources != null)
		{
			throw new ArgumentException("Value cannot be in another ResourceCollection.");
		}
		resource.resources = this;
		try
		{
			if (table != null)
			{
				table.Add(resource.Name, resource);
			}
		}
		catch
		{
		}
	}

	public int Add(object value)
	{
		int result;
		lock (List.SyncRoot)
		{
			result = List.Add(value);
		}
		return result;
	}

	public bool Contains(object value)
	{
		return List.Contains(value);
	}

	public int IndexOf(object value)
	{
		return List.IndexOf(value);
	}

	public Resource[] ToArray()
	{
		return (Resource[])InnerList.ToArray(typeof(Resource));
	}

	public void Insert(int index, object value)
	{
		lock (List.SyncRoot)
		{
			List.Insert(index, value);
		}
	}

	public void Remove(object value)
	{
		lock (SyncRoot)
		{
			List.Remove(value);
		}
	}

	public bool IsFixedSize => false;

	public bool IsReadOnly => false;

	public object this[int index]
	{
		get
		{
			return List[index];
		}
		set
		{
			lock (SyncRoot)
			{
				List[index] = value;
			}
		}
	}

	/// <summary>
	/// Anything that is not a Resource is refused before any insert or set hook runs.
	/// </summary>
	protected override void OnValidate(object value)
	{
		if (!(value is Resource))
		{
			throw new ArgumentException("Value have to be Reference.");
		}
		base.OnValidate(value);
	}
}
