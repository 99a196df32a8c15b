using System.Windows.Forms;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using MELMEREN.XUtility;
using MELMEREN.Collections.Generic;
using MELMEREN.Threading;
using MELMEREN.Drawing;

namespace MELMEREN.Windows.Forms {
}
