/*
 * Base for search algorithms: Run rejects a null start node and then calls OnBeforeRun, OnRun and
 * OnAfterRun in that order, and a subclass does the traversal in OnRun. During the search the
 * subclass reports each step through the protected On* methods, which raise the matching event
 * only when it has handlers. Handlers take part in the search: PopulateNodes supplies neighbours,
 * the cancelable hit events can stop the run, and PathResolvedCallback receives the resolved path.
 * Events are added and removed under a lock on the instance.
 */
using System;

namespace MELMEREN.IDE.GraphAlgorithms.Exploration
{
	/// <summary>
	/// Is an base class for all of those algorithms that are based on nature of searches.
	/// </summary>
    public abstract class AbstractSearchAlgorithm : IExplorationAlgorithm
	{
		/// <summary>
		/// Held for callers only; nothing in this class reads it.
		/// </summary>
		private object userData;

        /// <summary>
        /// Starts a new search.
        /// </summary>
		public void Run(object firstNode)
		{
			if (firstNode == null)
				throw new ArgumentNullException("firstNode");
            // Each hook gets the same start node, and the base versions of all three do nothing.
            OnBeforeRun(firstNode);
			OnRun(firstNode);
            OnAfterRun(firstNode);
		}

		public object UserData
		{
			get
			{
				return userData;
			}
			set
			{
				userData = value;
			}
		}

        /// <summary>
        /// Every ExploreItem the depth-first search creates comes from here, so a subclass can
        /// override this to return its own ExploreItem subtype.
        /// </summary>
        protected virtual ExploreItem CreateExploreItem(object currentNode, ExploreItem prevItem)
        {
            return new ExploreItem(currentNode, prevItem);
        }

		/// <summary>
		/// This method is called when a new search run is ordered.
		/// </summary>
		/// <param name="firstNode"></param>
		protected virtual void OnRun(object firstNode)
		{
		}

        protected virtual void OnBeforeRun(object firstNode)
        {
        }

        protected virtual void OnAfterRun(object firstNode)
        {
        }

        /// <summary>
        /// True only while PathResolvedCallback has a handler, which lets a search skip walking the
        /// predecessor chain when nobody listens.
        /// </summary>
        protected bool PathResolvingEnabled
        {
            get
            {
                return pathResolvedCallback != null;
            }
        }

        private NodeEventHandler pathResolvedCallback;

        public event NodeEventHandler PathResolvedCallback
        {
            add
            {
                lock(this)
                {
                    pathResolvedCallback += value;
                }
            }
            remove
            {
                lock(this)
                {
                    pathResolvedCallback -= value;
                }
            }
        }

        /// <summary>
        /// Handlers add the neighbours of e.Node to e.Nodes; with no handler the list stays empty
        /// and the search goes no further than the first node.
        /// </summary>
        private PopulateNodesEventHandler populateNodes;

        public event PopulateNodesEventHandler PopulateNodes
        {
            add
            {
                lock(this)
                {
                    populateNodes += value;
                }
            }
            remove
            {
                lock(this)
                {
                    populateNodes -= value;
                }
            }
        }

        /// <summary>
        /// Raised when the search reaches a node it has already opened or closed; setting Cancel to
        /// true ends the search.
        /// </summary>
        private NodeCancelEventHandler closedNodeHit;

        public event NodeCancelEventHandler ClosedNodeHit
        {
            add
            {
                lock(this)
                {
                    closedNodeHit += value;
                }
            }
            remove
            {
                lock(this)
                {
                    closedNodeHit -= value;
                }
            }
        }

        /// <summary>
        /// Raised before a fresh node is opened; setting Cancel to true ends the search at that
        /// node.
        /// </summary>
        private NodeCancelEventHandler freshNodeHit;

        public event NodeCancelEventHandler FreshNodeHit
        {
            add
            {
                lock(this)
                {
                    freshNodeHit += value;
                }
            }
            remove
            {
                lock(this)
                {
                    freshNodeHit -= value;
                }
            }
        }

        private NodeEventHandler nodeOpened;

        public event NodeEventHandler NodeOpened
        {
            add
            {
                lock(this)
                {
                    nodeOpened += value;
                }
            }
            remove
            {
                lock(this)
                {
                    nodeOpened -= value;
                }
            }
        }

        private NodeEventHandler nodeClosed;

        public event NodeEventHandler NodeClosed
        {
            add
            {
                lock(this)
                {
                    nodeClosed += value;
                }
            }
            remove
            {
                lock(this)
                {
                    nodeClosed -= value;
                }
            }
        }

        protected virtual void OnPopulateNodes(PopulateNodesEventArgs e)
        {
            if (populateNodes != null)
                populateNodes(this, e);
        }

        protected virtual void OnFreshNodeHit(NodeCancelEventArgs e)
        {
            // With no handler, Cancel stays false as the search constructed it, so the run
            // continues.
            if (freshNodeHit != null)
                freshNodeHit(this, e);
        }

        protected virtual void OnClosedNodeHit(NodeCancelEventArgs e)
        {
            if (closedNodeHit != null)
                closedNodeHit(this, e);
        }

        protected virtual void OnPathResolvedCallback(NodeEventArgs e)
        {
            if (pathResolvedCallback != null)
                pathResolvedCallback(this, e);
        }

        protected virtual void OnNodeOpened(NodeEventArgs e)
        {
            if (nodeOpened != null)
                nodeOpened(this, e);
        }

        protected virtual void OnNodeClosed(NodeEventArgs e)
        {
            if (nodeClosed != null)
                nodeClosed(this, e);
        }
	}
}
