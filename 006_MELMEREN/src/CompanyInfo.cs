namespace MELMEREN
{
	/// <summary>
	///	Information based on configuration - release/debug
	/// </summary>
	sealed class CompanyInfo
	{
        /// <summary>
        /// These are const, so their values are compiled into referencing assemblies. Changing them
        /// requires rebuilding those assemblies too.
        /// </summary>
        public const string Company = "MELMEREN Systems";
        public const string Copyright = "Copyright (C) MELMEREN Systems 2003-2010. All rights reserved.";
        public const string Trademark = "";
		public const string RuntimeAssemblyProduct = "MELMEREN Runtime Library";
        public const string Configuration = "MELMEREN Library build environment is Retail.";

		#region Constructor

		// private constructor disallows instances     
		private CompanyInfo() { } 
 
		#endregion 

	}
}
