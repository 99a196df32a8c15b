using System;
using System.Runtime.InteropServices;
using System.Text;
using MELMEREN.MetadataApi;

namespace MELMEREN.SymbolStoreApi
{
	#region Based on corsym.idl
	/// <summary>
	/// The symbols of one method: sequence points and scopes.
	/// Declares the members the debugger calls; values come back as results and failures as
	/// <see cref="COMException"/>.
	/// </summary>
	[CLSCompliant(false)]
	[Guid("B62B923C-B500-3158-A543-24F307A8B7E1")]
	public interface ISymUnmanagedMethod
	{
		/// <summary>
		/// Gets the MethodDef token of the method.
		/// </summary>
		mdToken GetToken();

		/// <summary>
		/// Gets the number of sequence points.
		/// </summary>
		uint GetSequencePointCount();

		/// <summary>
		/// Gets the outermost scope of the method.
		/// </summary>
		ISymUnmanagedScope GetRootScope();

		/// <summary>
		/// Gets the innermost scope holding the IL offset.
		/// </summary>
		ISymUnmanagedScope GetScopeFromOffset(uint offset);

		/// <summary>
		/// Gets the IL offset of the given line and column of a document.
		/// </summary>
		uint GetOffset(ISymUnmanagedDocument document, uint line, uint column);

		/// <summary>
		/// Fills the arrays with up to <paramref name="cPoints"/> sequence points; <paramref name="pcPoints"/> gets their count.
		/// </summary>
		void GetSequencePoints(uint cPoints, out uint pcPoints, uint[] offsets, ISymUnmanagedDocument[] documents, uint[] lines, uint[] columns, uint[] endLines, uint[] endColumns);
	}
	#endregion
}
