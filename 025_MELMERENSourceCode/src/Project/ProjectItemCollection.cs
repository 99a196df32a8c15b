/*
 * Holds ProjectItem objects for a Project in a DataObject.DataObjectCollection, with typed
 * wrappers that pass straight to the base list and a validation hook that turns away any other
 * type.
 */
using System;
using System.ComponentModel;
using MELMEREN.SourceCode.UserData;
using MELMEREN.XUtility;

namespace MELMEREN.SourceCode.Project
{		
	public class ProjectItemCollection : DataObject.DataObjectCollection {
	
		public ProjectItemCollection(Project project) :  base(project) { }
		
		public ProjectItem this[int index] { 
			get { 
				return (ProjectItem) GetAt(index);
			}
		}
		
		/// <summary>
		/// Runs when items enter the list; anything that is not a ProjectItem throws before the
		/// base validation runs.
		/// </summary>
		protected override void OnValidate(object value) {
			
			if (!(value is ProjectItem)) {
				throw new ArgumentOutOfRangeException("value is typeof" + value.GetType().FullName);
			}
			
			base.OnValidate (value);
		}
		public int Add(ProjectItem value) {
			return base.Add(value);
		}

		public bool Contains(ProjectItem value) {
			return base.Contains(value);
		}

		public int IndexOf(ProjectItem value) {
			return base.IndexOf(value);
		}

		public ProjectItem[] ToArray()
		{
			// Copies the inner list into a new array typed as ProjectItem[].
			return (ProjectItem[])XCollectionUtility.ToArray(InnerList, typeof(ProjectItem));
		}
		
		public void Insert(int index, ProjectItem value) {
			base.Insert(index, value);
		}
		public void Remove(ProjectItem value) {
			base.Remove(value);
		}
	
	
	}
}
