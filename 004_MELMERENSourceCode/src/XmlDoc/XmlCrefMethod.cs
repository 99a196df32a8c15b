namespace MELMEREN.SourceCode.XmlDoc {
    /// <summary>
    /// Provides functionality to retrieve information about
    /// XML documentation cref ID items describing methods.
    /// </summary>
    internal class XmlCrefMethod: XmlCref, IXmlCrefMethod, IXmlCrefWithNamespace {
        internal XmlCrefMethod(string cref): base(cref) {
        }

        /* IXmlCrefMethod Members
         * ******************************************************
         */

        public string Namespace {
            get {
                // Trims the member and its type; "M:N.T.Run(System.Int32)" gives "N".
                return GetNamespaceFullname(2);
            }
        }
    }
}
