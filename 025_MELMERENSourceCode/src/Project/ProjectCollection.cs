using System;

namespace MELMEREN.SourceCode.Project
{
	/// <summary>
	/// The projects of a solution; OnValidate rejects anything that is not a Project.
	/// </summary>
	public class ProjectCollection : UserData.DataObject.DataObjectCollection
	{
		public ProjectCollection(Solution solution)
			: base(solution)
		{ }

		public Project this[int index]
		{
			get
			{
				return (Project)this.GetAt(index);
			}
		}

		protected override void OnValidate(object value)
		{
			if (!(value is Project))
			{
				throw new ArgumentOutOfRangeException("value");
			}
			base.OnValidate(value);
		}

		/// <summary>
		/// A project added to the collection belongs to its solution.
		/// </summary>
		protected override void OnInsert(int index, object value)
		{
			base.OnInsert(index, value);
			((Project)value).solution = (Solution)this.owner;
		}

		protected override void OnRemove(int index, object value)
		{
			base.OnRemove(index, value);
			((Project)value).solution = null;
		}
	}
}
