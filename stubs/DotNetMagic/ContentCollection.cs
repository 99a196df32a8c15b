// Stand-in for Crownwood DotNetMagic's Docking.ContentCollection: the contents of a DockingManager.
using System.Collections;

namespace Crownwood.DotNetMagic.Docking
{
	/// <summary>
	/// The contents a <see cref="DockingManager"/> manages. An added content is shown; a removed one
	/// is taken out of the container.
	/// </summary>
	public class ContentCollection : CollectionBase
	{
		private readonly DockingManager manager;

		internal ContentCollection(DockingManager manager)
		{
			this.manager = manager;
		}

		public Content this[int index]
		{
			get { return (Content)List[index]; }
		}

		public int Add(Content content)
		{
			return List.Add(content);
		}

		public bool Contains(Content content)
		{
			return List.Contains(content);
		}

		/// <summary>
		/// Finds the content saved under <paramref name="uniqueName"/>, or null.
		/// </summary>
		public Content this[string uniqueName]
		{
			get
			{
				foreach (Content content in List)
				{
					if (content.UniqueName == uniqueName)
						return content;
				}
				return null;
			}
		}

		protected override void OnInsertComplete(int index, object value)
		{
			manager.ShowContent((Content)value);
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			manager.Detach((Content)value);
		}

		protected override void OnClear()
		{
			foreach (Content content in List)
				manager.Detach(content);
		}
	}
}
