using System;
using System.Runtime.InteropServices;
using System.Text;
using MELMEREN.MetadataApi;

namespace MELMEREN.SymbolStoreApi
{
	#region Based on corsym.idl
	/// <summary>
	/// Reads the symbol file (PDB) of one module.
	/// Declares the members the debugger calls; values come back as results and failures as
	/// <see cref="COMException"/>.
	/// </summary>
	[CLSCompliant(false)]
	[Guid("B4CE6286-2A6B-3712-A3B7-1EE1DAD467B5")]
	public interface ISymUnmanagedReader
	{
		/// <summary>
		/// Gets the document of the URL, or <see langword="null"/> when the symbols name no such
		/// document; empty GUIDs match any language, vendor and document type.
		/// </summary>
		ISymUnmanagedDocument GetDocument(string url, Guid language, Guid languageVendor, Guid documentType);

		/// <summary>
		/// Gets the method with the given MethodDef token.
		/// </summary>
		ISymUnmanagedMethod GetMethod(mdToken method);

		/// <summary>
		/// Gets the method whose code holds the given line and column of a document.
		/// </summary>
		ISymUnmanagedMethod GetMethodFromDocumentPosition(ISymUnmanagedDocument document, uint line, uint column);
	}
	#endregion
}
