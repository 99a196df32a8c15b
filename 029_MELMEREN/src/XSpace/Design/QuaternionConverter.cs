using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Reflection;
using Microsoft.DirectX;
using RENSANIA;

namespace MELMEREN.XSpace.Design
{
    /// <summary>
    /// Allows quaternions to be converted from and to strings.
    /// </summary>
    public class QuaternionConverter : TypeConverter
    {
        /// <summary>
        /// Only strings are handled here; other source types go to the base converter.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
                return true;

            return base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // We can convert to an instance descriptor.
            if (destinationType == typeof(InstanceDescriptor))
                return true;

            // Otherwise, fall back to base behavior.
            return base.CanConvertTo(context, destinationType);
        }

        // Converts type of the object to Quaternion.
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                string s = ((string)value).Trim();
                // Blank or whitespace-only input gives null rather than a vector.
                if (s.Length == 0)
                    return null;

                if (culture == null)
                    culture = CultureInfo.CurrentCulture;

                // Values are split on the first character of the culture's list separator, the
                // same one ConvertTo writes, so the round trip uses one culture.
                char separator = culture.TextInfo.ListSeparator[0];
                string [] tokens = s.Split(separator);

                float[] values = new float[tokens.Length];
                TypeConverter converter = TypeDescriptor.GetConverter(typeof(float));

                // Each token goes through the float converter in the same culture; an unparsable
                // token throws from there before the count check.
                for (int i = 0; i < values.Length; i++)
                    values[i] = (float)converter.ConvertFromString(
                        context, culture, tokens[i]);

                // Exactly four components (X, Y, Z, W) are required; any other count throws with
                // a localized message.
                if (values.Length != 4)
                    throw new ArgumentException(
                        AssemblyResources.GetString(CultureInfo.CurrentUICulture,
                                                    "Design.Converter.ParseFailedFormat"));

                return new Quaternion(values[0], values[1], values[2], values[3]);
            }

            return base.ConvertFrom(context, culture, value);
        }

        // Converts the quaternion to an object of the given type.
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value,
                                         Type destinationType)
        {
            if (destinationType == null)
                throw new ArgumentNullException("destinationType");

            // ---------- Convert to string ----------
            if ((destinationType == typeof(string)) && (value is Quaternion))
            {
                Quaternion vector = (Quaternion)value;

                if (culture == null)
                    culture = CultureInfo.CurrentCulture;

                // A space after the separator makes "0; 0; 0; 1" style output.
                string separator = culture.TextInfo.ListSeparator + " ";
                TypeConverter converter = TypeDescriptor.GetConverter(typeof(float));

                string [] values = new string[4];
                int index = 0;

                values[index++] = converter.ConvertToString(context, culture, vector.X);
                values[index++] = converter.ConvertToString(context, culture, vector.Y);
                values[index++] = converter.ConvertToString(context, culture, vector.Z);
                values[index++] = converter.ConvertToString(context, culture, vector.W);

                return String.Join(separator, values);
            }
            // ---------- End of convertion ----------

            // ---------- Convert to descriptor ----------
            if ((destinationType == typeof(InstanceDescriptor)) && (value is Quaternion))
            {
                Quaternion vector = (Quaternion)value;

                Type t = typeof(Quaternion);
                // The InstanceDescriptor uses the four-float constructor; without it the base
                // conversion runs instead.
                ConstructorInfo info = t.GetConstructor(new Type[] { typeof(float), typeof(float), typeof(float), typeof(float) });

                if (info != null)
                    return new InstanceDescriptor(info, new object[] { vector.X, vector.Y, vector.Z, vector.W });
            }
            // ---------- End of convertion ----------

            return base.ConvertTo(context, culture, value, destinationType);
        }

        // Creates a quaternion with the specified property values.
        public override object CreateInstance(ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
        {
            // Each dictionary entry must be a boxed float under "X", "Y", "Z" and "W", or the cast
            // throws.
            return new Quaternion((float)propertyValues["X"], (float)propertyValues["Y"], (float)propertyValues["Z"], (float)propertyValues["W"]);
        }

        // Returns whether this object supports creating instances from property values.
        public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        // Retrieves the set of properties for this type. This type supports
        // properties.
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            Type vectorType = typeof(Quaternion);

            // Exposes the X, Y, Z and W fields as editable child properties, which CreateInstance
            // uses to rebuild the quaternion.
            return new PropertyDescriptorCollection(new PropertyDescriptor[] {
                new FieldPropertyDescriptor(context, vectorType.GetField("X")),
                new FieldPropertyDescriptor(context, vectorType.GetField("Y")),
                new FieldPropertyDescriptor(context, vectorType.GetField("Z")),
                new FieldPropertyDescriptor(context, vectorType.GetField("W"))});
        }

        // Returns whether this object supports properties.
        public override bool GetPropertiesSupported(ITypeDescriptorContext context)
        {
            return true;
        }
    }
}
