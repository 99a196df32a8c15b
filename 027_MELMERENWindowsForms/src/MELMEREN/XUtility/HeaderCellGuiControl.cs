using System.Windows.Forms;

namespace MELMEREN.XUtility {
}
