namespace MELMEREN.SourceCode.XmlDoc {
    /// <summary>
    /// Provides functionality to retrieve information about
    /// XML documentation cref ID items describing events.
    /// </summary>
    internal class XmlCrefEvent: XmlCref, IXmlCrefEvent, IXmlCrefWithNamespace {
        internal XmlCrefEvent(string cref): base(cref) {
        }

        /* IXmlCrefEvent Members
         * ****************************************************
         */

        public string Namespace {
            get {
                // Trims the event and its type; "E:N.T.Changed" gives "N".
                return GetNamespaceFullname(2);
            }
        }
    }
}
