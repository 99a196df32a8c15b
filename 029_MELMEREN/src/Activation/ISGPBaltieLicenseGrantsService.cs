/*
 * Interface reporting license grants: whether creating an executable is allowed (read-only) and a
 * ProfiMode flag that callers may also set.
 */
namespace MELMEREN.Activation
{
	using System.ComponentModel;

	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	public interface ISGPBaltieLicenseGrantsService
	{
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		bool CanCreateExe
		{
			get;
		}
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		bool ProfiMode
		{
			get; 
			set;
		}
	}
}
