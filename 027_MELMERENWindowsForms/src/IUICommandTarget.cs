/*
 * UICommand calls OnRegister when it registers a target, then OnUpdateUICommand and
 * OnExecuteUICommand on its active targets.
 */
using System;

namespace MELMEREN.Windows.Forms {
	/// <summary>
	/// deprecated, obsoleted
	/// </summary>
	[Obsolete]
	public interface IUICommandTarget {
		void OnRegister( UICommand cmd );
		void OnUpdateUICommand( UICommand cmd );
		void OnExecuteUICommand( UICommand cmd );
	}
}
