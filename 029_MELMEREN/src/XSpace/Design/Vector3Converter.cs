/*
 * Converts DirectX Vector3 values between text and objects for property grids and designer code.
 * The text form is the three components formatted by the float converter and joined with the
 * culture's list separator plus a space. Parsing splits on that separator's first character and
 * needs exactly three parts. For code serialization it returns an InstanceDescriptor naming the
 * three-float constructor. For expandable editing it exposes the X, Y and Z fields as properties,
 * and CreateInstance rebuilds a vector from their edited values.
 */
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
    /// Allows vectors to be converted from and to strings.
    /// </summary>
    public class Vector3Converter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Only strings are handled here; other source types go to the base converter.
            if (sourceType == typeof(string))
                return true;

            return base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// String output needs no entry here because the base TypeConverter already reports string
        /// as a supported destination; only InstanceDescriptor is added.
        /// </summary>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // We can convert to an instance descriptor.
            if (destinationType == typeof(InstanceDescriptor))
                return true;

            // Otherwise, fall back to base behavior.
            return base.CanConvertTo(context, destinationType);
        }

        // Converts type of the object to Vector3.
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                string s = ((string)value).Trim();
                // Blank or whitespace-only text yields null rather than a vector.
                if (s.Length == 0)
                    return null;

                if (culture == null)
                    culture = CultureInfo.CurrentCulture;

                // Only the first character of the list separator is used for splitting. For
                // example, "1, 2, 3" with separator "," gives the tokens "1", " 2" and " 3", and
                // the leading spaces are left to the float converter.
                char separator = culture.TextInfo.ListSeparator[0];
                string [] tokens = s.Split(separator);

                float[] values = new float[tokens.Length];
                TypeConverter converter = TypeDescriptor.GetConverter(typeof(float));

                // Each token is parsed before the count is checked, so a malformed number throws
                // from the float converter even when the token count is also wrong.
                for (int i = 0; i < values.Length; i++)
                    values[i] = (float)converter.ConvertFromString(
                        context, culture, tokens[i]);

                // Wrong component counts such as "1, 2" or "1, 2, 3, 4" are rejected with a
                // message looked up in the current UI culture, not in the parsing culture.
                if (values.Length != 3)
                    throw new ArgumentException(
                        AssemblyResources.GetString(CultureInfo.CurrentUICulture,
                                                    "Design.Converter.ParseFailedFormat"));

                return new Vector3(values[0], values[1], values[2]);
            }

            return base.ConvertFrom(context, culture, value);
        }

        // Converts type of the vector to object with given type.
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value,
                                         Type destinationType)
        {
            // A null destination type is rejected before any conversion is tried.
            if (destinationType == null)
                throw new ArgumentNullException("destinationType");

            // ---------- Convert to string ----------
            if ((destinationType == typeof(string)) && (value is Vector3))
            {
                Vector3 vector = (Vector3)value;

                if (culture == null)
                    culture = CultureInfo.CurrentCulture;

                // The separator gets a trailing space, so the vector (1, 2, 3) with separator ","
                // becomes "1, 2, 3", which ConvertFrom accepts again.
                string separator = culture.TextInfo.ListSeparator + " ";
                TypeConverter converter = TypeDescriptor.GetConverter(typeof(float));

                string [] values = new string[3];
                int index = 0;

                values[index++] = converter.ConvertToString(context, culture, vector.X);
                values[index++] = converter.ConvertToString(context, culture, vector.Y);
                values[index++] = converter.ConvertToString(context, culture, vector.Z);

                return String.Join(separator, values);
            }
            // ---------- End of convertion ----------

            // ---------- Convert to descriptor ----------
            if ((destinationType == typeof(InstanceDescriptor)) && (value is Vector3))
            {
                Vector3 vector = (Vector3)value;

                Type t = typeof(Vector3);
                // If the three-float constructor is not found, control falls through to the base
                // converter instead of returning a descriptor.
                ConstructorInfo info = t.GetConstructor(new Type[] { typeof(float), typeof(float), typeof(float) });

                if (info != null)
                    return new InstanceDescriptor(info, new object[] { vector.X, vector.Y, vector.Z });
            }
            // ---------- End of convertion ----------

            return base.ConvertTo(context, culture, value, destinationType);
        }

        // Creates a vector with the specified property values.
        public override object CreateInstance(ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
        {
            // The dictionary must hold boxed floats under the keys X, Y and Z, as GetProperties
            // supplies; a missing key or a value of another type makes the unboxing cast throw.
            return new Vector3((float)propertyValues["X"], (float)propertyValues["Y"], (float)propertyValues["Z"]);
        }

        // Returns whether this object supports creating instances from property values.
        public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
        {
            // Returning true tells callers such as a property grid to rebuild an edited vector
            // through CreateInstance rather than change it in place.
            return true;
        }

        // Retrieves the set of properties for this type. This type supports
        // properties.
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            Type vectorType = typeof(Vector3);

            // The value and the attribute filter are ignored; every vector reports the same three
            // public fields in X, Y, Z order, the names CreateInstance reads back.
            return new PropertyDescriptorCollection(new PropertyDescriptor[] {
                new FieldPropertyDescriptor(context, vectorType.GetField("X")),
                new FieldPropertyDescriptor(context, vectorType.GetField("Y")),
                new FieldPropertyDescriptor(context, vectorType.GetField("Z"))});
        }

        // Returns whether this object supports properties.
        public override bool GetPropertiesSupported(ITypeDescriptorContext context)
        {
            // Together with GetProperties, this lets a property grid expand a vector into its
            // three components.
            return true;
        }
    }
}
