using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace MELMEREN.Windows.Forms {
	#region class UIActionManager ===============================================
	#endregion class UIActionManager ============================================
}
