using System;
using System.Collections;
using System.Collections.Generic;


namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// Gibt an wo die <see cref="IconCollection" /> die Kommandos aufbewahrt.
	/// </summary>
	public class IconCollectionStoreStrategy : IList
	{
		private IconCommand first;
		private IconCommand last;
		/// <summary>
		/// Bumped on every change so that open enumerators detect the modification.
		/// </summary>
		private int version;
		private int count;

		public IconCommand FirstCommand
		{
			get { return first; }
		}

		public IconCommand LastCommand
		{
			get { return last; }
		}

		/// <summary>
		/// Walks from the head, so this costs O(index). Returns null when index is negative or at
		/// least Count.
		/// </summary>
		private IconCommand GetAt(int index)
		{
			IconCommand current = first;
			int i = 0;
			while (current != null)
			{
				if (i == index)
				{
					return current;
				}
				current = current.FollowingCommand;
				i++;
			}
			return null;
		}

		#region IList Member
		/// <summary>
		/// Gets or returns the command on the requested position
		/// </summary>
		/// <value>The command on the indexed position</value>
		public object this[int index]
		{
			get { return GetAt(index); }
			// Replacing by index is not supported. Use Remove followed by Insert.
			set { throw new NotSupportedException(); }
		}

		/// <summary>
		/// Removes the command on the requested position
		/// </summary>
		/// <param name="index">Position from which the command should be removed.</param>
		public void RemoveAt(int index)
		{
			Remove(GetAt(index));
		}

		/// <summary>
		/// Inserts the command at the requested position
		/// </summary>
		/// <param name="index">The position where the command should be inserted</param>
		/// <param name="value">The command which should be inserted at the requested position</param>
		public void Insert(int index, object value)
		{
			// index == Count appends. An index beyond Count makes GetAt return null, which
			// InsertBefore treats as the head, so the command goes first.
			if (index == count)
			{
				Add(value);
			}
			else
			{
				this.InsertBefore(this.GetAt(index), value);
			}
		}

		/// <summary>
		/// Removes a command
		/// </summary>
		/// <param name="value">The command which should be removed</param>
		public void Remove(object value)
		{
			// The value must be a member of this list. Count is decremented whether or not it is.
			version++;
			count--;
			IconCommand aktueller = (IconCommand)value;
			if (aktueller.PreviosCommand != null)
			{
				aktueller.PreviosCommand.SetFollowingCommand(aktueller.FollowingCommand);
			}
			if (aktueller.FollowingCommand != null)
			{
				aktueller.FollowingCommand.SetPreviosCommand(aktueller.PreviosCommand);
			}
			if (aktueller == this.first)
			{
				this.first = aktueller.FollowingCommand;
			}
			if (aktueller == this.last)
			{
				this.last = aktueller.PreviosCommand;
			}
			// The removed command's own links are cleared so that it can be inserted into another
			// list.
			aktueller.SetPreviosCommand(null);
			aktueller.SetFollowingCommand(null);
		}

		/// <summary>
		/// Check whether a command is contained in the collection
		/// </summary>
		/// <param name="value">The command which should be checked</param>
		/// <returns>True if the command is contained in the collection otherwise false</returns>
		public bool Contains(object value)
		{
			return (IndexOf(value) != -1);
		}

		/// <summary>
		/// Clears the collection
		/// </summary>
		public void Clear()
		{
			version++;
			count = 0;
			IconCommand aktueller = first;
			while (aktueller != null)
			{
				aktueller.SetPreviosCommand(null);
				// The successor is read before its link is cleared, otherwise the walk would stop
				// after the first node.
				IconCommand naechster = aktueller.FollowingCommand;
				aktueller.SetFollowingCommand(null);
				aktueller = naechster;
			}
			this.first = null;
			this.last = null;
		}

		/// <summary>
		/// Returns the position of a specific command in the collection, or -1 if it is not contained
		/// </summary>
		public int IndexOf(object value)
		{
			IconCommand current = first;
			int i = 0;
			while (current != null)
			{
				if (current == value)
				{
					return i;
				}
				current = current.FollowingCommand;
				i++;
			}
			return -1;
		}

		/// <summary>
		/// Inserts a command before the requested one
		/// </summary>
		/// <param name="before">The command before which the new command should be inserted</param>
		/// <param name="value">The command which should be inserted before the specified one</param>
		public void InsertBefore(object before, object value)
		{
			IconCommand beforeCommand = (IconCommand)before;
			// A null target means insert at the head. On an empty list the command becomes both
			// first and last.
			if (beforeCommand == null)
			{
				beforeCommand = this.first;
			}
			IconCommand insertCommand = (IconCommand)value;
			insertCommand.SetFollowingCommand(beforeCommand);
			if (beforeCommand != null)
			{
				// The predecessor's forward link is updated before beforeCommand's back link is
				// overwritten, because the predecessor is reached through it.
				if (beforeCommand.PreviosCommand != null)
				{
					beforeCommand.PreviosCommand.SetFollowingCommand(insertCommand);
				}
				insertCommand.SetPreviosCommand(beforeCommand.PreviosCommand);
				beforeCommand.SetPreviosCommand(insertCommand);
				if (beforeCommand == this.first)
				{
					this.first = insertCommand;
				}
			}
			else
			{
				insertCommand.SetPreviosCommand(null);
				this.first = insertCommand;
				this.last = insertCommand;
			}
			count++;
			version++;
		}

		/// <summary>
		/// Inserts a command behind the requested one
		/// </summary>
		/// <param name="after">The command behind which the new command should be inserted</param>
		/// <param name="value">The command which should be inserted behind the specified one</param>
		public void InsertAfter(object after, object value)
		{
			// A null target inserts at the head, not at the tail.
			if (after == null)
			{
				this.InsertBefore(null, value);
			}
			else
			{
				IconCommand afterCommand = (IconCommand)after;
				IconCommand insertCommand = (IconCommand)value;
				insertCommand.SetPreviosCommand(afterCommand);
				if (afterCommand != null)
				{
					// The successor's back link is updated before afterCommand's forward link is
					// replaced.
					if (afterCommand.FollowingCommand != null)
					{
						afterCommand.FollowingCommand.SetPreviosCommand(insertCommand);
					}
					insertCommand.SetFollowingCommand(afterCommand.FollowingCommand);
					afterCommand.SetFollowingCommand(insertCommand);
					if (afterCommand == this.last)
					{
						this.last = insertCommand;
					}
				}
				else
				{
					this.last = insertCommand;
					this.first = insertCommand;
				}
				count++;
				version++;
			}
		}

		/// <summary>
		/// Adds a command at the end of the collection
		/// </summary>
		/// <param name="value">The command which should be added</param>
		public int Add(object value)
		{
			version++;
			count++;
			IconCommand item = (IconCommand)value;
			// On an empty list, last is null, so the new item's previous link is set to null
			// below.
			if (this.first == null)
			{
				this.first = item;
			}
			else
			{
				this.last.SetFollowingCommand(item);
			}
			item.SetPreviosCommand(this.last);
			this.last = item;
			// Always returns 0, not the new index.
			return 0;
		}

		/// <summary>
		/// Enthält ein Wert, der angibt, ob die <see cref="System.Collections.IList" /> eine feste Größe hat.
		/// </summary>
		public bool IsFixedSize
		{
			get { return false; }
		}

		/// <summary>
		/// Enthält ein Wert, der angibt, ob die <see cref="System.Collections.IList" /> schreibgeschützt ist.
		/// </summary>
		public bool IsReadOnly
		{
			get { return false; }
		}
		#endregion
		#region ICollection Member
		/// <summary>
		/// Enthält ein Wert, der angibt, ob auf die <see cref="System.Collections.ICollection" /> threadsicher zugegriffen werden kann.
		/// </summary>
		public bool IsSynchronized
		{
			get { return false; }
		}

		/// <summary>
		/// Enthält die Anzahl der Elemente, die in der <see cref="System.Collections.ICollection" /> enthalten sind.
		/// </summary>
		public int Count
		{
			get { return count; }
		}

		/// <summary>
		/// Kopiert die Elemente von <see cref="System.Collections.ICollection" /> in ein kompatibles <see cref="Array" />, 
		/// beginnend mit dem angegebenen Index des Zielarrays.
		/// </summary>
		public void CopyTo(Array array, int index)
		{
			// Skips the first index commands and writes the rest starting at array position 0. For
			// example, with Count 5, index 2 and an array of length 2, the commands at positions 2
			// and 3 go to slots 0 and 1. Copying stops when the array is full.
			IconCommand current = this.FirstCommand;
			int i = 0;
			int j = array.Length;
			while (i < this.count && j > 0)
			{
				if (i >= index)
				{
					array.SetValue(current, i - index);
					j--;
				}
				current = current.FollowingCommand;
				i++;
			}
		}

		/// <summary>
		/// Enthält ein Objekt, mit dem der Zugriff auf die <see cref="System.Collections.ICollection" /> synchronisiert werden kann.
		/// </summary>
		public object SyncRoot
		{
			// The list itself is the lock object.
			get { return this; }
		}
		#endregion
		#region IEnumerable Member

		/// <summary>
		/// Gibt einen <see cref="System.Collections.IEnumerator" /> zurück, der die <see cref="System.Collections.IEnumerable" /> wiederholt.
		/// </summary>
		/// <returns>Ein <see cref="System.Collections.IEnumerator" />, der einen Enumerator für die <see cref="System.Collections.IEnumerable" />-Auflistung bereitstellt.</returns>
		public IEnumerator GetEnumerator()
		{
			return new IconCollectionStoreStrategyEnumerator(this);
		}

		private class IconCollectionStoreStrategyEnumerator : IEnumerator
		{
			private IconCollectionStoreStrategy list;
			private int version;
			private int index = -1;
			private IconCommand current;

			public IconCollectionStoreStrategyEnumerator(IconCollectionStoreStrategy list)
			{
				this.list = list;
				// The version is captured here. Any change to the list afterwards makes Reset and
				// MoveNext throw.
				this.version = list.version;
				this.current = list.first;
			}

			public void Reset()
			{
				if (this.version != this.list.version)
				{
					throw new InvalidOperationException("Collection has been changed.");
				}
				this.current = this.list.first;
				this.index = -1;
			}

			public object Current
			{
				get { return current; }
			}

			public bool MoveNext()
			{
				if (this.version != this.list.version)
				{
					throw new InvalidOperationException("Collection has been changed.");
				}
				// The first MoveNext keeps the head captured in the constructor instead of
				// advancing. An empty list returns false at once.
				if (this.index == -1)
				{
					this.index++;
				}
				else if (this.current != null)
				{
					this.current = this.current.FollowingCommand;
					this.index++;
				}
				return (this.current != null);
			}
		}
		#endregion
	}
}
