using MELMEREN.XUtility;
using MELMEREN.Collections.Generic;
using MELMEREN.Threading;
using MELMEREN.Diagnostics;

namespace MELMEREN.Windows.Forms {
}
