/*
 * Holds a double inside the data object tree and raises OnValueChanged whenever Value is set to a
 * different number. UntypedValue gives boxed access for generic callers, and ToString uses the
 * current language's formatter.
 */
using MELMEREN.XUtility;
using MELMEREN.SourceCode.Languages;

namespace MELMEREN.SourceCode.UserData
{
	/// <summary>
	/// Summary description for DoubleValue.
	/// </summary>
	[System.Serializable]
	public class DoubleValue:
		GeneralValue
	{
		internal double val;

		protected DoubleValue(XmlLoaderInfo info) : base(info)
		{
		}

		public override object UntypedValue
		{
			get { return this.Value; }
			// The cast unboxes, so only a boxed double is accepted; a boxed int throws
			// InvalidCastException.
			set{ this.Value = (double)value; }
		}

		public override System.Type ValueType
		{
			get { return typeof(double); }
		}

		public DoubleValue(DataObject owner, double value) : base(owner)
		{
			val = value;
		}
		
		public override string ToString()
		{
			return LanguageManager.CurrentLanguage.CreateFormatter().FormatValue(this.val);
		}
			
		public double Value
		{
			get
			{
				return this.val;
			}
			set
			{
			lock(this)
				{
					// NaN compares unequal to itself, so assigning NaN when the value is already
					// NaN still raises the event.
					if( value != val )
					{
						// The arguments are built before val is overwritten so that they capture
						// the old value.
						ValueChangeEventArgs valueChangeEventArgs = new ValueChangeEventArgs(this, val, value);

						val = value;
						
						OnValueChanged(valueChangeEventArgs);			
					}			
				}
			}
		}
	}
}
