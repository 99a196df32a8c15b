/*
 * Wraps a string in a GeneralValue that is never null: null becomes an empty string both in the
 * constructor and in the setter. Each real change is reported through OnValueChanged with the old
 * and new text. EmptyValue is a shared instance whose IsReadOnly is true.
 */
using System;
using System.ComponentModel;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.Languages;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.SourceCode.UserData
{
	[Serializable]
	[TypeConverter(typeof(StringValueConverter))]
	public class StringValue : GeneralValue, IStringValue
	{

		internal string val;

		/// <summary>
		/// A null StringValue converts to null, not to an empty string.
		/// </summary>
		public static implicit operator string(StringValue value)
		{
			if (value == null)
			{
				return null;
			}
			return value.val;
		}

		public override Type ValueType 
		{
			get 
			{
				return typeof(string);
			}
		}

		public override object UntypedValue
		{
			get
			{
				return Value;
			}
			set
			{
				// A non-string argument throws InvalidCastException from the cast.
				Value = (string)value;
			}
		}

		/// <summary>
		/// XML loader constructor. Do not use.
		/// </summary>
		protected StringValue(XmlLoaderInfo info) : base(info)
		{
		}

		/// <summary>
		/// create new string value.
		/// </summary>
		public StringValue(DataObject owner, string value) : base(owner)
		{
			this.val = value != null ? value : string.Empty;
		}

		#region Data Model object
		

		/// <summary>
		/// Const string value.
		/// </summary>
		public readonly static StringValue EmptyValue =
			new ConstValue(string.Empty);

		/// <summary>
		/// Read-only string value.
		/// </summary>
		private class ConstValue : StringValue
		{
			#region constructors

			public ConstValue(string value) : base(null, value) { }

			#endregion

			public override bool IsReadOnly 
			{
				get
				{
					return true;
				}
			}
		}

		#endregion

		public override string ToString()
		{
			// Output depends on LanguageManager.CurrentLanguage at call time, so the same value
			// may print differently.
			return LanguageManager.CurrentLanguage.CreateFormatter().FormatValue(val);
		}

		/// <summary>
		/// Sets or gets the string value. Default value is empty string.
		/// </summary>
		public virtual string Value 
		{
			get
			{
				return val;
			}

			set
			{
				lock (this)
				{
					if (value == null )
					{
						value = string.Empty;
					}
					if (!value.Equals(val))
					{
						// The event args are built before the assignment so they capture the old
						// text; setting equal text raises nothing.
						ValueChangeEventArgs e = new ValueChangeEventArgs(this, val, value);
						val = value;
						OnValueChanged(e);
					}
				}
			}
		}

		


	}
}
