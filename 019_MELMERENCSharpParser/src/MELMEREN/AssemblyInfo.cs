using System;
using System.Reflection;
using System.Runtime.InteropServices;

//
// General Information about an assembly is controlled through the following 
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.
//
[assembly: AssemblyTitle(MELMEREN.AssemblyInfo.Title)]
[assembly: AssemblyDescription(MELMEREN.AssemblyInfo.Description)]
[assembly: AssemblyDefaultAlias(MELMEREN.AssemblyInfo.DefaultAlias)]
[assembly: AssemblyCulture("")]
[assembly: AssemblyProduct(MELMEREN.AssemblyInfo.ProductName)]
[assembly: AssemblyVersion(MELMEREN.AssemblyInfo.ProductVersion)]
[assembly: ComVisible(MELMEREN.AssemblyInfo.ComVisible)]
[assembly: CLSCompliant(MELMEREN.AssemblyInfo.CLSCompliant)]

namespace MELMEREN
{
	/// <summary>
	/// Contains basic information about the assembly.
	/// </summary>
	class AssemblyInfo
	{
		public const string Title = "MELMEREN.CSharpParser.dll";
		public const string Description = "MELMEREN.CSharpParser.dll";
		public const string DefaultAlias = "MELMEREN.CSharpParser.dll";
		public const string ProductName = "MELMEREN Runtime Library";
		public const string ProductVersion = "1.0.*";
		public const bool ComVisible = false;
		public const bool CLSCompliant = false;
	}
}
