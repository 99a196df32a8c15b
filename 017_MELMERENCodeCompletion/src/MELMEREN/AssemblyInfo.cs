using System;
using System.Reflection;
using System.Runtime.InteropServices;
using MELMEREN;

[assembly: CLSCompliant(AssemblyInfo.CLSCompliant)]
[assembly: ComVisible(AssemblyInfo.ComVisible)]
[assembly: AssemblyTitle(AssemblyInfo.Title)]
[assembly: AssemblyDescription(AssemblyInfo.Description)]
[assembly: AssemblyDefaultAlias(AssemblyInfo.DefaultAlias)]
[assembly: AssemblyProduct(AssemblyInfo.ProductName)]
[assembly: AssemblyVersion(AssemblyInfo.ProductVersion)]
[assembly: AssemblyInformationalVersion(AssemblyInfo.ProductVersion)]

namespace MELMEREN
{
	class AssemblyInfo
	{
		public const string Title = "MELMEREN.CodeCompletion.dll";
		public const string Description = "MELMEREN.CodeCompletion.dll";
		public const string DefaultAlias = "MELMEREN.CodeCompletion.dll";
		public const string ProductName = "MELMEREN Runtime Library";
		public const string ProductVersion = "1.0.*";
		public const Boolean ComVisible = false;
		public const Boolean CLSCompliant = false;
	}
}
