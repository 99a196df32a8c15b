using System;
using System.Resources;
using System.Runtime.InteropServices;

namespace MELMEREN
{
	internal class AssemblyInfo
	{
		public const string Title = "MELMEREN.Parser.dll";
		public const string Description = "MELMEREN.Parser.dll";

		public const string DefaultAlias = "MELMEREN.Parser.dll";

		public const string ProductName = "MELMEREN Runtime Library";
		public const string ProductVersion = "1.0.*";

		public const bool ComVisible = false;
		public const bool CLSCompliant = true;
	}
}
