namespace MELMEREN
{
	/// <summary>
	/// The master information file containing all global constants such
	/// as company name, and copyright.
	/// </summary>
	internal sealed class CompanyInfo
	{
		/// <summary>
		/// Company name used in version infomration.
		/// </summary>
		public const string Company = "MELMEREN Systems";

		/// <summary>
		/// Copyright information used in version infomration.
		/// </summary>
		public const string Copyright = "Copyright (C) MELMEREN Systems 2003-2010. All rights reserved.";

		/// <summary>
		/// Trademark information used in version infomration.
		/// </summary>
		public const string Trademark = "";
		
		/// <summary>
		/// Product name used runtime library version information.
		/// </summary>
		public const string RuntimeAssemblyProduct = "MELMEREN Runtime Library";

		/// <summary>
		/// Built envininment description tag.
		/// </summary>
		public const string Configuration = "MELMEREN Library build environment is Retail.";
		
		/// <summary>
		/// Hide the default empty constructor of the class, we never want any instances of
		/// this class to be created.
		/// </summary>
		private CompanyInfo()
		{
		}
	}
}
