using System.Windows.Forms;
using MELMEREN.Win32;
using MELMEREN.Drawing;
using System.Windows.Forms.Design;
using System.Security;
using System.Security.Permissions;

namespace MELMEREN.Windows.Forms {
}
