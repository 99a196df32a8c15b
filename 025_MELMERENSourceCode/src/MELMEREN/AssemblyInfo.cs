using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace MELMEREN {
    internal class AssemblyInfo {
        public const string Title = "MELMEREN.SourceCode.Data.dll";
        public const string Description = "MELMEREN.SourceCode.Data.dll";
        public const string DefaultAlias = "MELMEREN.SourceCode.Data.dll";
        public const string ProductName = "MELMEREN Runtime Library";
        public const string ProductVersion = "1.0.*";
        public const bool ComVisible = false;
        public const bool CLSCompliant = false;
    }
}
