namespace MELMEREN {
    internal sealed class CompanyInfo {

        public const string Company            = "MELMEREN Systems";
        public const string Copyright          = "Copyright (C) MELMEREN Systems 2003-2010. All rights reserved.";
        public const string Trademark          = "";
        public const string RuntimeAssemblyProduct = "MELMEREN Runtime Library";
        public const string Configuration      = "MELMEREN Library build environment is Retail DEMO.";

        /// <summary>
        /// The private constructor blocks instantiation, so the class serves only as a holder for
        /// its constants.
        /// </summary>
        private CompanyInfo() { }
    }
}
