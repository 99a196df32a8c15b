/*
 * Holds a long inside the data object tree and raises OnValueChanged when Value is set to a
 * different number. UntypedValue gives boxed access, and ToString uses the current language's
 * formatter.
 */
using MELMEREN.XUtility;
using MELMEREN.SourceCode.Languages;

namespace MELMEREN.SourceCode.UserData
{
	/// <summary>
	/// Summary description for Int64Value.
	/// </summary>
	[System.Serializable]
	public class Int64Value:
		GeneralValue
	{
		internal long val;

		protected Int64Value(XmlLoaderInfo info) : base(info)
		{
		}

		public override object UntypedValue
		{
			get { return this.Value; }
			// The cast unboxes, so only a boxed long is accepted; a boxed int throws
			// InvalidCastException.
			set{ this.Value = (long)value; }
		}

		public override System.Type ValueType
		{
			get { return typeof(long); }
		}

		public Int64Value(DataObject owner, long value) : base(owner)
		{
			val = value;
		}

		public override string ToString()
		{
			return LanguageManager.CurrentLanguage.CreateFormatter().FormatValue(this.val);
		}
			
		public long Value
		{
			get
			{
				return this.val;
			}
			set
			{
			lock(this)
				{
					// Assigning the current value does nothing, so listeners hear only real
					// changes.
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
