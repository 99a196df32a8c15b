namespace MELMEREN.SourceCode.XmlDoc {
    /// <summary>
    /// Provides functionality to retrieve information about
    /// XML documentation cref ID items describing fields.
    /// </summary>
    internal class XmlCrefField: XmlCref, IXmlCrefField, IXmlCrefWithNamespace {
        internal XmlCrefField(string cref): base(cref) {
        }

        /* IXmlCrefField Members
         * ******************************************************
         */

        public string Namespace {
            get {
                // Trims the field and its type; "F:N.T.Count" gives "N".
                return GetNamespaceFullname(2);
            }
        }
    }
}
