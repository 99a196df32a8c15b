/*
 * Holds an int inside the data object tree and raises OnValueChanged when Value is set to a
 * different number. UntypedValue gives boxed access, and ToString uses the current language's
 * formatter.
 */
using MELMEREN.XUtility;
using MELMEREN.SourceCode.Languages;

namespace MELMEREN.SourceCode.UserData
{
	/// <summary>
	/// Summary description for Int32Value.
	/// </summary>
	[System.Serializable]
	public class Int32Value:
		GeneralValue
	{
		internal int val;

		protected Int32Value(XmlLoaderInfo info) : base(info)
		{
		}

		public override object UntypedValue
		{
			get { return this.Value; }
			// The cast unboxes, so only a boxed int is accepted; a boxed long or short throws
			// InvalidCastException.
			set{ this.Value = (int)value; }
		}

		public override System.Type ValueType
		{
			get { return typeof(int); }
		}

		public Int32Value(DataObject owner, int value) : base(owner)
		{
			val = value;
		}

		public override string ToString()
		{
			return LanguageManager.CurrentLanguage.CreateFormatter().FormatValue(this.val);
		}
			
		public int Value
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
