/*
 * Base document that binds one required project item to a collection of editors owned by this
 * document. The same project item is returned as the build source file. Disposing disposes every
 * editor, empties the collection and drops both references.
 */
using System;
using MELMEREN.SourceCode.Project;
using System.Windows.Forms;

namespace MELMEREN.IDE.DocumentManagement
{
	public abstract class AbstractDocument : DisposableObject, IDocument
	{
		IDocumentEditorCollection editors;
		ProjectItem projectItem;

		public AbstractDocument(ProjectItem projectItem)
		{
			if (null == projectItem)
				throw new ArgumentNullException("projectItem");
			this.projectItem = projectItem;
			
			// create the list of editors
			editors = new DocumentEditorCollection(this);
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			// The loop casts every editor to IDisposable, so each item in the collection must
			// implement it.
			if (disposing)
			{
				// 1. dispose all editors
				foreach (IDisposable disposable in editors)
					disposable.Dispose();

				// 2. clear editors
				editors.Clear();
				// After disposal both Editors and ProjectItem return null.
				editors = null;

				// remove reference to project item
				projectItem = null;
			}
		}

		public IDocumentEditorCollection Editors
		{
			get { return editors; }
		}

		#region IDocument Members

		public SourceCode.Project.IBuildSourceFile BuildSourceFile
		{
			get { return projectItem; }
		}

		#endregion

		public ProjectItem ProjectItem
		{
			get { return projectItem; }
		}
	}
}
