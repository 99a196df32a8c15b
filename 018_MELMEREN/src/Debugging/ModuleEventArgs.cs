/*
 * Immutable event data pairing an app domain name with a DebugModule, both stored as given without
 * null checks.
 */
using System;

namespace MELMEREN.Debugging
{
	public sealed class ModuleEventArgs : EventArgs
	{
		private readonly string appDomain;
		private readonly DebugModule module;
		
		public ModuleEventArgs(string appDomain, DebugModule module)
		{
			this.appDomain = appDomain;
			this.module = module;
		}
		
		public string AppDomain
		{
			get { return appDomain; }
		}

		public DebugModule Module
		{
			get { return module; }
		}
	}
}
