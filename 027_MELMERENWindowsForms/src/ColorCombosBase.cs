using System.Windows.Forms;
using MELMEREN.XUtility;

namespace MELMEREN.Windows.Forms {
}
