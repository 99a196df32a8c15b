using System.Windows.Forms;

using MELMEREN.Localization;
using MELMEREN.Windows.Forms;

using XModuleManager = MELMEREN.IDE.Plugins.XModuleManager;

namespace MELMEREN.IDE.Controls.Toolbars
{
}
