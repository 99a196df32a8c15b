using System;

namespace MELMEREN
{
    /// <summary>AssemblyInfo holds global information about the assembly. </summary>
    class AssemblyInfo
    {
        public const string Title = "MELMEREN.SourceCode.dll";
        public const string Description = "MELMEREN.SourceCode.dll";
        public const string DefaultAlias = "MELMEREN.SourceCode.dll";
        public const string ProductName = "MELMEREN Runtime Library";
        public const string ProductVersion = "1.0.*";
        
        public const bool ComVisible = false;
        public const bool CLSCompliant = false;
    };
}
