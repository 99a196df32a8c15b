using System.Windows.Forms;

using MELMEREN.Localization;
using MELMEREN.Windows.Forms;


namespace MELMEREN.IDE.Controls.Toolbars
{
}
