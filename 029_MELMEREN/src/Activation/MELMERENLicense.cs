using System;
using System.ComponentModel;

namespace MELMEREN.Activation
{
	/// <summary>
	/// The licence <see cref="MELMERENLicenseProvider"/> hands to a licensed component. A
	/// licence made while <see cref="GenerateNoLicense"/> is raised says that no licence is
	/// held: its <see cref="LicenseKey"/> is null.
	/// </summary>
	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	public class MELMERENLicense : License
	{
		#region Fields and ctor
		/// <summary>
		/// Raised by a component around its <see cref="LicenseManager.Validate(Type, object)"/>
		/// call when it runs without a licence; the provider then hands back a licence that
		/// holds none instead of failing.
		/// </summary>
		private static bool generateNoLicense;

		private string licenseKey;

		/// <summary>
		/// Makes a licence with the given key; a null key means that no licence is held.
		/// </summary>
		internal MELMERENLicense(string licenseKey)
		{
			this.licenseKey = licenseKey;
		}
		#endregion

		#region Properties
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public static bool GenerateNoLicense
		{
			get { return generateNoLicense; }
			set { generateNoLicense = value; }
		}

		/// <summary>
		/// The key of the licence, or null when no licence is held.
		/// </summary>
		public override string LicenseKey
		{
			get { return licenseKey; }
		}

		#endregion

		#region Dispose
		public override void Dispose()
		{
			licenseKey = null;
		}
		#endregion
	}
}
