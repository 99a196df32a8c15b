using System;
using MELMEREN.SourceCode.Project;
using MELMEREN.XUtility;

namespace MELMEREN.IDE.Services
{
	/// <summary>
	/// This services provides functions to keep track of the
	/// current solution in memory and manipulate the current solution.
	/// </summary>
	public interface ISolutionService : IXService
	{
		/// <summary>
		/// This property gets the current solution from the
		/// application.
		/// </summary>
		Solution Solution { get; }
		
		/// <summary>
		/// This event is raised just after the Solution is changed.
		/// </summary>
		event EventHandler SolutionChanged;

		/// <summary>
		/// This event is raised just before the Solution is changed.
		/// </summary>
		event EventHandler SolutionChanging;
	}
}
