using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;

//
// AssemblyInfo.cs
//
// See also CompanyInfo.cs
//
// These constants contain information about the assembly.
//

namespace MELMEREN
{
    internal class AssemblyInfo
    {
        public const string Title = "MELMEREN.Localization.dll";
        public const string Description = "MELMEREN.Localization.dll";
        public const string DefaultAlias = "MELMEREN.Localization.dll";
        public const string ProductName = "MELMEREN Runtime Library";

        // The following strings must not include spaces
        public const string ProductVersion = "1.0.*";
        public const bool ComVisible = false;
        public const bool CLSCompliant = true;
    }
}
