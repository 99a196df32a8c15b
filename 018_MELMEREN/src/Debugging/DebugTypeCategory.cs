namespace MELMEREN.Debugging
{
	/// <summary>
	/// The kind of a debuggee type, which decides how its values are shown.
	/// </summary>
	public enum DebugTypeCategory
	{
		/// <summary>No type (void, or not known).</summary>
		None,
		/// <summary>A primitive type: bool, char, the numbers, pointers-sized integers.</summary>
		Primitive,
		/// <summary>System.String.</summary>
		String,
		/// <summary>An array.</summary>
		Array,
		/// <summary>A class or a value type.</summary>
		Object,
		/// <summary>A pointer.</summary>
		Pointer,

		/// <summary>The IDE's debugger name of <see cref="Primitive"/>.</summary>
		Atomic = Primitive,
		/// <summary>The IDE's debugger name of <see cref="String"/>.</summary>
		StringObject = String,
	}
}
