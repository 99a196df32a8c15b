using System;

namespace MELMEREN
{
	using MELMEREN.Localization;
	using MELMEREN.Localization.Data;

	sealed internal class CompanyInfo
	{
		public const string Company = "MELMEREN Systems";
		public const string Copyright = @"Copyright (C) MELMEREN Systems 2003-2010. All rights reserved.";
		public const string Trademark		= "";

		public const string RuntimeAssemblyProduct	= "MELMEREN Runtime Library";

		/// <summary>
		/// This concatenation only compiles if EnvironmentConstants.Environment is itself a const
		/// string.
		/// </summary>
		public const string Configuration		= "MELMEREN Library build environment is " + EnvironmentConstants.Environment + ".";

		private CompanyInfo() {}
	}
}
