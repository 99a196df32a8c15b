/*
 * Keeps designer variables as objects in a hashtable keyed by string and raises
 * DesignerVariableChanged when a key is set to a different object. Typed getters read through the
 * indexer and fall back to a default when the key is missing or holds another type. CopyTo writes
 * each entry into another collection and raises that collection's event once per entry.
 */
using System;
using System.Collections;

namespace MELMEREN.Baltie4.Editor.Glyphs.Data {
	public class DesignerVariableCollection : DisposableObject, IEnumerable {
		public DesignerVariableCollection() {
			coll = new Hashtable();
		}
		/// <summary>
		/// The table is cleared and dropped only on explicit disposal. After that, the indexer and
		/// enumeration hit a null coll and throw.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				if(disposing) {
					coll.Clear();
					coll = null;
				}
			}
			finally {
				base.Dispose(disposing);
			}
		}
		#region Retrieve variable value types

		public bool GetBooleanValue(string key) {
			return GetBooleanValue(key, false);
		}
		public int GetInt32Value(string key) {
			return GetInt32Value(key, 0);
		}
		public float GetSingleValue(string key) {
			return GetSingleValue(key, 0F);
		}
		public double GetDoubleValue(string key) {
			return GetDoubleValue(key, 0D);
		}
		public string GetStringValue(string key) {
			return GetStringValue(key, string.Empty);
		}

		/// <summary>
		/// Only the exact boxed type matches. A stored int read with GetDoubleValue returns the
		/// default, not a converted value.
		/// </summary>
		public bool GetBooleanValue(string key, bool defaultValue) {
			object o = this[key];
			if(o is bool) {
				return (bool)o;
			}
			return defaultValue;
		}
		public int GetInt32Value(string key, int defaultValue) {
			object o = this[key];
			if(o is int) {
				return (int)o;
			}
			return defaultValue;
		}
		public double GetDoubleValue(string key, double defaultValue) {
			object o = this[key];
			if(o is double) {
				return (double)o;
			}
			return defaultValue;
		}
		public float GetSingleValue(string key, float defaultValue) {
			object o = this[key];
			if(o is float) {
				return (float)o;
			}
			return defaultValue;
		}
		public string GetStringValue(string key, string defaultValue) {
			object o = this[key];
			if(o is string) {
				return (string)o;
			}
			return defaultValue;
		}
		#endregion
		
		#region Event

		public event DesignerVariableChangedHandler DesignerVariableChanged;

		protected void OnDesignerVariableChanged(DesignerVariableChangedEventArgs e) {
			if(DesignerVariableChanged != null) {
				DesignerVariableChanged(this, e);
			}
		}

		#endregion
		#region Attributes

		/// <summary>
		/// A missing key yields null, as the Hashtable indexer returns null for absent keys.
		/// </summary>
		public object this[string key] {
			get {
				if(key == null) {
					throw new ArgumentNullException("key");
				}
				return coll[key];
			}
			set {
				if(key == null) {
					throw new ArgumentNullException("key");
				}
				object o = coll[key];
				// Compares references, so a separately boxed equal value, such as a new box of 5
				// over an old box of 5, still counts as a change and raises the event. The value
				// is stored before handlers run, so they see the new state.
				if(o != value) {
					DesignerVariableChangedEventArgs args = new DesignerVariableChangedEventArgs(key, value, o);
					coll[key] = value;
					OnDesignerVariableChanged(args);
				}
			}
		}

		private Hashtable coll;

		#endregion
		#region Copy

		/// <summary>
		/// Overwrites matching keys in the target without comparing values. It raises the target's
		/// event with a null OldValue for every copied entry, including unchanged ones.
		/// </summary>
		public void CopyTo(DesignerVariableCollection variables) {
			if(variables == null) {
				throw new ArgumentNullException("variables");
			}
			foreach(DictionaryEntry dictionaryEntry in coll) {
				variables.coll[(string)dictionaryEntry.Key] = dictionaryEntry.Value;
				variables.OnDesignerVariableChanged(new DesignerVariableChangedEventArgs((string)dictionaryEntry.Key, dictionaryEntry.Value));
			}
		}

		/// <summary>
		/// Yields DictionaryEntry items in the hashtable's order, which does not follow insertion
		/// order.
		/// </summary>
		public IEnumerator GetEnumerator() {
			return coll.GetEnumerator();
		}

		#endregion
	}
}
