/*
 * Carries an app domain name and an assembly name as immutable event data; both are stored as
 * given, with no null check.
 */
using System;

namespace MELMEREN.Debugging
{
	public sealed class AssemblyEventArgs : EventArgs
	{
		private readonly string appDomain;
		private readonly string assemblyName;
		
		public AssemblyEventArgs(string appDomain, string assemblyName)
		{
			this.appDomain = appDomain;
			this.assemblyName = assemblyName;
		}
		
		public string AppDomain
		{
			get { return appDomain; }
		}

		public string AssemblyName
		{
			get { return assemblyName; }
		}
	}
}
