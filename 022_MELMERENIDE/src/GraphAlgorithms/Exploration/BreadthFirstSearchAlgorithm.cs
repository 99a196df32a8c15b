/*
 * Explores a graph breadth-first from one node, driven entirely by events from the base class.
 * Each dequeued item raises either a closed-hit or a fresh-hit event. A fresh item is opened, its
 * children are fetched through PopulateNodes and queued, and then it is closed. Setting Cancel on
 * either hit event stops the search.
 */
using System;
using System.Collections;

namespace MELMEREN.IDE.GraphAlgorithms.Exploration
{
	public class BreadthFirstSearchAlgorithm : AbstractSearchAlgorithm
	{
		/// <summary>Creates a new BreadthFirstSearchAlgorithm instance.</summary>
		public BreadthFirstSearchAlgorithm()
		{
		}

		protected override void OnRun(object firstNode)
		{
			if (firstNode == null)
			{
				throw new ArgumentNullException("firstNode");
			}

			//
			// algorithm
			//
			Queue queue = new Queue();
			// A node counts as visited when it is dequeued, not when it is enqueued, so the same
			// node can be queued several times and each extra copy raises ClosedNodeHit.
			Hashtable opened = new Hashtable();

			queue.Enqueue(CreateExploreItem(firstNode, null));
			ExploreItem finalExploreItem = null;
			while (queue.Count != 0)
			{
				ExploreItem item = finalExploreItem = (ExploreItem)queue.Dequeue();

				NodeCancelEventArgs ncEvent = new NodeCancelEventArgs(item, false);
				if (opened[item.CurrentNode] != null)
				{
					OnClosedNodeHit(ncEvent);
					if (ncEvent.Cancel)
					{
						break;
					}
					else
					{
						// Cleared so that, if the queue then runs empty, no path is resolved from
						// an already visited node.
						finalExploreItem = null;
					}

					continue;
				}

				OnFreshNodeHit(ncEvent);
				if (ncEvent.Cancel)
				{
					break;
				}

				// inform anyone interested that we are in state "open"
				OnNodeOpened(new NodeEventArgs(item));

				// add to "opened"-list
				opened.Add(item.CurrentNode, item);

				PopulateNodesEventArgs popEvent = new PopulateNodesEventArgs(item);
				OnPopulateNodes(popEvent);
				foreach (object child in popEvent.Nodes)
				{
					if (child == null)
					{
						throw new InvalidOperationException("Cannot enqueue <null> node");
					}

					queue.Enqueue(CreateExploreItem(child, item));
				}
				popEvent.Nodes.Clear();

				// inform anyone interested that we left the state "open"
				OnNodeClosed(new NodeEventArgs(item));
			} // while queue is not empty and not cancelled

			// Walks from the last item back through PrevItem to the first node, whose PrevItem is
			// null, reporting each step on the way.
			if (finalExploreItem != null && PathResolvingEnabled)
			{
				while (finalExploreItem != null)
				{
					OnPathResolvedCallback(new NodeEventArgs(finalExploreItem));
					finalExploreItem = finalExploreItem.PrevItem;
				}
			}
		}
	}
}
