using MELMEREN.XUtility;
using System.Windows.Forms;
using MELMEREN.Drawing;
using MELMEREN.Win32;


namespace MELMEREN.XUtility {
}
