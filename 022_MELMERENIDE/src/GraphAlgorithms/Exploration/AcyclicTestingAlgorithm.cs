namespace MELMEREN.IDE.GraphAlgorithms.Exploration
{
   /// <summary>
   /// Determine whether the digraph is acyclic.
   /// </summary>
   public class AcyclicTestingAlgorithm : DepthFirstSearchAlgorithm
   {
      /// <summary>
      /// The travel item class designed for this algorithm. The class adds two properties: 
      /// <see cref="OpenedTime"/> and <see cref="ClosedTime"/>.
      /// </summary>
      public class AcyclicTestingTravelItem : ExploreItem
      {
         /// <summary>
         /// The time when this node has been set to be "opened".
         /// </summary>
         public int OpenedTime
         {
            get { return openedTime; }
            set { openedTime = value; }
         }


         /// <summary>
         /// The time when this node has been set to be "closed".
         /// </summary>
         public int ClosedTime
         {
            get { return closedTime; }
            set { closedTime = value; }
         }


         /// <summary>
         /// Until a node is closed, its ClosedTime stays int.MaxValue. That makes it compare
         /// greater than any currentTime in OnClosedNodeHit.
         /// </summary>
         private int openedTime = int.MinValue;
         private int closedTime = int.MaxValue;


         /// <summary>
         /// Construct a new AcyclicTestingTravelItem object with the specified current node
         /// and the previous travelling item.
         /// </summary>
         /// <param name="currentNode">The current declaration.</param>
         /// <param name="prev">The previous travelling item.</param>
         public AcyclicTestingTravelItem(object currentNode, ExploreItem prev)
            : base(currentNode, prev)
         { }
      }


      /// <summary>
      /// Override the method OnNodeOpened.
      /// </summary>
      /// <param name="e">An <see cref="NodeEventArgs"/> that contains the event data.</param>
      protected override void OnNodeOpened(NodeEventArgs e)
      {
         base.OnNodeOpened(e);

         AcyclicTestingTravelItem item = (AcyclicTestingTravelItem) e.Node;
         // Opening and closing share one counter, and each advances it by one. For a root with one
         // child: root opened 0, child opened 1, child closed 2, root closed 3.
         item.OpenedTime = currentTime++;
      }

      
      /// <summary>
      /// Override the method OnNodeClosed.
      /// </summary>
      /// <param name="e">An <see cref="NodeEventArgs"/> that contains the event data.</param>
      protected override void OnNodeClosed(NodeEventArgs e)
      {
         base.OnNodeClosed(e);

         AcyclicTestingTravelItem item = (AcyclicTestingTravelItem) e.Node;
         item.ClosedTime = currentTime++;
      }


      /// <summary>
      /// Override the method OnClosedNodeHit.
      /// If the algorithm encounters a node along an edge while that node has 
      /// been opened but not yet closed, the graph contains a cycle.
      /// </summary>
      /// <param name="e">An <see cref="NodeCancelEventArgs"/> that contains the event data.</param>
      protected override void OnClosedNodeHit(NodeCancelEventArgs e)
      {
         base.OnClosedNodeHit(e);

         // Because the algorithm may only access nodes in the search tree, 
         // neither back edges nor cross edges apply in DFS tree. We need to check
         // if the node is a descentant of itself.

         if (((AcyclicTestingTravelItem) e.Node).ClosedTime > currentTime)      // The node is still open.
         {
            // Cancelling stops at the first cycle found, since one is enough to decide the answer.
            e.Cancel = true;           // Stop the travelling.
            isAcyclic = false;
         }
      }


      /// <summary>
      /// Determine whether the digraph is acyclic.
      /// </summary>
      public bool IsAcyclic
      {
         get { return isAcyclic; }
      }


      /// <summary>
      /// Override the method OnBeforeRun.
      /// Reset currentTime to zero and set isAcyclic to true.
      /// </summary>
      /// <param name="firstNode">The node where the immediate exploration starts.</param>
      protected override void OnBeforeRun(object firstNode)
      {
         base.OnBeforeRun(firstNode);

         // Resetting here lets one instance be run again. The result stays true unless a hit finds
         // an open node.
         currentTime = 0;
         isAcyclic = true;
      }


      /// <summary>
      /// Override the method CreateExploreItem.
      /// AcyclicTestingTravelItem is created here instead of ExploreItem.
      /// </summary>
      /// <param name="currentNode">The current node.</param>
      /// <param name="prevItem">The previous <see cref="ExploreItem"/> object.</param>
      /// <returns>A new AcyclicTestingTravelItem object.</returns>
      protected override ExploreItem CreateExploreItem(object currentNode, ExploreItem prevItem)
      {
         // The casts in the node handlers rely on every item being created here.
         return new AcyclicTestingTravelItem(currentNode, prevItem);
      }

   
      private bool isAcyclic;

      private int currentTime;
   }
}
