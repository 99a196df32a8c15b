/*
 * Converts DirectX Matrix values to and from text for property editing, as sixteen floats joined
 * by the culture's list separator. Both directions reach the Matrix fields by reflection through
 * the ElementNames table, so the table order is the text order.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Microsoft.DirectX;
using RENSANIA;

namespace MELMEREN.XSpace.Design
{
    /// <summary>
    /// Allows matrices to be converted from and to strings: the sixteen elements row by row
    /// (M11 to M44), separated by the culture's list separator.
    /// </summary>
    public class MatrixConverter : TypeConverter
    {
        /// <summary>
        /// Names must match the public fields of Matrix exactly, since GetField looks them up by
        /// name.
        /// </summary>
        private static readonly string[] ElementNames = {
            "M11", "M12", "M13", "M14", "M21", "M22", "M23", "M24",
            "M31", "M32", "M33", "M34", "M41", "M42", "M43", "M44" };

        /// <summary>
        /// Only strings are handled here; other source types go to the base converter.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
                return true;

            return base.CanConvertFrom(context, sourceType);
        }

        // Converts type of the object to Matrix.
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                string s = ((string)value).Trim();
                // Blank text converts to null, not to a zero or identity matrix.
                if (s.Length == 0)
                    return null;

                if (culture == null)
                    culture = CultureInfo.CurrentCulture;

                // Only the first character of the list separator splits the text. Leading spaces
                // left on tokens, as in "1, 0, ...", are accepted by the float converter, which
                // lets text produced by ConvertTo be read back.
                char separator = culture.TextInfo.ListSeparator[0];
                string [] tokens = s.Split(separator);
                // Exactly sixteen tokens are required; fifteen or seventeen raise the parse-failed
                // message.
                if (tokens.Length != ElementNames.Length)
                    throw new ArgumentException(
                        AssemblyResources.GetString(CultureInfo.CurrentUICulture,
                                                    "Design.Converter.ParseFailedFormat"));

                TypeConverter converter = TypeDescriptor.GetConverter(typeof(float));
                // The matrix is boxed first because FieldInfo.SetValue on a struct changes only
                // the boxed copy; setting fields through an unboxed Matrix would lose every write.
                object matrix = new Matrix();
                Type t = typeof(Matrix);
                for (int i = 0; i < tokens.Length; i++)
                    t.GetField(ElementNames[i]).SetValue(matrix,
                        (float)converter.ConvertFromString(context, culture, tokens[i]));

                return (Matrix)matrix;
            }

            return base.ConvertFrom(context, culture, value);
        }

        // Converts the matrix to an object of the given type.
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value,
                                         Type destinationType)
        {
            if (destinationType == null)
                throw new ArgumentNullException("destinationType");

            if ((destinationType == typeof(string)) && (value is Matrix))
            {
                if (culture == null)
                    culture = CultureInfo.CurrentCulture;

                // Output adds a space after each separator, so the identity matrix with a comma
                // separator reads "1, 0, 0, 0, 0, 1, ...".
                string separator = culture.TextInfo.ListSeparator + " ";
                TypeConverter converter = TypeDescriptor.GetConverter(typeof(float));
                Type t = typeof(Matrix);

                string [] values = new string[ElementNames.Length];
                for (int i = 0; i < values.Length; i++)
                    values[i] = converter.ConvertToString(context, culture, t.GetField(ElementNames[i]).GetValue(value));

                return String.Join(separator, values);
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
