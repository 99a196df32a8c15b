using System.Resources;
using System.Security.Cryptography;

namespace MELMEREN
{
	/// <summary>
	/// Build-wide constants for assembly attributes; the private constructor prevents instances.
	/// </summary>
	internal sealed class CompanyInfo {
		/// <summary>The name of the company..</summary>
		public const string Company		 = "MELMEREN Systems";
		/// <summary>The copyright of the assemby.</summary>
		public const string Copyright	 = "Copyright (C) MELMEREN Systems 2003-2010. All rights reserved.";
		/// <summary>The trademark of the assemby.</summary>
		public const string Trademark	 = "";
		
		/// <summary>The runtime assembly product name.</summary>
		public const string RuntimeAssemblyProduct	= "MELMEREN Runtime Library";

		/// <summary>The configuration of this build is Retail..</summary>
		public const string Configuration		 = "MELMEREN Library build environment is Retail.";

		private CompanyInfo() {}
	}
}
