using System;

using MELMEREN.XUtility;

namespace MELMEREN.IDE.Services
{
	/// <summary>
	/// This interface provides the properties required for the properties service
	/// </summary>
	public interface IPropertyService : IXService
	{
		/// <summary>
		/// The user settings
		/// </summary>
		XUserSettings.Key RootKey { get; }

		/// <summary>
		/// Retrieves the main node of the
		/// property service.
		/// </summary>
		[Obsolete("Use RootKey instead of this parameter-less method.")]
		XUserSettings.Key GetPropertyKey( );
	}
}
