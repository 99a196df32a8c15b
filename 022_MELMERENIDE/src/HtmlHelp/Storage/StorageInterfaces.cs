/*
 * Declares managed views of COM structured-storage interfaces (a storage, an enumerator over its
 * elements and a byte-array backing) plus a small two-field struct, so managed code can open
 * storages and streams through COM interop. IStorage hands out streams and child storages, and its
 * EnumElements yields an IEnumSTATSTG whose Next fills STATSTG records one call at a time. These
 * are ComImport interfaces based on IUnknown, so the runtime calls members by vtable slot, and the
 * declared member order is part of the contract.
 */
using System;
using System.Runtime.InteropServices;

namespace MELMEREN.IDE.HtmlHelp.Storage
{
	#region IEnumSTATSTG interface
	/// <summary>
	/// The Guid is the interface identity the runtime requests when a COM object is cast to this
	/// type, so it has to match the native interface exactly.
	/// </summary>
	[Guid("0000000D-0000-0000-C000-000000000046"), ComImport]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IEnumSTATSTG
	{
		/// <summary>
		/// PreserveSig hands back the raw HRESULT instead of throwing, so callers must inspect the
		/// returned int themselves, since a non-zero success code raises nothing.
		/// </summary>
		[PreserveSig]
		int Next([In] int celt, 
			[Out] out System.Runtime.InteropServices.ComTypes.STATSTG rgVar,
			[Out] out int pceltFetched);
		[PreserveSig]
		int Skip([In] int celt);
		[PreserveSig]
		int Reset();
		[PreserveSig]
		int Clone( 
			[Out] out IEnumSTATSTG newEnum);
	}
	#endregion

	#region ILockBytes Interface
	[ComImport]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[Guid("0000000a-0000-0000-C000-000000000046")]
	public interface ILockBytes
	{
		[PreserveSig]
		int ReadAt(long ulOffset,IntPtr pv,			
			[In] int cb, out int pcbRead);
		[PreserveSig]
		int WriteAt(long ulOffset,
			IntPtr pv, int cb, out int pcbWritten);
		/// <summary>
		/// Members without PreserveSig turn a failing HRESULT into a managed exception instead of
		/// returning it.
		/// </summary>
		void Flush();
		void SetSize(long cb);
		void LockRegion(long libOffset,long cb,int dwLockType);
		void UnlockRegion(long libOffset,long cb,int dwLockType);
		void Stat(ref System.Runtime.InteropServices.ComTypes.STATSTG pstatstg,int grfStatFlag);
	}
	#endregion

	#region Interface IStorage

	[Guid("0000000B-0000-0000-C000-000000000046"), ComImport]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IStorage
	{
		/// <summary>
		/// The name is marshaled as a BSTR and the flags as unsigned 32-bit values, and the
		/// returned COM stream arrives as an interface wrapper.
		/// </summary>
		[return:MarshalAs(UnmanagedType.Interface)]
		System.Runtime.InteropServices.ComTypes.IStream CreateStream(
			[MarshalAs(UnmanagedType.BStr)] string pwcsName, 
			[MarshalAs(UnmanagedType.U4)] int grfMode, 
			[MarshalAs(UnmanagedType.U4)] int reserved1, 
			[MarshalAs(UnmanagedType.U4)] int reserved2);
		[return:MarshalAs(UnmanagedType.Interface)]
		System.Runtime.InteropServices.ComTypes.IStream OpenStream(
			[MarshalAs(UnmanagedType.BStr)] string pwcsName, 
			IntPtr reserved1, 
			[MarshalAs(UnmanagedType.U4)] int grfMode, 
			[MarshalAs(UnmanagedType.U4)] int reserved2);
		[return:MarshalAs(UnmanagedType.Interface)]
		IStorage CreateStorage(
			[MarshalAs(UnmanagedType.BStr)] string pwcsName, 
			[MarshalAs(UnmanagedType.U4)] int grfMode, 
			[MarshalAs(UnmanagedType.U4)] int reserved1, 
			[MarshalAs(UnmanagedType.U4)] int reserved2);
		[return:MarshalAs(UnmanagedType.Interface)]
		IStorage OpenStorage(
			[MarshalAs(UnmanagedType.BStr)] string pwcsName, 
			IntPtr pstgPriority, 
			[MarshalAs(UnmanagedType.U4)] int grfMode, 
			IntPtr snbExclude,
			[MarshalAs(UnmanagedType.U4)] int reserved);
		void CopyTo(
			int ciidExclude, 
			[MarshalAs(UnmanagedType.LPArray)] Guid[] rgiidExclude, 
			IntPtr snbExclude, 
			[MarshalAs(UnmanagedType.Interface)] IStorage pstgDest);
		void MoveElementTo(
			[MarshalAs(UnmanagedType.BStr)] string pwcsName,
			[MarshalAs(UnmanagedType.Interface)] IStorage pstgDest, 
			[MarshalAs(UnmanagedType.BStr)] string pwcsNewName, 
			[MarshalAs(UnmanagedType.U4)] int grfFlags);
		void Commit(
			int grfCommitFlags);
		void Revert();
		/// <summary>
		/// A failure here comes back as an int rather than an exception, so ppenum should only be
		/// used after the result is checked.
		/// </summary>
		[PreserveSig]
		int EnumElements(
			[MarshalAs(UnmanagedType.U4)] int reserved1, 
			IntPtr reserved2,
			[MarshalAs(UnmanagedType.U4)] int reserved3, 
			[MarshalAs(UnmanagedType.Interface)] out IEnumSTATSTG ppenum);
		void DestroyElement(
			[MarshalAs(UnmanagedType.BStr)] string pwcsName);
		void RenameElement(
			[MarshalAs(UnmanagedType.BStr)] string pwcsOldName, 
			[MarshalAs(UnmanagedType.BStr)] string pwcsNewName);
		void SetElementTimes(
			[MarshalAs(UnmanagedType.BStr)] string pwcsName, 
			System.Runtime.InteropServices.ComTypes.FILETIME pctime, 
			System.Runtime.InteropServices.ComTypes.FILETIME patime, 
			System.Runtime.InteropServices.ComTypes.FILETIME pmtime);
		void SetClass(ref Guid clsid);

		void SetStateBits(
			int grfStateBits, 
			int grfMask);
		[PreserveSig]
		int Stat( 
			[Out] out System.Runtime.InteropServices.ComTypes.STATSTG pStatStg, 
			int grfStatFlag);
	} 
	#endregion

	#region ITS_Control_Data struct definition
	/// <summary>
	/// Sequential layout keeps the two ints in declared order when marshaled, and ComVisible(false)
	/// keeps the struct hidden from COM.
	/// </summary>
	[StructLayout(LayoutKind.Sequential),ComVisible(false)]
	public struct ITS_Control_Data
	{
		public int cdwControlData;
		public int adwControlData;
	}
	#endregion
}
