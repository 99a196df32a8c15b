using System;
using System.Runtime.InteropServices;

namespace MELMEREN.GAC.Fusion.FusionApi
{
	/// <summary>
	/// The install reference that IAssemblyCache installs and uninstalls an assembly under: the
	/// layout of FUSION_INSTALL_REFERENCE as a class, so it is passed by pointer and null passes none.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
	class InstallReference
	{
		public uint cbSize;

		public uint dwFlags;

		public Guid guidScheme;

		[MarshalAs(UnmanagedType.LPWStr)]
		public string szIdentifier;

		[MarshalAs(UnmanagedType.LPWStr)]
		public string szNonCannonicalData;
	}
}
