#region Using Directives

using System;
using System.Collections;

#endregion Using Directives

namespace MELMEREN.ObjectBrowser.Services
{
  /// <summary>
  /// Manages a collection of <see cref="XmlInfoItem"/>s.
  /// </summary>
  internal class XmlInfoItemCollection: IEnumerable
  {
    /// <summary>
    /// The items of the collection.
    /// </summary>
    protected ArrayList _items;

    /// <summary>
    /// Ctor. <see cref="XmlInfoItemCollection"/>.
    /// </summary>
    public XmlInfoItemCollection()
    {
      // Starts at capacity zero, so an empty collection allocates no slots.
      _items = new ArrayList(0);
    }

    /// <summary>
    /// Adds an item to the collection.
    /// </summary>
    /// <param name="item">An <see cref="XmlInfoItem"/> to be added.</param>
    internal void Add(XmlInfoItem item)
    {
      // Contains uses Equals on each stored item, so a duplicate check costs one scan of the list,
      // and adding an existing item throws rather than storing it twice.
      if(_items.Contains(item) == true)
        throw new ArgumentException("Item already exists in collection.");
      else
        _items.Add(item);
    }

    /// <summary>
    /// Removes an item from the collection.
    /// </summary>
    /// <param name="item">The <see cref="XmlInfoItem"/> to be removed.</param>
    internal void Remove(XmlInfoItem item)
    {
      // Removing an item that is not present does nothing and does not throw.
      _items.Remove(item);
    }

    /// <summary>
    /// Clears the collection.
    /// </summary>
    internal void Clear()
    {
      _items.Clear();
    }

    /// <summary>
    /// Fulfills the <see cref="IEnumerable"/> interface.
    /// </summary>
    /// <returns>An <see cref="IEnumerator"/> of this collection.</returns>
    public IEnumerator GetEnumerator()
    {
      // The enumerator is invalidated by any Add, Remove or Clear made while it is in use.
      return _items.GetEnumerator();
    }
  }
}
