/*
 * Abstract base over TreeControl that adds no members; its protected empty constructor means only
 * subclasses can create instances.
 */
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using MELMEREN.Windows.Forms;

namespace MELMEREN.SourceCode.Navigator
{
    public abstract class NavigatorTreeBase : TreeControl
    {
        #region Constructors

        protected NavigatorTreeBase()
        {
        }
        #endregion Constructors

    }
}
