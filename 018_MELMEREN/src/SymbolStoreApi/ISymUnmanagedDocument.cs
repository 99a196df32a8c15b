using System;
using System.Runtime.InteropServices;
using System.Text;
using MELMEREN.MetadataApi;

namespace MELMEREN.SymbolStoreApi
{
	#region Based on corsym.idl
	/// <summary>
	/// A source document named by the symbols.
	/// Declares the members the debugger calls; values come back as results and failures as
	/// <see cref="COMException"/>.
	/// </summary>
	[CLSCompliant(false)]
	[Guid("40DE4037-7C81-3E1E-B022-AE1ABFF2CA08")]
	public interface ISymUnmanagedDocument
	{
		/// <summary>
		/// Copies the document's URL; with a <see langword="null"/> buffer only <paramref name="pcchUrl"/> is set.
		/// </summary>
		void GetURL(uint cchUrl, out uint pcchUrl, StringBuilder szUrl);

		/// <summary>
		/// Gets the closest line at or after <paramref name="line"/> that has a sequence point.
		/// </summary>
		uint FindClosestLine(uint line);
	}
	#endregion
}
