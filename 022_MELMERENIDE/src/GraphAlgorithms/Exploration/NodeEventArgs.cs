using System;
using System.ComponentModel;
using System.Collections.Generic;

namespace MELMEREN.IDE.GraphAlgorithms.Exploration
{
	/// <summary>
	/// Carries the explored node of a search event.
	/// </summary>
	public class NodeEventArgs : EventArgs
	{
		private ExploreItem node;

		/// <summary>
		/// The explored ExploreItem; the raw graph node is Node.CurrentNode.
		/// </summary>
		public ExploreItem Node
		{
			get
			{
				return node;
			}
		}

		public NodeEventArgs(ExploreItem node)
		{
			this.node = node;
		}
	}

	/// <summary>
	/// Carries the explored node of a search event that can be cancelled.
	/// </summary>
	public class NodeCancelEventArgs : CancelEventArgs
	{
		private ExploreItem node;

		public ExploreItem Node
		{
			get
			{
				return node;
			}
		}

		public NodeCancelEventArgs(ExploreItem node, bool cancel) : base(cancel)
		{
			this.node = node;
		}
	}

	/// <summary>
	/// Collects the neighbour nodes of the explored node.
	/// </summary>
	public class PopulateNodesEventArgs : NodeEventArgs
	{
		private List<object> nodes;

		/// <summary>
		/// Starts empty. Null entries make the depth-first search throw InvalidOperationException.
		/// </summary>
		public List<object> Nodes
		{
			get
			{
				return nodes;
			}
		}

		public PopulateNodesEventArgs(ExploreItem node) : base(node)
		{
			nodes = new List<object>();
		}
	}
}
