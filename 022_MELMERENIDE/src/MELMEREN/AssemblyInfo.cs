using System.Reflection;
using System.Security;
using System.Security.Policy;
using System.Security.Permissions;
using System.Resources;
using MELMEREN;
using MELMEREN.XUtility;

[assembly:AssemblyTitle(AssemblyInfo.Title)]
[assembly:AssemblyDescription(AssemblyInfo.Description)]
[assembly:AssemblyConfiguration("")]
[assembly:AssemblyCompany("")]
[assembly:AssemblyProduct(AssemblyInfo.ProductName)]
[assembly:AssemblyCopyright("")]
[assembly:AssemblyTrademark("")]
[assembly:AssemblyCulture("")]
[assembly:AssemblyKeyName("")]
[assembly:AssemblyKeyFile("")]

[assembly:AssemblyVersion(AssemblyInfo.ProductVersion)]
[assembly:AssemblyDelaySign(false)]
[assembly:XBuildDate]

namespace MELMEREN {
	internal class AssemblyInfo {
		public const string Title="MELMEREN.IDE.Core.dll";
		public const string Description="MELMEREN.IDE.Core.dll";
		public const string DefaultAlias="MELMEREN.IDE.Core.dll";
		public const string ProductName="MELMEREN Runtime Library";
		public const string ProductVersion="1.0.*";
		public const bool ComVisible=false;
		public const bool CLSCompliant=false;
	}
}
