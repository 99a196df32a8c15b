/*
 * Carries the key, new value and old value of a changed designer variable to event handlers.
 */
using System;

namespace MELMEREN.Baltie4.Editor.Glyphs.Data {
	public class DesignerVariableChangedEventArgs : EventArgs {

		public DesignerVariableChangedEventArgs(string key, object newValue) : this(key, newValue, null) {
		}
		public string Key {
			get {
				return key;
			}
		}

		public object NewValue {
			get {
				return newValue;
			}
		}

		public object OldValue {
			get {
				return oldValue;
			}
		}

		/// <summary>
		/// The key must not be null, but either value may be. The two-argument constructor passes a
		/// null old value, so a null OldValue can mean no prior value or a prior null.
		/// </summary>
		public DesignerVariableChangedEventArgs(string key, object newValue, object oldValue) {
			if(key == null) {
				throw new ArgumentNullException("key");
			}
			this.key = key;
			this.newValue = newValue;
			this.oldValue = oldValue;
		}

		private string key;
		private object newValue;
		private object oldValue;
	}
}
