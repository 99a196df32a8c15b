namespace MELMEREN
{
#pragma warning disable 1591	// disable XML doc warnings

	/// <summary>
	/// Strings describing an assembly.
	/// </summary>
	internal class AssemblyInfo
	{
		public const string Title		 	 = "MELMEREN.TextDocument.dll";
		public const string Description	 	 = "MELMEREN.TextDocument.dll";
		public const string DefaultAlias 	 = "MELMEREN.TextDocument.dll";
		public const string ProductName  	 = "MELMEREN Runtime Library";
		/// <summary>
		/// The asterisk lets the build fill in the remaining version parts automatically.
		/// </summary>
		public const string ProductVersion 	 = "1.0.*";
		public const bool ComVisible		 = false;
		public const bool CLSCompliant		 = true;
	}
	
#pragma warning restore 1591	// enable XML doc warnings
}
