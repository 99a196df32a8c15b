/*
 * Lets designers and the property grid edit a Vector2 as text like "1.5, 2" and persist it as a
 * constructor call. String input is split on the culture's list separator, and each part goes
 * through the float converter. Output joins the components with that separator plus a space, so
 * the two directions round-trip within one culture. GetProperties exposes the X and Y fields as
 * child rows, and because instance creation is supported, editing a child rebuilds the whole
 * vector through CreateInstance with the new values.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Reflection;
using Microsoft.DirectX;

namespace MELMEREN.XSpace.Design
{
    /// <summary>
    /// Provides the XSPACE property grid with the ability to convert <see cref="Vector2"/> instances to and from string
    /// and <see cref="InstanceDescriptor"/> types.
    /// </summary>
    public class Vector2Converter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Only strings are accepted here; any other source type falls back to the base rule.
            if (sourceType == typeof(string))
                return true;
            return base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // String output needs no case here because the base converter already reports it as
            // supported.
            if (destinationType == typeof(InstanceDescriptor))
                return true;
            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context,
                                           CultureInfo culture, object value)
        {
            if (value is string)
            {
                string s = ((string)value).Trim();

                // A blank entry yields null rather than a zero vector.
                if (s.Length == 0)
                    return null;

                if (culture == null)
                    culture = CultureInfo.CurrentCulture;

                // Only the first character of the separator is used for splitting; for example,
                // "," under en-US turns "1.5, 2" into "1.5" and " 2".
                char sep = culture.TextInfo.ListSeparator[0];
                string[] tokens = s.Split(sep);
                float[] values = new float[tokens.Length];
                TypeConverter converter = TypeDescriptor.GetConverter(typeof(float));

                // Every token is parsed before the count check, so a bad token fails in the float
                // converter first, and "1,2,3" parses three values and only then throws.
                for (int i = 0; i < values.Length; i++)
                    values[i] = (float)converter.ConvertFromString(context, culture, tokens[i]);

                if (values.Length != 2)
                    throw new ArgumentException(RENSANIA.AssemblyResources.GetString(CultureInfo.CurrentUICulture, "Design.Converter.ParseFailedFormat"));

                return new Vector2(values[0], values[1]);
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture,
                                         object value, Type destinationType)
        {
            if (destinationType == null)
                throw new ArgumentNullException("destinationType");

            if (destinationType == typeof(string) &&
                value is Vector2)
            {
                Vector2 v = (Vector2)value;

                if (culture == null)
                    culture = CultureInfo.CurrentCulture;

                string sep = culture.TextInfo.ListSeparator + " ";
                TypeConverter converter = TypeDescriptor.GetConverter(typeof(float));
                string[] strings = new string[2];
                int i = 0;

                strings[i++] = converter.ConvertToString(context, culture, v.X);
                strings[i++] = converter.ConvertToString(context, culture, v.Y);

                return string.Join(sep, strings);
            }
            // Lets the designer emit new Vector2(x, y); if no two-float constructor is found, the
            // call drops through to the base conversion.
            if (destinationType == typeof(InstanceDescriptor) &&
                value is Vector2)
            {
                Vector2 v = (Vector2)value;
                ConstructorInfo ctor = typeof(Vector2).GetConstructor(new Type[] {
                                                                    typeof(float),
                                                                    typeof(float) });
                if (ctor != null)
                {
                    return new InstanceDescriptor(ctor,
                                                  new object[] { v.X, v.Y });
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object CreateInstance(ITypeDescriptorContext context,
                                              System.Collections.IDictionary propertyValues)
        {
            // Reads the dictionary entries named X and Y, which match the property names
            // GetProperties exposes, and casts them to float.
            return new Vector2((float)propertyValues["X"],
                                (float)propertyValues["Y"]);
        }

        public override
            bool GetCreateInstanceSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override
            PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context,
            object value, Attribute[] attributes)
        {
            Type type = typeof(Vector2);
            return new PropertyDescriptorCollection(new PropertyDescriptor[] {
                        new FieldPropertyDescriptor(context, type.GetField("X")), 
                        new FieldPropertyDescriptor(context, type.GetField("Y"))});
        }

        public override
            bool GetPropertiesSupported(ITypeDescriptorContext context)
        {
            return true;
        }
    }
}
