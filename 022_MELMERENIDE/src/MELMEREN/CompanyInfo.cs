namespace MELMEREN
{
    /// <summary>
    /// Holds the company strings as constants, so they can be used in attribute arguments; the
    /// private constructor means the class is never instantiated.
    /// </summary>
    internal sealed class CompanyInfo
    {
        public const string Company = "MELMEREN Systems";
        public const string Copyright = "Copyright (C) MELMEREN Systems 2003-2010. All rights reserved.";
        public const string Trademark = "";
        public const string RuntimeAssemblyProduct = "MELMEREN Runtime Library";
        public const string Configuration = "MELMEREN Library build environment is Retail DEMO.";

        #region Constructors
        /// <summary>Prevent construction of objects.</summary>
        private CompanyInfo()
        {
        }
        #endregion Constructors
    }
}
