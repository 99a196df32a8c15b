using System.Windows.Forms;
using MELMEREN.XUtility;

namespace MELMEREN.Windows.Forms {
	/// <summary>
	/// Callback form that receives the finish arguments without a sender.
	/// </summary>
	public delegate void DragDropFinishedCallback( DragDropFinishedArgs e );
}
