using System.Windows.Forms;
using MELMEREN.Collections.Generic;
using MELMEREN.XUtility;
using MELMEREN.Threading;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;

namespace MELMEREN.Windows.Forms.UICommandManagement {
	#region UICommandContainer ==============================================

	#endregion UICommandContainer ===========================================
}
