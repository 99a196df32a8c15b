using System;
using System.Text;

namespace MELMEREN.SourceCode.XmlDoc {
    /// <summary>
    /// Provides functionality to retrieve information about
    /// XML documentation cref ID items and methods to create
    /// such items. This class is abstract.
    /// </summary>
    abstract internal class XmlCref: IXmlCref {
        /// <summary>
        /// One composer shared by all instances, created once in the static constructor.
        /// </summary>
        protected static XmlCrefComposer _crefComposer;

        protected string _cref;

        static XmlCref() {
            _crefComposer = new XmlCrefComposer();
        }

        internal XmlCref(string cref) {
            _cref = cref;
        }

        /* IXmlCref Members
         * ********************************************************
         */

        public string Value {
            get {
                return _cref;
            }
        }
        public string FullName {
            get {
                // Drops the two-character kind prefix, so "M:N.T.Run(System.Int32)" becomes
                // "N.T.Run(System.Int32)".
                string name = _cref.Substring(2, _cref.Length - 2);
                if(name.LastIndexOf(')') != -1) {
                    // Cuts from the last '(' to the end; "N.T.Run(System.Int32)" becomes
                    // "N.T.Run".
                    name = name.Remove(name.LastIndexOf('('), name.Length - name.LastIndexOf('('));
                }

                // A constructor ID names the type, so "N.T.#ctor" becomes "N.T".
                if(name.EndsWith(".#ctor") || name.EndsWith(".#cctor")) {
                    int pos = name.LastIndexOf('.');
                    name = name.Remove(pos, name.Length - pos);
                }

                return name;
            }
        }

        public string LocalName {
            get {
                // The last dot-separated part; "N.T.Run" gives "Run".
                string[] parts = FullName.Split('.');
                return parts[parts.Length - 1];
            }
        }

        /// <summary>
        /// The namespace portion with the last entries from the fully qualified name
        /// removed.
        /// </summary>
        /// <param name="trimNames">The number of entries to be removed from the
        /// fully qualified name to obtain the namespace portion</param>
        /// <returns>Namespace portion.</returns>
        protected string GetNamespaceFullname(int trimNames) {
            string[] names = FullName.Split('.');
            StringBuilder fullName = new StringBuilder();

            // Keeps all but the last trimNames parts; with 2, "N.T.Run" gives "N". If nothing is
            // kept, ToString fails with length -1.
            int numNames = names.Length - trimNames;
            for(int i = 0; i < numNames; i++) {
                fullName.Append(names[i]);
                fullName.Append('.');
            }

            // Drops the trailing dot left by the loop.
            return fullName.ToString(0, fullName.Length - 1);
        }

        public override string ToString() {
            return FullName;
        }

        /* static methods for creating IXmlCref implementations
           ******************************************************
         */

        public static IXmlCref Create(MELMEREN.SourceCode.ICodeObject forObj) {
            return Create(_crefComposer.Compose(forObj));
        }

        /// <summary>
        /// Creates an <see cref="IXmlCref"/> for an XML documentation cref ID.
        /// </summary>
        /// <param name="crefID"></param>
        /// <returns></returns>
        public static IXmlCref Create(string crefID) {
            // The first character gives the kind; an empty ID throws IndexOutOfRangeException
            // before the switch.
            switch(crefID[0]) {
            case 'N': // namespace
                return new XmlCrefNamespace(crefID);
            case 'T': // type
                return new XmlCrefType(crefID);
            case 'M': // method
                return new XmlCrefMethod(crefID);
            case 'F': // field
                return new XmlCrefField(crefID);
            case 'P': // property
                return new XmlCrefProperty(crefID);
            case 'E': // event
                return new XmlCrefEvent(crefID);
            default:
                // Any other kind letter is rejected with the full ID in the message.
                throw new ArgumentException("Invalid CRefID: '" + crefID + "'", "crefID");
            }
        }
    }
}
