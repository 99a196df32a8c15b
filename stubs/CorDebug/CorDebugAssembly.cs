// Stands in for a loaded assembly under the CLR debugging services (ICorDebugAssembly of
// mscordbi): the debuggee's main assembly.
using System;
using System.Text;

namespace MELMEREN.CorDebugApi
{
	/// <summary>
	/// An assembly of a debuggee, named by its file.
	/// </summary>
	[CLSCompliant(false)]
	public sealed class CorDebugAssembly : ICorDebugAssembly
	{
		private readonly CorDebugAppDomain appDomain;
		private readonly string fileName;

		internal CorDebugAssembly(CorDebugAppDomain appDomain, string fileName)
		{
			this.appDomain = appDomain;
			this.fileName = fileName;
		}

		public ICorDebugAppDomain GetAppDomain()
		{
			return this.appDomain;
		}

		public void GetName(uint cchName, out uint pcchName, StringBuilder szName)
		{
			CorDebugModule.CopyName(this.fileName, cchName, out pcchName, szName);
		}
	}
}
