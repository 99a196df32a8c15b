using System;
using System.ComponentModel;

namespace MELMEREN.Activation
{
	/// <summary>
	/// Licence provider of the runtime's licensed components. No licence key is stored on this
	/// machine (activation has no server that could grant one), so no licensed licence is ever
	/// found: while <see cref="MELMERENLicense.GenerateNoLicense"/> is raised the component gets a
	/// licence that says no licence is held, otherwise it gets none.
	/// </summary>
	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	public class MELMERENLicenseProvider : LicenseProvider
	{
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
		{
			if (MELMERENLicense.GenerateNoLicense)
			{
				return new MELMERENLicense(null);
			}
			if (allowExceptions)
			{
				throw new LicenseException(type, instance);
			}
			return null;
		}
	}
}
