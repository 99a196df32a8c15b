/*
 * Counts, per category, how many times each character is referenced, using nested Hashtables that
 * map category to character to an integer count. Null categories and null characters are replaced
 * by sentinel objects so they can serve as keys. Every lookup goes through GetTable, which creates
 * an empty table for an unknown category, so even reading a category makes it appear in
 * Categories.
 */
using System;
using System.Collections;
using System.Globalization;

namespace MELMEREN.Baltie4.IconCode {
	public class CharacterReferenceTable {
		#region Fields
		private object nullObject = new object();
		private static readonly object nullCategory = new object();
		private Hashtable hashtables = new Hashtable();
		#endregion Fields

		#region Auxiliary methods and properties
		/// <summary>
		/// Orders null first and then the strings in descending ordinal-independent culture order,
		/// because the result of String.Compare is negated. For example, {"b", null, "a"} sorts to
		/// null, "b", "a".
		/// </summary>
		private class CategoryComparer : IComparer {
			public int Compare(object a, object b) {
				if (a == null && b == null)
					return 0;
				if (a == null)
					return -1;
				if (b == null)
					return 1;
				return -String.Compare((string)a, (string)b, false, CultureInfo.InvariantCulture);
			}
		}

		public string[] Categories {
			get {
				string[] categories = new string[hashtables.Count];
				int counter = 0;
				foreach (object category in hashtables.Keys) {
					if (category == nullCategory)
						categories[counter++] = null;
					else
						categories[counter++] = (string)category;
				}
				Array.Sort(categories, new CategoryComparer());
				return categories;
			}
		}

		/// <summary>
		/// Creates and stores an empty table on first access, so callers never receive null.
		/// </summary>
		private Hashtable GetTable(string category) {
			object key = category;
			if (key == null)
				key = nullCategory;

			Hashtable h = (Hashtable)hashtables[key];
			if (h == null) {
				h = new Hashtable();
				hashtables[key] = h;
			}

			return h;
		}
		#endregion Auxiliary methods and properties

		#region Methods
		/// <summary>
		/// The first Add stores 1 and each later Add increments, so adding the same character twice
		/// in one category gives a count of 2.
		/// </summary>
		public void Add(AbstractCharacter character, string category) {
			object key = character;
			if (key == null)
				key = nullObject;
			Hashtable times = GetTable(category);
			if (times[key] == null)
				times[key] = 1;
			else
				times[key] = 1 + (int)times[key];
		}

		public bool Contains(AbstractCharacter character, string category) {
			object key = character;
			if (key == null)
				key = nullObject;
			return GetTable(category).Contains(key);
		}

		/// <summary>
		/// Drops the character completely whatever its count; a missing key is ignored.
		/// </summary>
		public void RemoveAll(AbstractCharacter character, string category) {
			object key = character;
			if (key == null)
				key = nullObject;
			Hashtable times = GetTable(category);
			if (times.Contains(key))
				times.Remove(key);
		}

		/// <summary>
		/// Decrements the count and removes the key once the count would drop from 1 to 0, so
		/// Contains turns false at that point. An absent character is ignored.
		/// </summary>
		public void Remove(AbstractCharacter character, string category) {
			object key = character;
			if (key == null)
				key = nullObject;
			Hashtable times = GetTable(category);
			if (times[key] != null)
				if ((int)times[key] == 1)
					times.Remove(key);
				else
					times[key] = (int)times[key] - 1;
		}

		/// <summary>
		/// Lists each distinct character once, regardless of its count, in Hashtable key order,
		/// which is unspecified. The null sentinel is turned back into a null entry.
		/// </summary>
		public AbstractCharacter[] ToArray(string category) {
			AbstractCharacter[] data = (AbstractCharacter[])Array.CreateInstance(typeof(AbstractCharacter), GetTable(category).Count);
			int counter = 0;
			foreach (object key in GetTable(category).Keys) {
				if (key == nullObject)
					data.SetValue(null, counter);
				else
					data.SetValue(key, counter);
				counter++;
			}
			return data;
		}

		public int GetCount(string category) {
			return GetTable(category).Count;
		}
		#endregion Methods

		/// <summary>
		/// Returns -1 for a character that is not present; any stored count is at least 1.
		/// </summary>
		public int this[AbstractCharacter character, string category] {
			get {
				object key = character;
				if (key == null)
					key = nullObject;
				Hashtable times = GetTable(category);
				if (times[key] == null)
					return -1;
				return (int)times[key];
			}
		}
	}
}
