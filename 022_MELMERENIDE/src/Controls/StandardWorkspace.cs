using Db = MELMEREN.IDE.DocumentManagement;

namespace MELMEREN.IDE.Controls
{
}
