/*
 * Wraps each reflection Module in a single IModule, which is built on the first request and reused
 * afterwards.
 */
using System.Reflection;
using System.Collections.Generic;

namespace MELMEREN.SourceCode.ReflectedData
{
	internal class ModuleCache
	{
		static Dictionary<System.Reflection.Module, IModule> hashtable = new Dictionary<System.Reflection.Module, IModule>();
		public static IModule GetModule(System.Reflection.Module module)
		{
			// The lock stops two callers from both missing the lookup and calling Add for the same
			// module, which would throw.
			lock (hashtable)
			{
				IModule mod;
				if (!hashtable.TryGetValue(module, out mod))
				{
					mod = new Module(module);
					hashtable.Add(module, mod);
				}
				return mod;
			}
		}
		private ModuleCache() : base()
		{
		}
	}
}
