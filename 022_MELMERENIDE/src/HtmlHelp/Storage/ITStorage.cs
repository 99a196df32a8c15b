using System;
using System.Runtime.InteropServices;

namespace MELMEREN.IDE.HtmlHelp.Storage
{
	/// <summary>
	/// The InfoTech storage system of Windows (itss.dll), which opens compiled HTML help (.chm)
	/// files as COM storages. Members follow the native vtable order.
	/// </summary>
	[ComImport]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[Guid("88CC31DE-27AB-11D0-9DF9-00A0C922E6EC")]
	public interface ITStorage
	{
		[return: MarshalAs(UnmanagedType.Interface)]
		IStorage StgCreateDocfile(
			[MarshalAs(UnmanagedType.LPWStr)] string pwcsName,
			int grfMode,
			int reserved);
		[return: MarshalAs(UnmanagedType.Interface)]
		IStorage StgCreateDocfileOnILockBytes(
			ILockBytes plkbyt,
			int grfMode,
			int reserved);
		[PreserveSig]
		int StgIsStorageFile(
			[MarshalAs(UnmanagedType.LPWStr)] string pwcsName);
		[PreserveSig]
		int StgIsStorageILockBytes(
			ILockBytes plkbyt);
		/// <summary>
		/// Opens the .chm file <paramref name="pwcsName"/>; the reserved arguments must be zero.
		/// </summary>
		[return: MarshalAs(UnmanagedType.Interface)]
		IStorage StgOpenStorage(
			[MarshalAs(UnmanagedType.LPWStr)] string pwcsName,
			IntPtr pstgPriority,
			int grfMode,
			IntPtr snbExclude,
			int reserved);
	}
}
