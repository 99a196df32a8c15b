using System.Collections;
using MELMEREN.SourceCode;

namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// An icon that declares something with a name and a type (a variable or method header);
	/// the field editor edits both.
	/// </summary>
	public interface ITypedCommand
	{
		/// <summary>
		/// The declared type name.
		/// </summary>
		IStringValue Type
		{
			get;
		}

		/// <summary>
		/// The declared name.
		/// </summary>
		IStringValue Name
		{
			get;
		}

		/// <summary>
		/// The tooltip name of the declaration's scope (field, parameter, local variable).
		/// </summary>
		string ScopeToolTipName
		{
			get;
		}

		/// <summary>
		/// The names already declared where this declaration is visible.
		/// </summary>
		IEnumerable GetUsedNames();

		/// <summary>
		/// True when the identifier is none of the given names.
		/// </summary>
		bool IsUniqueName(string identifier, IEnumerable names);
	}
}
