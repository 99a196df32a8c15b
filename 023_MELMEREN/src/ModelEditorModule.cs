using System;

namespace MELMEREN
{

	internal sealed class CompanyInfo
	{
		public const string Company = "MELMEREN Systems";
		public const string Copyright = "Copyright (C) MELMEREN Systems 2003-2010. All rights reserved.";
		public const string Trademark = "";
		public const string RuntimeAssemblyProduct = "MELMEREN Runtime Library";
		public const string Configuration = "MELMEREN Library build environment is Retail DEMO.";

		/// <summary>
		/// The private constructor means no instance can be made, so the class only carries
		/// constants.
		/// </summary>
		private CompanyInfo() { }
	}


	/// <summary>
	/// Unlike CompanyInfo, this class is neither sealed nor given a private constructor.
	/// </summary>
	internal class AssemblyInfo
	{
		public const string Title = "MELMEREN.ModelEditor.dll";
		public const string Description = "MELMEREN.ModelEditor.dll";
		public const string DefaultAlias = "MELMEREN.ModelEditor.dll";
		public const string ProductName = "MELMEREN ModelEditor";
		public const string ProductVersion = "1.0.*";

		public const bool ComVisible = false;
		public const bool CLSCompliant = false;
	}
}
