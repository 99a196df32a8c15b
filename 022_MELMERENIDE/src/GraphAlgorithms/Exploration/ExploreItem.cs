namespace MELMEREN.IDE.GraphAlgorithms.Exploration
{
	/// <summary>
	/// Holds a node visited by a search together with its state and predecessor.
	/// </summary>
	public class ExploreItem
	{
		public readonly object CurrentNode;

		// 0 = fresh, 1 = open, 2 = closed
		internal int state;

		/// <summary>
		/// Null only for the item of the first node.
		/// </summary>
		private ExploreItem prevItem;

		public bool IsFresh
		{
			get
			{
				return state == 0;
			}
		}

		public bool IsOpen
		{
			get
			{
				return state == 1;
			}
		}

		public bool IsClosed
		{
			get
			{
				return state == 2;
			}
		}

		public ExploreItem PrevItem
		{
			get
			{
				return prevItem;
			}
			set
			{
				prevItem = value;
			}
		}

		public ExploreItem(object current, ExploreItem prev)
		{
			CurrentNode = current;
			PrevItem = prev;
		}
	}
}
