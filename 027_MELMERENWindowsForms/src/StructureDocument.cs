using MELMEREN.Threading;
using MELMEREN.XUtility.Events;

namespace MELMEREN.Windows.Forms {
}
