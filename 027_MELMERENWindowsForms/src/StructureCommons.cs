/*
 * Declares the handler type for node data changes, with the node details in NodeEventArgs.
 */
using MELMEREN.XUtility;
using MELMEREN.Threading;
using MELMEREN.Collections.Generic;
using MELMEREN.XUtility.Events;

namespace MELMEREN.Windows.Forms {
	#region NodeDataChangedHandler
	public delegate void NodeDataChangedHandler( object sender , NodeEventArgs e );
	#endregion NodeDataChangedHandler
}
