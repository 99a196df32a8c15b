/*
 * Concrete AbstractDocument adding nothing; a null project item throws ArgumentNullException.
 */
using MELMEREN.SourceCode.Project;
using System.Windows.Forms;

namespace MELMEREN.IDE.DocumentManagement
{
	public class Document : AbstractDocument
	{
        public Document( ProjectItem projectItem )
            : base( projectItem )
        {
        }
    }
}
