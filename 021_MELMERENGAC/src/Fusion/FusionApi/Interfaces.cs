/*
 * Declares managed counterparts of the Fusion COM interfaces and structures used to install,
 * uninstall, query and enumerate assemblies in the global assembly cache. The structs use
 * sequential layout with Unicode strings so that each field lines up with its native counterpart.
 * The interfaces derive from IUnknown and are called by vtable slot, so the order of their methods
 * must match the native order.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace MELMEREN.GAC.Fusion.FusionApi
{
	[Flags]
	enum AssemblyInfoFlags : uint
	{
		Installed			= 0x1,
		PayloadResident		= 0x2,
	}

	[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
	struct ASSEMBLY_INFO
	{
		public uint cbAssemblyInfo;

		[MarshalAs(UnmanagedType.U4)]
		public AssemblyInfoFlags assemblyFlags;

		public ulong		assemblySizeInKB;

		[MarshalAs(UnmanagedType.LPWStr)]
		public string		currentAssemblyPath;

		public uint	cchBuf;
	}

	[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
	struct FUSION_INSTALL_REFERENCE
	{
		public uint cbSize;

		public uint dwFlags;

		/// <summary>
		/// Though private, this field still takes its place in the sequential layout, so removing
		/// it would shift both string fields against the native struct.
		/// </summary>
		private Guid guidScheme;

		[MarshalAs(UnmanagedType.LPWStr)]
		public string szIdentifier;

		[MarshalAs(UnmanagedType.LPWStr)]
		public string szNonCannonicalData;
	}

	[Flags]
	enum AssemblyNameCompareFlag
	{
		Name = 0x1,
		MajorVersion = 0x2,
		MinorVersion = 0x4,
		BuildNumber = 0x8,
		RevisionNumber = 0x10,
		PublicKeyToken = 0x20,
		Culture = 0x40,
		Custom = 0x80,
		/// <summary>
		/// All is the eight single-bit flags combined: 0x1|0x2|0x4|0x8|0x10|0x20|0x40|0x80 = 0xFF;
		/// Default lies outside that mask.
		/// </summary>
		All = 0xFF,
		Default	= 0x100
	}

	[Flags]
	enum QueryAssemblyInfoFlags
	{
		Validate = 0x1,
		GetSize = 0x2
	}

	enum CreateAssemblyNameObjectFlags
	{
		/// <summary>
		/// With no explicit values these two members become 0 and 1, so reordering them changes
		/// what native code receives.
		/// </summary>
		CANOF_DEFAULT,
		CANOF_PARSE_DISPLAY_NAME,
	}

	[ComImport]
	[Guid("e707dcde-d1cd-11d2-bab9-00c04f8eceae")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	interface IAssemblyCache
	{
		/// <summary>
		/// Without PreserveSig, a failing HRESULT becomes an exception and the out value is
		/// returned as an unsigned 32-bit disposition.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U4)]
		[return: ComAliasName("ULONG*")]
		AssemblyCacheUninstallDisposition UninstallAssembly(
			uint flags,
			[MarshalAs(UnmanagedType.LPWStr)] string assemblyName,
			[In] ref FUSION_INSTALL_REFERENCE refData);

		void QueryAssemblyInfo(
			QueryAssemblyInfoFlags flags,
			[MarshalAs(UnmanagedType.LPWStr)] string assemblyName,
			ref ASSEMBLY_INFO assemblyInfo);

		void CreateAssemblyCacheItem(
			uint flags,
			System.IntPtr pvReserved,
			[MarshalAs(UnmanagedType.Interface)] out object ppAsmItem,
			[MarshalAs(UnmanagedType.LPWStr)] string assemblyName);

		[return: MarshalAs(UnmanagedType.Interface)]
		object CreateAssemblyScavenger();

		void InstallAssembly(
			uint flags, 
			[MarshalAs(UnmanagedType.LPWStr)] string pszManifestFilePath, 
			[In] ref FUSION_INSTALL_REFERENCE refData);
	}

	[ComImport]
	[Guid("21b8916c-f28e-11d2-a473-00c04f8ef448")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	interface IAssemblyEnum
	{
		void GetNextAssembly(
			IntPtr pvReserved,
			[Out, MarshalAs(UnmanagedType.Interface)] out IAssemblyName ppName,
			uint flags);

		void Reset();

		[return: MarshalAs(UnmanagedType.Interface)]
		IAssemblyEnum Clone();
	}

	[ComImport]
	[Guid("56b1a988-7c0c-4aa2-8639-c3eb5a90226f")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	interface IInstallReferenceEnum
	{
		void GetNextInstallReferenceItem(
		[MarshalAs(UnmanagedType.Interface)] out IInstallReferenceItem ppRefItem,
		uint flags,
		IntPtr pvReserved
		);
	}

	[ComImport]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[Guid("582dac66-e678-449f-aba6-6faaec8a9394")]
	interface IInstallReferenceItem
	{
		void GetReference(
			out IntPtr pRefData,
			uint flags,
			IntPtr pvReserced
			);
	}

	[ComImport]
	[Guid("CD193BC0-B4BC-11d2-9833-00C04FC31D2E")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	interface IAssemblyName
	{
		void SetProperty(
			ASM_NAME PropertyId,
			IntPtr pvProperty,
			uint cbProperty);

		/// <summary>
		/// PreserveSig returns the raw HRESULT instead of throwing, so callers must check the
		/// result and the updated byte count themselves.
		/// </summary>
		[PreserveSig]
		int GetProperty(
			ASM_NAME PropertyId,
			IntPtr pvProperty,
			ref uint pcbProperty);

		/// <summary>
		/// Kept so later methods stay in their vtable slots.
		/// </summary>
		void Finalize();

		/// <summary>
		/// The StringBuilder buffer's capacity should agree with pccDisplayName, which counts
		/// characters, not bytes.
		/// </summary>
		[PreserveSig]
		int GetDisplayName(
			[MarshalAs(UnmanagedType.LPWStr)] StringBuilder pDisplayName,
			ref uint pccDisplayName,
			uint displayFlags);

		/// <summary>
		/// Must stay in place even if never called; removing it would send GetName, GetVersion,
		/// IsEqual and Clone to the wrong slots.
		/// </summary>
		void Reserved(ref Guid guid,
			[MarshalAs(UnmanagedType.Interface)] object obj1,
			[MarshalAs(UnmanagedType.Interface)] object obj2,
			[MarshalAs(UnmanagedType.LPWStr)] string string1,
			long llFlags,
			IntPtr pvReserved,
			uint cbReserved,
			out IntPtr ppv);

		void GetName(ref uint pccBuffer,[MarshalAs(UnmanagedType.LPWStr), Out] StringBuilder pwzName);

		void GetVersion(out uint versionHi, out uint versionLow);

		/// <summary>
		/// The comparison result comes back as a raw int; no exception is raised on mismatch or
		/// failure.
		/// </summary>
		[PreserveSig]
		int IsEqual([In, MarshalAs(UnmanagedType.Interface)] IAssemblyName pAsmName, AssemblyNameCompareFlag cmpFlags);

		[return: MarshalAs(UnmanagedType.Interface)]
		IAssemblyName Clone();
	}
}
