using System.Windows.Forms;

using MELMEREN.Localization;
using MELMEREN.Windows.Forms;
using MELMEREN.Drawing.Design;

using MELMEREN.IDE.Controls.Toolbars.XToolbar;
using MELMEREN.IDE.Controls.Toolbars.XToolbar.Design;
using XModuleManager = MELMEREN.IDE.Plugins.XModuleManager;
using MELMEREN.Parser.Plugins;

namespace MELMEREN.IDE.Controls.Toolbars
{
}
