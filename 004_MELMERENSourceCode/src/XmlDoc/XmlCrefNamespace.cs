namespace MELMEREN.SourceCode.XmlDoc {
    /// <summary>
    /// Provides functionality to retrieve information about
    /// XML documentation cref ID items describing namespaces.
    /// </summary>
    internal class XmlCrefNamespace: XmlCref, IXmlCrefNamespace {
        /// <summary>
        /// Namespace IDs need nothing beyond the shared parsing.
        /// </summary>
        internal XmlCrefNamespace(string cref): base(cref) {
        }
    }
}
