using System;
using System.ComponentModel;
using System.Windows.Forms;

using System.Globalization;
using MELMEREN.XUtility;

namespace MELMEREN.Windows.Forms
{
	/// <summary>
	/// Maps an int index to text and back, with any negative index shown as "(none)" and read back
	/// as -1.
	/// </summary>
	internal class IndexConverter : TypeConverter
	{
		/// <summary>
		/// Returns whether this converter can convert an object of the given type to the type of this converter, using the specified context.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context.</param>
		/// <param name="sourceType">A <see cref="Type"/> that represents the type you want to convert from.</param>
		/// <returns><c>true</c> if this converter can perform the conversion; otherwise, <c>false</c>.</returns>
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType == typeof(string)) 
			{
				return true;
			}
			return base.CanConvertFrom (context, sourceType);
		}
		/// <summary>
		/// Returns whether this converter can convert the object to the specified type, using the specified context.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context.</param>
		/// <param name="destinationType">A <see cref="Type"/> that represents the type you want to convert to.</param>
		/// <returns></returns>
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(string)) 
			{
				return true;
			}
			return base.CanConvertTo (context, destinationType);
		}
		/// <summary>
		/// Converts the given object to the type of this converter, using the specified context and culture information.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context.</param>
		/// <param name="culture">The <see cref="CultureInfo"/> to use as the current culture.</param>
		/// <param name="value">The <see cref="Object"/> to convert.</param>
		/// <returns></returns>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string) 
			{
				int r = 0;
				string s = (string)value;
				// Empty text and "(none)" both mean no index and give -1.
				if (value != null && s.Length > 0 && s != "(none)")
				{
					try
					{
						// Parsing as UInt16 accepts only 0 to 65535, so "-3", "70000" or any
						// non-numeric text throws and yields -1.
						r = Convert.ToUInt16(s);
					}
					catch
					{
						return -1;
					}
				}
				else
				{
					return -1;
				}
				// The parsed value is returned as int, the type ConvertTo maps back to text.
				return r;
			}
			return base.ConvertFrom (context, culture, value);
		}
		/// <summary>
		/// Converts the given value object to the specified type, using the specified context and culture information.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context.</param>
		/// <param name="culture">The <see cref="CultureInfo"/> to use as the current culture.</param>
		/// <param name="value">The <see cref="Object"/> to convert.</param>
		/// <param name="destinationType">The <see cref="Type"/> to convert the value to.</param>
		/// <returns>Returns the converted value.</returns>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			// Only boxed int values get this mapping; other types fall through to the base
			// converter.
			if (destinationType == typeof(string) && value is int) 
			{
				// Every negative counts as no index, so -5 displays as "(none)" and reads back as
				// -1, not -5.
				if ((int)value <= -1)
				{
					return "(none)";
				}
				else
				{
					return value.ToString();
				}
			}
			return base.ConvertTo (context, culture, value, destinationType);
		}
		public IndexConverter() 
		{
		}
	}
}
