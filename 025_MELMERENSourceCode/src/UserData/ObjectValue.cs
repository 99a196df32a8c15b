/*
 * Holds any object inside the data object tree and raises OnValueChanged when Value is set to a
 * different reference. ToString uses the current language's formatter when it can handle the
 * value, and falls back to the object's own text otherwise.
 */
using MELMEREN.XUtility;
using MELMEREN.SourceCode.Languages;

namespace MELMEREN.SourceCode.UserData
{
	/// <summary>
	/// Summary description for ObjectValue.
	/// </summary>
	[System.Serializable]
	public class ObjectValue:
							GeneralValue
	{
		internal object val;

		protected ObjectValue(XmlLoaderInfo info) : base(info)
		{
		}

		public ObjectValue(DataObject owner, object value) : base(owner)
		{
			val = value;
		}

		#region Properties

		public override object UntypedValue
		{
			get { return this.Value; }
			set{ this.Value = value; }
		}

		public override System.Type ValueType
		{
			get { return typeof(object); }
		}
		#endregion

		public override string ToString()
		{
			MELMEREN.SourceCode.Languages.ILanguageFormatter fo = LanguageManager.CurrentLanguage.CreateFormatter();
			
			// The language formatter is tried first, and the object's own ToString is used only
			// when the formatter declines the value.
			if (fo.CanFormatValue(val))
			{
				return fo.FormatValue(val);
			}
			// A null value yields null rather than an empty string.
			return val != null ? val.ToString() : null;
		}			
		
		public object Value
		{
			get
			{
				return this.val;
			}
			set
			{
			lock(this)
				{
					// != on object compares references, so assigning a separately boxed 5 over a
					// stored boxed 5 still raises the event.
					if( value != val )
					{
						ValueChangeEventArgs valueChangeEventArgs = new ValueChangeEventArgs(this, val, value);

						val = value;
						
						OnValueChanged(valueChangeEventArgs);			
					}			
				}
			}
		}
	}
}
