/*
 * Base control for editors of project properties. Each public load overload reduces its input to a
 * name and value and passes it to the protected name/value method. Derived editors override that
 * method for the property names they handle, because the base version rejects every name. Edits
 * are reported through an event whose add and remove are synchronized.
 */
using System;

using MELMEREN.SourceCode.Project;
using MELMEREN.Windows.Forms;

namespace MELMEREN.IDE.Controls
{
	public class ProjectPropertiesEditorBase : LocalizationUserControl
	{
		public virtual void LoadProjectProperties(Project project)
		{
		}

		public void LoadProjectProperty(Property projectProperty)
		{
			if (projectProperty == null) throw new ArgumentNullException("projectProperty");
						
			LoadProjectProperty(projectProperty.Name, projectProperty.Value);
		}

		public void LoadProjectProperty(Project project, string propertyName)
		{
			if (propertyName == null) throw new ArgumentNullException("propertyName");

			// A null project does not throw; the property is loaded with a null value instead.
			LoadProjectProperty(propertyName, project != null ? project.Properties[propertyName].Value : null);
		}

		protected virtual void LoadProjectProperty(string propertyName, object value)
		{
			if (propertyName == null) throw new ArgumentNullException("propertyName");

			// Overrides should handle their own property names without calling this base, which
			// throws for any name that reaches it.
			throw new InvalidOperationException("Property is not registred.");
		}

		public virtual void SaveProjectProperties(Project project)
		{
		}

		private ProjectPropertyChangeEventHandler ProjectPropertyChange_;

		public event ProjectPropertyChangeEventHandler ProjectPropertyChange
		{
			// Synchronized add and remove lock on the instance, so concurrent subscribers cannot
			// lose each other's combined delegate.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				this.ProjectPropertyChange_ = (ProjectPropertyChangeEventHandler)
					Delegate.Combine(this.ProjectPropertyChange_, value);
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				this.ProjectPropertyChange_ = (ProjectPropertyChangeEventHandler)
					Delegate.Remove(this.ProjectPropertyChange_, value);
			}
		}

		protected void FireProjectPropertyChange(ProjectPropertyChangeEventArgs e)
		{
			// The handler is copied to a local first, so a remove on another thread between the
			// null check and the call cannot null it out.
			ProjectPropertyChangeEventHandler handler = this.ProjectPropertyChange_;
			if (handler != null)
				handler(this, e);
		}
	}
}
