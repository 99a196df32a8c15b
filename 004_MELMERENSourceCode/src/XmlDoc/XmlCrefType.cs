namespace MELMEREN.SourceCode.XmlDoc {
    /// <summary>
    /// Provides functionality to retrieve information about
    /// XML documentation cref ID items describing types.
    /// </summary>
    internal class XmlCrefType: XmlCref, IXmlCrefType, IXmlCrefWithNamespace {
        internal XmlCrefType(string cref): base(cref) {
        }

        /* IXmlCrefType Members
         * *********************************************************
         */

        public string Namespace {
            get {
                // Trims only the type name, so "T:N.Sub.T" gives "N.Sub".
                return GetNamespaceFullname(1);
            }
        }
    }
}
