using System;

namespace MELMEREN.SymbolStoreApi
{
	#region Based on corsym.idl
	/// <summary>
	/// Attributes of a symbol-store variable.
	/// </summary>
	[Flags]
	public enum CorSymVarFlag
	{
		/// <summary>
		/// The compiler made the variable; the debugger does not show it.
		/// </summary>
		VAR_IS_COMP_GEN = 1,
	}
	#endregion
}
