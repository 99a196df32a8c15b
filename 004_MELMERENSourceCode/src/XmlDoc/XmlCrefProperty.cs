namespace MELMEREN.SourceCode.XmlDoc {
    /// <summary>
    /// Provides functionality to retrieve information about
    /// XML documentation cref ID items describing properties.
    /// </summary>
    internal class XmlCrefProperty: XmlCref, IXmlCrefProperty, IXmlCrefWithNamespace {
        internal XmlCrefProperty(string cref): base(cref) {
        }

        /* IXmlCrefProperty Members
         * *******************************************************
         */

        public string Namespace {
            get {
                // Trims the property and its type; "P:N.T.Size" gives "N".
                return GetNamespaceFullname(2);
            }
        }
    }
}
