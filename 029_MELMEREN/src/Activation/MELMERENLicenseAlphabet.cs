/*
 * Static holder of a fixed character set that single characters are checked against; the private
 * constructor stops anyone from creating an instance.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace MELMEREN.Activation
{
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    sealed class MELMERENLicenseAlphabet
    {
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public const string Alpha = "9APR23NKFC6TW7HED4YLMX";
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public static bool IsValidChar(char c)
        {
            // Upper-casing with the invariant culture lets lowercase letters match, and the result
            // does not depend on the current culture.
            return (Alpha.IndexOf(Char.ToUpper(c, CultureInfo.InvariantCulture)) >= 0);
        }

        private MELMERENLicenseAlphabet()
        { }
    }
}
