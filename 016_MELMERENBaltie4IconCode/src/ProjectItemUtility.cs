/*
 * Static helpers that find the icon-code class and its direct content in a project. The current
 * project comes from the project service. The icon-code item is the first project item that has a
 * root namespace, and the class is the first IconCodeClass one namespace level below that root.
 */
using System;

using MELMEREN.XUtility;
using MELMEREN.IDE;
using MELMEREN.IDE.Services;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.Project;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
	public class ProjectItemUtility
	{
		/// <summary>
		/// Private constructor, since the type only has static methods.
		/// </summary>
		private ProjectItemUtility()
		{ }

		/// <summary>
		/// Returns null, instead of throwing, when the project service or its current project is
		/// missing.
		/// </summary>
		public static IconCodeClass GetCurrentIconCodeClass()
		{
			IProjectService projectService = (IProjectService) XServiceManager.Services.GetService(typeof(IProjectService));
			if (projectService == null || projectService.CurrentProject == null)
				return null;
			
			return GetIconCodeClass(projectService.CurrentProject);
		}
		
		/// <summary>
		/// If no project item has a root namespace, the inner overload receives null and throws
		/// ArgumentNullException.
		/// </summary>
		public static IDirectContent GetDirectContent(Project project)
		{
			if (project == null)
				throw new ArgumentNullException("project");

			return GetDirectContent(GetIconCodeProjectItem(project));
		}
		
		/// <summary>
		/// A direct content placed straight in the root namespace comes first. Otherwise the
		/// class's DirectClassContent is returned, which that getter creates if it is missing.
		/// </summary>
		public static IDirectContent GetDirectContent(ProjectItem projectItem)
		{
			if (projectItem == null)
				throw new ArgumentNullException("projectItem");
		
			foreach (INamespaceMember member in projectItem.RootNamespace.Members)
				if (member is IDirectContent)
					return (IDirectContent) member;
					
			IconCodeClass theClass = GetIconCodeClass(projectItem);
			if (theClass != null)
				return theClass.DirectClassContent;
				
			return null;
		}
		
		public static ProjectItem GetIconCodeProjectItem(Project project)
		{
			if (project == null)
				throw new ArgumentNullException("project");
		
			foreach (ProjectItem projectItem in project.ProjectItems)
				if (projectItem.RootNamespace != null)
					return projectItem;
			return null;
		}
		
		/// <summary>
		/// Returns null when no item qualifies, because the ProjectItem overload accepts null.
		/// </summary>
		public static IconCodeClass GetIconCodeClass(Project project)
		{
			return GetIconCodeClass(GetIconCodeProjectItem(project));			
		}
		
		public static IconCodeClass GetIconCodeClass(ProjectItem projectItem)
		{
			if (projectItem == null || projectItem.RootNamespace == null)
				return null;
		
			// Looks only in namespaces directly inside the root, so a class placed in the root
			// itself or nested deeper is not found.
			foreach (INamespaceMember member in projectItem.RootNamespace.Members)
				if (member is Namespace)
					foreach (INamespaceMember member2 in ((Namespace) member).Members)
						if (member2 is IconCodeClass)
							return (IconCodeClass) member2;
				
			return null;
		}
	}
}
