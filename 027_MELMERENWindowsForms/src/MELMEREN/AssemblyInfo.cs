#region Using directives

using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Permissions;

using MELMEREN;

#endregion

#pragma warning disable 1591

[assembly: ComVisible(false)]

[assembly: CLSCompliant(true)]

namespace MELMEREN
{
	internal class AssemblyInfo
	{
		public const string Title = "MELMEREN.Windows.Forms.dll";
		public const string Description = "MELMEREN.Windows.Forms.dll";
		public const string DefaultAlias = "MELMEREN.Windows.Forms.dll";
		public const string ProductName = "MELMEREN Runtime Library";
		public const string ProductVersion = "1.0.*";
		public const bool ComVisible = false;
		public const bool CLSCompliant = true;
	}
}
#pragma warning restore 1591
