// Stands in for a loaded module under the CLR debugging services (ICorDebugModule of mscordbi):
// the debuggee's main module, known by its file only.
using System;
using System.Runtime.InteropServices;
using System.Text;
using MELMEREN.MetadataApi;

namespace MELMEREN.CorDebugApi
{
	/// <summary>
	/// A module of a debuggee. The stand-in cannot read the debuggee's metadata or functions, so
	/// those calls fail with E_NOTIMPL, as they would for a module the services cannot inspect.
	/// </summary>
	[CLSCompliant(false)]
	public sealed class CorDebugModule : ICorDebugModule
	{
		private const int E_NOTIMPL = unchecked((int)0x80004001);

		private readonly CorDebugAssembly assembly;
		private readonly string fileName;

		internal CorDebugModule(CorDebugAssembly assembly, string fileName)
		{
			this.assembly = assembly;
			this.fileName = fileName;
		}

		/// <summary>
		/// Copies a name the way the services do: the length with the terminating zero, and the
		/// characters when a buffer is given.
		/// </summary>
		internal static void CopyName(string name, uint cchName, out uint pcchName, StringBuilder szName)
		{
			pcchName = (uint)name.Length + 1;
			if (szName != null && cchName > 0)
			{
				szName.Length = 0;
				szName.Append(name, 0, (int)Math.Min((uint)name.Length, cchName - 1));
			}
		}

		public ICorDebugAssembly GetAssembly()
		{
			return this.assembly;
		}

		public void GetName(uint cchName, out uint pcchName, StringBuilder szName)
		{
			CopyName(this.fileName, cchName, out pcchName, szName);
		}

		public ulong GetBaseAddress()
		{
			return 0;
		}

		/// <summary>
		/// The size of the module's file (the image is not mapped by the stand-in).
		/// </summary>
		public uint GetSize()
		{
			return (uint)new System.IO.FileInfo(this.fileName).Length;
		}

		public object GetMetaDataInterface(ref Guid riid)
		{
			throw new COMException("The stand-in debugging services do not read metadata.", E_NOTIMPL);
		}

		public ICorDebugFunction GetFunctionFromToken(mdToken methodDef)
		{
			throw new COMException("The stand-in debugging services do not read functions.", E_NOTIMPL);
		}

		public ICorDebugClass GetClassFromToken(mdToken typeDef)
		{
			throw new COMException("The stand-in debugging services do not read classes.", E_NOTIMPL);
		}
	}
}
