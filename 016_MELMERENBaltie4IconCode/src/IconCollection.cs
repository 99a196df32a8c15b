/*
 * Ordered collection of icon commands belonging to an IconCode owner, kept in an
 * IconCollectionStoreStrategy that inserts relative to existing commands. Every item is validated
 * as an IconCommand. Linking an item sets its back-reference to the owning IconCode, and unlinking
 * clears it. Inserts run the steps validate, OnInsert, store, then OnInsertComplete, and they undo
 * the store step if completion throws.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Design;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
  [Serializable]
  public class IconCollection : DataObject.DataObjectCollection
  {
    protected override void LinkAction(DataObject value)
    {
      // The base link runs first and the back-reference is set after it; UnlinkAction reverses
      // this, clearing the reference before the base unlink.
      base.LinkAction(value);
      ((IconCommand)value).SetIconCode((IconCode)this.Owner);
    }

    protected override void UnlinkAction(DataObject value)
    {
      ((IconCommand)value).SetIconCode(null);
      base.UnlinkAction(value);
    }

    public void InsertAfter(IconCommand after, IconCommand value)
    {
      this.OnValidate(value);
      // The index passed to the hooks is 0 because the real position comes from the after command,
      // not from a list index.
      this.OnInsert(0, value);
      ((IconCollectionStoreStrategy)this.InnerList).InsertAfter(after, value);

      try
      {
        this.OnInsertComplete(0, value);
      }
      catch(Exception)
      {
        // If the completion hook throws, the command is taken back out of the store so no
        // half-inserted item remains, and the exception is rethrown.
        this.InnerList.Remove(value);
        throw;
      }
    }

    public void InsertBefore(IconCommand before, IconCommand value)
    {
      this.OnValidate(value);
      // Same sequence as InsertAfter, but the store places the command before the given one.
      this.OnInsert(0, value);
      ((IconCollectionStoreStrategy)this.InnerList).InsertBefore(before, value);

      try
      {
        this.OnInsertComplete(0, value);
      }
      catch(Exception)
      {
        this.InnerList.Remove(value);
        throw;
      }
    }

    public IconCollection(DataObject owner)
      : base(owner)
    {
    }

    public override void Remove(IChangeNotifier value)
    {
      this.OnValidate(value);
      // Removal goes straight to the store and then raises OnRemoveComplete, again with index 0.
      this.InnerList.Remove(value);
      this.OnRemoveComplete(0, value);
    }

    public IconCommand[] ToArray()
    {
      // ArrayList.Adapter wraps the store, and ToArray copies it into a typed IconCommand array;
      // OnValidate keeps every element castable.
      return (IconCommand[])ArrayList.Adapter(this.InnerList).ToArray(typeof(IconCommand));
    }

    protected override IList InnerList
    {
      get
      {
        // Created on first access. The casts in the insert methods and in FirstCommand and
        // LastCommand rely on the store being this type.
        if(this.list == null)
          this.list = new IconCollectionStoreStrategy();

        return this.list;
      }
    }

    public override IChangeNotifier GetAt(int index)
    {
      return base.GetAt(index);
    }

    public int IndexOf(IChangeNotifier value)
    {
      return base.IndexOf(value);
    }

    protected override void OnValidate(object value)
    {
      // Anything that is not an IconCommand, null included, is rejected before base validation.
      if(!(value is IconCommand))
        throw new ArgumentOutOfRangeException("value", "Icon expected.");

      base.OnValidate(value);
    }

    public IconCommand FirstCommand
    {
      get
      {
        return ((IconCollectionStoreStrategy)this.InnerList).FirstCommand;
      }
    }

    public IconCommand LastCommand
    {
      get
      {
        return ((IconCollectionStoreStrategy)this.InnerList).LastCommand;
      }
    }

    public int Count
    {
      get
      {
        return this.InnerList.Count;
      }
    }

    public void AddRange(IconCommand[] iconCommands)
    {
      // Each command goes after the current last one, so [a, b] is appended as a then b, in array
      // order. A null array throws NullReferenceException at Length.
      for(int i = 0; i < iconCommands.Length; i++)
        this.InsertAfter(this.LastCommand, iconCommands[i]);
    }
  }
}
