using System;
using System.Runtime.CompilerServices;
namespace MELMEREN {
	internal class AssemblyInfo {
		public const string Title = "MELMEREN.B4.Editor.dll";
		public const string Description = "MELMEREN.B4.Editor.dll";
		public const string DefaultAlias = "MELMEREN.B4.Editor.dll";
		public const string ProductName = "MELMEREN Baltie 4 C# library";
		public const string ProductVersion = "4.0.*";
		public const bool ComVisible = false;
		public const bool CLSCompliant = false;
	}
}
