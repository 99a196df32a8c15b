namespace MELMEREN.Documentation
{
    using System;
    using MELMEREN.SourceCode;
    using MELMEREN.SourceCode.XmlDoc;

    /// <summary>
    /// Utility class for composing cref to HTML help links.
    /// </summary>
    public class SdkDocIdComposer
    {
		/// <summary>
        /// Default value <see cref="SdkPath"/> for .NET Framework version 1.0. Use
        /// <c>"ms-help://MS.NETFrameworkSDK/cpref/html/frlrf"</c>
        /// </summary>
        public const string DefaultSdkPathVersion1_0 = "ms-help://MS.NETFrameworkSDK/cpref/html/frlrf";
        /// <summary>
        /// Default value <see cref="SdkPath"/> for .NET Framework version 1.1. Use
        /// <c>"ms-help://MS.NETFrameworkSDKv1.1/cpref/html/frlrf"</c>
        /// </summary>
        public const string DefaultSdkPathVersion1_1 = "ms-help://MS.NETFrameworkSDKv1.1/cpref/html/frlrf";

        protected string _sdkPath;
        protected XmlCrefComposer _crefComposer;

        /// <summary>
        /// Gets or sets the part of SDK URL before class name.
        /// </summary>
        /// <value>For .NET Framework version 1.0, set <c>"ms-help://MS.NETFrameworkSDK/cpref/html/frlrf"</c>.</value>
        public string SdkPath
        {
            get { return _sdkPath; }
            set { _sdkPath = value; }
        }

        /// <summary>
        /// Initializes a new class.
        /// </summary>
        /// <param name="sdkPath">The part of SDK URL before class name. Use
        /// <see cref="DefaultSdkPathVersion1_0"/> or <see cref="DefaultSdkPathVersion1_1"/>.</param>
        public SdkDocIdComposer(string sdkPath)
        {
            _sdkPath = sdkPath;
            _crefComposer = new XmlCrefComposer();
        }

        /// <summary>
        /// Converts one cref of .NET Framework SDK to HTML help URI.
        /// </summary>
        /// <param name="codeObject">A code object like <see cref="CsType"/>.</param>
        /// <returns>An HTML help URI</returns>
        public string Compose(ICodeObject codeObject)
        {
            return Compose(_crefComposer.Compose(codeObject));
        }

        /// <summary>
        /// Converts one cref of .NET Framework SDK to HTML help URI.
        /// </summary>
        /// <param name="cref">A cref.</param>
        /// <returns>An HTML help URI. It is empty if it
        /// is impossible to convert the <paramref name="cref"/>.</returns>
        public string Compose(string cref)
        {
            // Only crefs with a one-letter kind prefix such as "T:" are converted. A shorter cref
            // or one without the colon gives an empty string.
            if (cref.Length >= 2 && cref[1] == ':')
                switch (cref.Substring(0, 2))
                {
                    case "N:":  // namespace
                        return (this.SdkPath + cref.Substring(2).Replace(".", "")) + ".htm";
                    case "T:":  // class
                        // Pointer marks are dropped along with the dots. For example
                        // "T:System.String" becomes SdkPath + "SystemStringClassTopic.htm".
                        return (this.SdkPath + cref.Substring(2).Replace(".", "").Replace("*", "")) + "ClassTopic.htm";
                    case "F:":  // field
                    case "P:":  // property
                    case "M:":  // method
                    case "E:":  // event
                        return ComposeForMember(cref);
                    default:
                        return String.Empty;
                }
            else
                return String.Empty;
        }

        protected string ComposeForMember(string cref)
        {
            string memberSignature;
            int index;
            // A constructor (".#ctor") is mapped to a member named "ctor". For example
            // "M:System.String.#ctor(System.Char[])" gives "System.String.ctor".
            if ((index = cref.IndexOf(".#c")) >= 0)
                memberSignature = cref.Substring(2, index - 2) + ".ctor";
            else if ((index = cref.IndexOf("(")) >= 0)
                memberSignature = cref.Substring(2, index - 2);
            else
                memberSignature = cref.Substring(2);
            // The signature must contain a dot between the class and the member. For
            // "System.String.ctor" this gives "SystemStringClassctorTopic.htm".
            index = memberSignature.LastIndexOf(".");
            string classSignature = memberSignature.Substring(0, index);
            string memberName = memberSignature.Substring(index + 1);
            return SdkPath + classSignature.Replace(".", "") + "Class" + memberName + "Topic.htm";
        }
    }
}
