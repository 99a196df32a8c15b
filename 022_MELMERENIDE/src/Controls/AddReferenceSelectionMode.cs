using System.Windows.Forms;

namespace MELMEREN.IDE.Controls
{
	/// <summary>
	/// Whether the add dialog picks references from a list or loads an assembly file.
	/// </summary>
	public enum AddReferenceSelectionMode
	{
		SelectAssemblyReference,
		LoadAssembly,
		// The name another version of the code gives picking from the list (several at once).
		Multiselection = SelectAssemblyReference
	}
	
}
