/*
 * Exposes one read-only license flag, ExeLicense, and is hidden from editor member lists by
 * EditorBrowsable.
 */
namespace MELMEREN.Activation
{
	using System.ComponentModel;

	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	public interface ISGPRTLLicenseGrantsService
	{
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		bool ExeLicense
		{
			get;
		}
	}
}
