/*
 * Runs an iterative depth-first search over a graph whose edges come from PopulateNodes handlers,
 * keeping a stack of ExploreItem entries and a table that maps each node to its single entry. An
 * item is pushed fresh and opened when popped. It is then pushed back below its fresh children, so
 * it pops again once they are done and is closed. When the loop ends, the item it stopped at is
 * followed back through PrevItem to the start, and each step is reported to PathResolvedCallback.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace MELMEREN.IDE.GraphAlgorithms.Exploration
{
    /// <summary>
	/// Defines a concrete implementation of the Depth First Search algortim.
	/// </summary>
	public class DepthFirstSearchAlgorithm: AbstractSearchAlgorithm
	{
		public DepthFirstSearchAlgorithm()
		{
		}
		
		/// <summary>
		/// Implementation of the Depth First Search algortim.
		/// </summary>
		protected override void OnRun(object firstNode)
		{
            if (firstNode == null)
            {
                throw new ArgumentNullException("firstNode");
            }
            Stack queue = new Stack();
            Hashtable nodes = new Hashtable();
            ExploreItem prevItem = null;
            // The start item has no predecessor, which is what ends the path walk after the loop.
            nodes[firstNode] = prevItem = CreateExploreItem(firstNode, null);

            queue.Push(prevItem);
            prevItem = null;

            // process all nodes and fill the dictionary.
            while (queue.Count != 0) {
                ExploreItem item = prevItem = (ExploreItem)queue.Pop();
                // An open item pops only after every child pushed above it has been handled.
                if (item.IsOpen) {
                    item.state = 2;
                    OnNodeClosed(new NodeEventArgs(item));
                    continue;
                }
                // A closed item pops again when another parent pushed it while it was still fresh.
                if (item.IsClosed) {
                    NodeCancelEventArgs closedEA = new NodeCancelEventArgs(item, false);
                    OnClosedNodeHit(closedEA);
                    if (closedEA.Cancel)
                        break;
                    // Clearing prevItem after a revisit that was not cancelled means no path is
                    // reported if the loop ends here.
                    prevItem = null;
                    continue;
                }
                NodeCancelEventArgs freshEA = new NodeCancelEventArgs(item, false);
                OnFreshNodeHit(freshEA);
                if (freshEA.Cancel)
                    break;
                OnNodeOpened(new NodeEventArgs(item));
                item.state = 1;

                PopulateNodesEventArgs populateEA = new PopulateNodesEventArgs(item);
                OnPopulateNodes(populateEA);
                bool first = true;
                bool cancelled = false;
                foreach (object node in populateEA.Nodes)
                {
                    if (node == null) {
                        throw new InvalidOperationException("Cannot enqueue <null> node");                        
                    }

                    ExploreItem child = (ExploreItem)nodes[node];
                    // A fresh child already in the table keeps the predecessor it got first; only
                    // nodes not yet in the table get the current item as predecessor.
                    if (child == null || child.IsFresh) {
                        if (first) {
                            queue.Push(item);
                            first = false;
                        }
                        ExploreItem tmp = child;
                        if (child == null) {
                            tmp = CreateExploreItem(node, item);
                            nodes.Add(node, tmp);
                        }
                        queue.Push(tmp);
                        continue;
                    }
                    if (child.IsOpen || child.IsClosed) {
                        NodeCancelEventArgs populatedEA = new NodeCancelEventArgs(child, false);
                        OnClosedNodeHit(populatedEA);
                        if (populatedEA.Cancel) {
                            cancelled = true;
                            break;
                        }
                        prevItem = null;
                    }
                }
                if (cancelled)
                    break;
                populateEA.Nodes.Clear();
            }
            // Example: start A, then B, then C, with a FreshNodeHit handler that cancels at C:
            // prevItem is C and the callbacks report C, B and A.
            if (prevItem != null)
            {
                for (; prevItem != null && PathResolvingEnabled; prevItem = prevItem.PrevItem)
                {
                    OnPathResolvedCallback(new NodeEventArgs(prevItem));
                }
            }
            nodes.Clear();
		}
    }
}
