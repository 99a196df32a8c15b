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
	}
}
