using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace MELMEREN {
	internal class AssemblyInfo {
		public const string Title = "MELMEREN.DXDiag.exe";
		public const string Description = "MELMEREN.DXDiag.exe";
		public const string DefaultAlias = "MELMEREN.DXDiag.exe";
		public const string ProductName = "MELMEREN Runtime Library"; 
		public const string ProductVersion = "1.0.*";
		public const bool ComVisible = false;
		public const bool CLSCompliant = true;
	}
}
