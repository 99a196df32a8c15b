namespace MELMEREN
{
	/// <summary>Contains various application-specific information about the current build environment.</summary>
	internal sealed class CompanyInfo
	{
		/// <summary>The name of the company who owns the software.</summary>
		public const string Company = @"MELMEREN Systems";
		/// <summary>The copyright notice of the software.</summary>
		public const string Copyright = @"Copyright (C) MELMEREN Systems 2003-2010. All rights reserved.";
		/// <summary>The trademark attributed to the software, if any.</summary>
		public const string Trademark = @"";
		/// <summary>
		/// Product name used for the runtime library assembly.
		/// </summary>
		public const string RuntimeAssemblyProduct = @"MELMEREN Runtime Library";
		/// <summary>The build configuration in conjunction with which the software is distributed.
		/// Usually a descriptive string.</summary>
		public const string Configuration = @"MELMEREN Library build environment is Retail.";
		/// <summary>
		/// A private constructor, so the class only holds constants.
		/// </summary>
		private CompanyInfo()
		{
		}
	}
}
