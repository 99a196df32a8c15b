using System;
using System.Runtime.InteropServices;
using System.Text;
using MELMEREN.MetadataApi;

namespace MELMEREN.SymbolStoreApi
{
	#region Based on corsym.idl
	/// <summary>
	/// A lexical scope of a method: its IL range, child scopes and locals.
	/// Declares the members the debugger calls; values come back as results and failures as
	/// <see cref="COMException"/>.
	/// </summary>
	[CLSCompliant(false)]
	[Guid("68005D0F-B8E0-3B01-84D5-A11A94154942")]
	public interface ISymUnmanagedScope
	{
		/// <summary>
		/// Gets the enclosing scope, or <see langword="null"/> for the root.
		/// </summary>
		ISymUnmanagedScope GetParent();

		/// <summary>
		/// Fills <paramref name="children"/> with up to <paramref name="cChildren"/> child scopes; with a <see langword="null"/>
		/// array only <paramref name="pcChildren"/> is set.
		/// </summary>
		void GetChildren(uint cChildren, out uint pcChildren, ISymUnmanagedScope[] children);

		/// <summary>
		/// Gets the IL offset where the scope starts.
		/// </summary>
		uint GetStartOffset();

		/// <summary>
		/// Gets the IL offset where the scope ends.
		/// </summary>
		uint GetEndOffset();

		/// <summary>
		/// Gets the number of locals declared in the scope.
		/// </summary>
		uint GetLocalCount();

		/// <summary>
		/// Fills <paramref name="locals"/> with up to <paramref name="cLocals"/> locals of the scope.
		/// </summary>
		void GetLocals(uint cLocals, out uint pcLocals, ISymUnmanagedVariable[] locals);
	}
	#endregion
}
