using System;
using System.IO;
using System.Text;
using System.ComponentModel;
using MELMEREN.XUtility;
using MELMEREN.SourceCode.Project;

namespace MELMEREN.IDE.Services
{
	/// <summary>
	/// This interface describes the paramters to a project that need to
	/// be captured when a project is created from a template.
	/// </summary>
	public interface IProjectService : IXService
	{
		#region Creating new project
		/// <summary>
		/// This method creates a new project using the template that has been set for the
		/// Project Service using the properties.
		/// </summary>
		bool CreateNewProject( );
		
		/// <summary>
		/// This method creates a new project using the specified template.
		/// This method will override the DefaultTemplateName.
		/// </summary>
		bool CreateNewProject( string templateName );
		#endregion // Creating new project

		#region Loading project
		/// <summary>
		/// This method loads a pre-existing project and sets it as the
		/// current project. This picks the loading encoding from the LoadingEncoding.
		/// </summary>
		bool LoadProject( );

		/// <summary>
		/// This method loads a pre-existing project and sets it as the
		/// current project.
		/// </summary>
		bool LoadProject( string fileName );

		/// <summary>
		/// This method loads a pre-existing project and sets it as the
		/// current project. It uses the TextReader instead of a filename.
		/// This is mainly used for reading a project from the clipboard.
		/// </summary>
		bool LoadProject( TextReader reader );
		#endregion // Loading project

		#region Saving project
		/// <summary>
		/// This method saves the current project to its file, asking for a file
		/// when the project has none yet.
		/// </summary>
		bool SaveProject( );

		/// <summary>
		/// This method asks for a file and saves the current project to it.
		/// </summary>
		bool SaveProjectAs( );
		#endregion // Saving project

		#region Closing tproject
		/// <summary>
		/// This method closes the current project if one exists.
		/// </summary>
		bool CloseProject( );
		#endregion

		#region Default properties
		/// <summary>
		/// This property gets or sets the DefaultTemplateName.
		/// </summary>
		string DefaultTemplateName { get; set;}
		#endregion

		#region Events that are raised at various stages
		/// <summary>
		/// This event is raised when before a project is about to be closed.
		/// This can be noticed to see if the user wants to delete the project
		/// or not.
		/// </summary>
		event CancelEventHandler ClosingProject;
		#endregion

		#region Current Project
		/// <summary>
		/// This property gets or sets the CurrentProject.
		/// </summary>
		Project CurrentProject { get; set; }
		
		/// <summary>
		/// This event is raised just after the project is changed.
		/// </summary>
		event EventHandler ProjectChanged;

		/// <summary>
		/// This event is raised just before the project is changed.
		/// </summary>
		event EventHandler ProjectChanging;
		#endregion
		
		#region Read-only functions
		/// <summary>
		/// Queries the template name of the current template. If the selected
		/// item is not a project type, then this property is invalid.
		/// </summary>
		string CurrentTemplateName { get; }

		/// <summary>
		/// Queries the template category of the current template.
		/// </summary>
		string CurrentTemplateCategory { get; }
		#endregion

		#region Loading encoding
		/// <summary>
		/// The encoding to be used when the file is being loaded.
		/// </summary>
		Encoding LoadingEncoding { get; set; }
		#endregion

		#region Saving encoding
		/// <summary>
		/// The encoding to be used when the file is being saved.
		/// </summary>
		Encoding SavingEncoding { get; set; }
		#endregion

		#region Project's state
		/// <summary>
		/// This property returns whether the project has been changed
		/// since the project has been saved or not.
		/// </summary>
		bool IsProjectDirty { get; }
		#endregion
	}
}
