/*
 * Holds one named value with a default for a DataObject owner, and raises change events through
 * OnChanged when the value or default is replaced. Read-only subclasses make both setters throw,
 * and non-exportable ones report value changes with SuppressDirtyChangeEventArgs.
 */
using System;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.SourceCode.Project
{	
	
	public class Property : DataObject, ICloneable
	{
		internal string name;
		internal object value;
		internal object defaultValue;
				
		public virtual bool Exportable {
			get 
			{
				return exportable;
			}
		}
		
		internal Property(DataObject owner, string name, object value) : this(owner, name, value, null, true) {
		}
		
		internal Property (DataObject owner, string name) : this(owner, name, null, null, true) {
		}
		
		internal Property(DataObject owner, string name, object value, object defaultValue) : 
			this(owner, name, value, defaultValue, true)
		{
		}
		
		internal bool exportable = true;
		
		internal Property(DataObject owner, string name, object value, object defaultValue, bool exportable) : base(owner)
		{
			this.name          = name;
			this.defaultValue  = defaultValue;
			this.value         = value;
			this.exportable    = exportable;
		}
		
		/// <summary>
		/// Uses object.Equals, so two nulls count as the default and boxed values compare by
		/// content.
		/// </summary>
		public bool HasDefaultValue {
			get {
				return object.Equals(value, defaultValue);
			}
		}
		
		public object DefaultValue {
			get {
				return defaultValue;
			}
			set {
				if (IsReadOnly) {
					throw new ApplicationException("This property cannot be changed");
				}
				if (defaultValue != value) {
					defaultValue = value;
					OnChanged(new ChangeEventArgs(this));
				}
			}
		}
		
		public virtual object Value {
			get {
				return value;
			}
			set {
				if (IsReadOnly) {
					throw new ApplicationException("This property cannot be changed");
				}
				
				object oldValue = this.value;
				// The event is raised only after the field holds the new value, so handlers read
				// the new value.
				if (oldValue != value) {
					this.value = value;
					
					if (Exportable) {
						OnChanged(new ChangeEventArgs(this));
					} else {
						OnChanged(new SuppressDirtyChangeEventArgs(this));
					}
				}
			}
		}
		
	
		public string Name {
			get {
				return name;
			}
		}
		
		/// <summary>
		/// The copy has no owner and refers to the same value and default objects.
		/// </summary>
		public virtual object Clone()
		{
			return new Property(null, name, value, defaultValue, exportable);
		}
	}
}
