namespace MELMEREN.IDE.GraphAlgorithms.Exploration
{
	#region Delegates used as Event Handlers
	/// <summary>This is the delegate for the Node based events.</summary>
	public delegate void NodeEventHandler(object sender,NodeEventArgs e);

	/// <summary>This event is raised, when the populate node method is called on the domain, for the children
	/// of the particular node</summary>
	public delegate void PopulateNodesEventHandler(object sender,PopulateNodesEventArgs e);

	/// <summary>This is the delegate implementation that is raised, when the Node is cancelled by a FreshNodeHit</summary>
	public delegate void NodeCancelEventHandler(object sender,NodeCancelEventArgs e);
	#endregion


	#region Interface Definition
	/// <summary>This interface defines all the methods and properties any class implementing an
	/// exploration algorithm needs to implement.</summary>
	public interface IExplorationAlgorithm
	{

		/// <summary>This method explores the domain and finds a path, by invoking a set of attached methods
		/// to notify.</summary>
		/// <param name="firstNode">The first node of the path</param>
		void Run(object firstNode);

		#region Algorithmic events
		/// <summary>This interface declares a event for the algorithmic level events.</summary>
		event NodeEventHandler PathResolvedCallback;

		/// <summary>This event is raised, when the populate node method is called on the domain, for the children
		/// of the particular node</summary>
		event PopulateNodesEventHandler PopulateNodes;		
		#endregion

		#region Visualization events
		/// <summary>This event is raised, when the Visualization is asked to cancel a particular Node, if there is
		/// another copy found in the FRESH STATE</summary>
		event NodeCancelEventHandler ClosedNodeHit;
		
		/// <summary>This event is raised, when the Visualization is asked to cancel a particular Node, if there is
		/// another copy found in the CLOSED STATE</summary>
		event NodeCancelEventHandler FreshNodeHit;

		/// <summary>This event is raised, when the node is opened</summary>
		event NodeEventHandler NodeOpened;

		/// <summary>This event is raised, when a node is closed</summary>
		event NodeEventHandler NodeClosed;

		#endregion
	}
	#endregion
}
