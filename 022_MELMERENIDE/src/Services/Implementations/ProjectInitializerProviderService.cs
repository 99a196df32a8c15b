/*
 * Supplies the default assembly name for new untitled projects by delegating to
 * FileNameUtility.GetSafeProjectName, and holds no state.
 */
using MELMEREN.XUtility;
using MELMEREN.SourceCode.Project;

using MELMEREN.IDE.Utilities;
using System.Windows.Forms;
using MELMEREN.IDE.Controls;

namespace MELMEREN.IDE.Services.Implementations
{
	/// <summary>
	/// Summary description for ProjectInitializerProviderService.
	/// </summary>
	public class ProjectInitializerProviderService : AbstractXService, IProjectInitializerProviderService
	{
		#region IProjectInitializerProviderService Members

		public string UntitledAssemblyName
		{
			// Worked out again on each read, not cached.
			get {return FileNameUtility.GetSafeProjectName();}
		}

		#endregion
	}
}
