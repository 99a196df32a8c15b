using System;

namespace MELMEREN
{
	internal class AssemblyInfo
	{
		public const string Title = "MELMEREN Core Debug Library";
		public const string Description = "";
		public const string DefaultAlias = "";
		public const string ProductName = "MELMEREN Runtime Library";
		public const string ProductVersion = "2.0.*";
		public const bool ComVisible = false;
		public const bool CLSCompliant = false;
	}
}
