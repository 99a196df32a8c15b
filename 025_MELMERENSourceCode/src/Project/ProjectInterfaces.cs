/*
 * Declares contracts around building projects. They cover callbacks a batch build UI receives per
 * project and configuration, lookups that map a source position or object to a CodeLocation, and
 * compiler error localization. They also cover dirty tracking, report collection, and satellites
 * persisted as XML.
 */
using System;
using System.CodeDom.Compiler;
using System.Threading;
using MELMEREN.SourceCode.Languages;
using MELMEREN.SourceCode.UserData;
using MELMEREN.XUtility;

namespace MELMEREN.SourceCode.Project
{
	public interface IBatchBuildUIProviderService : IXService, IDisposable
	{
		/// <summary>
		/// Receives a thread and the array of projects to compile.
		/// </summary>
		void OnActivated(Thread thread, Project[] projectForCompile);
		void OnFinished();
		void OnProjectCompiling(Project project, ProjectConfiguration configuration);
		/// <summary>
		/// Unlike OnProjectCompiling, this also receives the CompilerResults for that project and
		/// configuration.
		/// </summary>
		void OnProjectCompiled(Project project, ProjectConfiguration configuration, CompilerResults compileResults);
		void SetStatus(Project project, float percents, string message);
	}

	public interface IBuildSourceFile
	{
		string FileName { get; }

		CodeLocation LocateObjectInCompiledTable(int column, int line);
		/// <summary>
		/// This overload also returns a second location through beforeLocation, beside the matched
		/// one.
		/// </summary>
		CodeLocation LocateObjectInCompiledTable(int column, int line, out CodeLocation beforeLocation);
		CodeLocation LocateObjectInCompiledTable(object responsibleObject);
		CodeLocation LocateObjectInLastTable(object responsibleObject);
		CodeLocation LocateObjectInLastTable(int column, int line);
		CodeLocation LocateObjectInLastTable(int column, int line, out CodeLocation beforeLocation);
	}

	public interface ICompilerErrorLocalizatorService : IXService, IDisposable
	{
		void Localize(CompilerError error, ILanguage currentLanguage);
	}

	public interface IIsDirtyTracker : IDisposable
	{
		void UpdateTracker(object responsibleObject);
		void ResetTracker();
		bool IsDirtyTracked { get; }
	}

	public interface IProjectBuildAdapter
	{
		bool KeepTemporaryFilesAlive { get; set; }
	}

	public interface IProjectInitializerProviderService : IXService, IDisposable
	{
		string UntitledAssemblyName { get; }
	}

	public interface IProjectSaverToolInfo
	{
		string ToolId { get; }
		int BuildVersion { get; }
		int RevisionVersion { get; }
	}

	public interface IReportListenerService : IXService, IDisposable
	{
		void AddReport(Report report);
	}

	/// <summary>
	/// Combines IXmlSaverParticipant and IXmlLoaderParticipant, so one object both writes and reads
	/// its XML, and it is identified by a Guid string.
	/// </summary>
	public interface ISatellite : IXmlSaverParticipant, IXmlLoaderParticipant
	{
		string Guid { get; }
	}

	public interface IToolVersionProvider
	{
		Version GetToolVersion();
	}
}
