namespace MELMEREN
{
	/// <summary>
	/// Holds company and product constants; the private constructor prevents creating instances.
	/// </summary>
	internal sealed class CompanyInfo
	{
		public const string Company = "MELMEREN Systems";
		public const string Copyright = "Copyright (C) MELMEREN Systems 2003-2010. All rights reserved.";
		/// <summary>
		/// An empty string means no trademark text is supplied.
		/// </summary>
		public const string Trademark	= "";
		public const string RuntimeAssemblyProduct = "MELMEREN Runtime Library";
		public const string Configuration = "MELMEREN Library build environment is Retail.";

		private CompanyInfo()
		{
		}

	}
}
