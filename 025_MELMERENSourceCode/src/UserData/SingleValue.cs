/*
 * Holds a float inside the data object tree and raises OnValueChanged when Value is set to a
 * different number. UntypedValue gives boxed access, and ToString uses the current language's
 * formatter.
 */
using MELMEREN.XUtility;
using MELMEREN.SourceCode.Languages;

namespace MELMEREN.SourceCode.UserData
{
	/// <summary>
	/// Summary description for SingleValue.
	/// </summary>
	[System.Serializable]
	public class SingleValue:
		GeneralValue
	{
		internal float val;

		protected SingleValue(XmlLoaderInfo info) : base(info)
		{
		}

		public override object UntypedValue
		{
			get { return this.Value; }
			// The cast unboxes, so only a boxed float is accepted; a boxed double throws
			// InvalidCastException.
			set{ this.Value = (float)value; }
		}

		public override System.Type ValueType
		{
			get { return typeof(float); }
		}

		public SingleValue(DataObject owner, float value) : base(owner)
		{
			val = value;
		}

		public override string ToString()
		{
			return LanguageManager.CurrentLanguage.CreateFormatter().FormatValue(this.val);
		}

		public float Value
		{
			get
			{
				return this.val;
			}
			set
			{
			lock(this)
				{
					// NaN compares unequal to itself, so assigning NaN over a stored NaN still
					// raises the event.
					if( value != val )
					{
						// The arguments are built before val is overwritten so that they keep the
						// old value.
						ValueChangeEventArgs valueChangeEventArgs = new ValueChangeEventArgs(this, val, value);

						val = value;
						
						OnValueChanged(valueChangeEventArgs);			
					}			
				}
			}
		}
	}
}
