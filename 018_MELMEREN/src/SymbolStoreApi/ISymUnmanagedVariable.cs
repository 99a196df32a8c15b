using System;
using System.Runtime.InteropServices;
using System.Text;
using MELMEREN.MetadataApi;

namespace MELMEREN.SymbolStoreApi
{
	#region Based on corsym.idl
	/// <summary>
	/// A local variable of a scope.
	/// Declares the members the debugger calls; values come back as results and failures as
	/// <see cref="COMException"/>.
	/// </summary>
	[CLSCompliant(false)]
	[Guid("9F60EEBE-2D9A-3F7C-BF58-80BC991C60BB")]
	public interface ISymUnmanagedVariable
	{
		/// <summary>
		/// Copies the variable's name; with a <see langword="null"/> buffer only <paramref name="pcchName"/> is set.
		/// </summary>
		void GetName(uint cchName, out uint pcchName, StringBuilder szName);

		/// <summary>
		/// Gets the variable's attributes.
		/// </summary>
		CorSymVarFlag GetAttributes();

		/// <summary>
		/// Copies the local signature blob; with a <see langword="null"/> buffer only <paramref name="pcSig"/> is set.
		/// </summary>
		void GetSignature(uint cSig, out uint pcSig, byte[] sig);

		/// <summary>
		/// Gets how the variable is addressed (an IL local slot for managed code).
		/// </summary>
		uint GetAddressKind();

		/// <summary>
		/// Gets the first address field: for an IL local, its slot number.
		/// </summary>
		uint GetAddressField1();

		/// <summary>
		/// Gets the IL offset where the variable starts to live.
		/// </summary>
		uint GetStartOffset();

		/// <summary>
		/// Gets the IL offset where the variable stops living.
		/// </summary>
		uint GetEndOffset();
	}
	#endregion
}
