using System.Windows.Forms;
using MELMEREN.Win32;
using System.Diagnostics.CodeAnalysis;

namespace MELMEREN.XUtility {
}
