using System.ComponentModel;

namespace MELMEREN.Activation
{
    /// <summary>
    /// Display names returned by MELMERENProductNameDictionary. These are const, so their values
    /// are compiled into the calling assemblies, and changing one means rebuilding those
    /// assemblies. Baltie3x has the same text as MELMERENProductId.Baltie3x.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    sealed class MELMERENNeutralName
    {
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public const string MELMERENCompany = "MELMEREN Systems";
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public const string Studio = "MELMEREN Studio";
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public const string StudioAsmTitle = "MELMEREN C# Studio";
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public const string BaltieAppName = "Baltie 4";
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public const string Baltie = "MELMEREN Baltie 4";
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public const string BaltieDotNet = "MELMEREN Baltie 4 C#";
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public const string Baltie3x = "MELMEREN Baltie 3";
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public const string RTL = "MELMEREN RTL";
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public const string RTLAssembly = "RENSANIA";
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public const string SimpleUML = "SimpleUML";

        private MELMERENNeutralName()
        { }
    }
}
