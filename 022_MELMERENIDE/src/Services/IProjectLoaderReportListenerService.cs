using System;

using MELMEREN.SourceCode.Project;

namespace MELMEREN.IDE.Services
{
	/// <summary>
	/// The report listener registered while the project service loads a project: it collects the
	/// loader's reports, which the source code report form shows once loading has ended.
	/// </summary>
	public interface IProjectLoaderReportListenerService : IReportListenerService
	{
	}
}
