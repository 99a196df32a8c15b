using System;
using System.Reflection;
using System.Diagnostics;
using System.Globalization;
using System.Collections.Generic;
using System.Security.Policy;


namespace MELMEREN.SourceCode.ReflectedData
{
	/// <summary>
	/// caches Assemblies
	/// </summary>
	public class RootNamespaceCache
	{
		private static Dictionary<string, RootNamespace> assemblies = new Dictionary<string, RootNamespace>(128);
		private static Dictionary<string, RootNamespace> assembliesByFullName = new Dictionary<string, RootNamespace>(128);
		private static Evidence evidence;

		static RootNamespaceCache()
		{
			MELMEREN.CodeCompletion.ChainCompilationUnitProvider.Instance.AddContributor(
				CompilationUnitProviderContributor.Instance
				);
		}

		private class CompilationUnitProviderContributor : MELMEREN.CodeCompletion.ChainCompilationUnitProvider.IContributor
		{
			private CompilationUnitProviderContributor()
			{
			}
			public void Provide(MELMEREN.CodeCompletion.ICodeCompletionReference reference, ref MELMEREN.CodeCompletion.ICodeCompletionObject result)
			{
				if (result == null)
				{
					switch (reference.Category)
					{
						case MELMEREN.CodeCompletion.CodeCompletionReferenceCategory.Assembly:
							IRootNamespace rootNamespace = RootNamespaceCache.GetRootNamespace(reference.AssemblyName);
							if (rootNamespace != null)
							{
								result = rootNamespace.CodeCompletionRoot;
							}
							break;
						default:
							// nothing to do.
							break;
					}
				}
			}
			public static readonly CompilationUnitProviderContributor Instance = new CompilationUnitProviderContributor();
		}

		public static void Initialize()
		{
		}

		protected internal static void CacheUp(string location, string fullName, RootNamespace root)
		{
			if (location != null && location.Length > 0)
			{
				if (!assemblies.ContainsKey(location))
				{
					assemblies.Add(location, root);
				}
			}
			if (fullName != null && fullName.Length > 0)
			{
				if (!assembliesByFullName.ContainsKey(fullName))
				{
					assembliesByFullName.Add(fullName, root);
				}
			}
		}
		public static IRootNamespace[] CachedRootNamespaces
		{
			get
			{
				RootNamespace[] result = new RootNamespace[assemblies.Values.Count];
				assemblies.Values.CopyTo(result, 0);
				return result;
			}
		}
		public static MELMEREN.CodeCompletion.ICodeCompletionObject[] CachedCompilationUnits
		{
			get
			{
				RootNamespace[] result = new RootNamespace[assemblies.Values.Count];
				assemblies.Values.CopyTo(result, 0);
				return result;
			}
		}
		public static Evidence Evidence
		{
			get
			{
				return evidence;
			}
			set
			{
				evidence = value;
			}
		}
		public static RootNamespace GetRootNamespace(AssemblyName assemblyName)
		{
			if (assemblyName == null)
			{
				throw new ArgumentNullException("assemblyName");
			}
			lock (typeof(RootNamespaceCache))
			{
				RootNamespace rootNamespace;
				if (assembliesByFullName.TryGetValue(assemblyName.FullName, out rootNamespace))
				{
					return rootNamespace;
				}
				Assembly assembly = null;
				try
				{
					if (assembly == null)
					{
						assembly = LoadAssembly(assemblyName);
					}
					AssemblyName loadedAssemblyName = assembly.GetName();
					if (assembliesByFullName.TryGetValue(loadedAssemblyName.FullName, out rootNamespace))
					{
						return rootNamespace;
					}

					rootNamespace = InternalGetRootNamespace(assembly);
#if TRACE
					System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "GetRootNamespace OK: {0}, as version {1}, xml documentation: {2}", assemblyName.FullName, loadedAssemblyName.Version, String.Join(", ", rootNamespace.DocumentationManager.FileNames)));
#endif
					return rootNamespace;
				}
				catch (Exception ex)
				{
#if TRACE
					System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "GetRootNamespace FAIL: {0} - {1}", assemblyName.FullName, ex.ToString()));
#endif
					return new RootNamespace(null, assemblyName);
				}
			}
		}
		private static Assembly LoadAssembly(AssemblyName assemblyName)
		{
			return Assembly.Load(assemblyName);
		}
		public static RootNamespace GetRootNamespace(string fileName)
		{
			if (fileName == null)
			{
				throw new ArgumentNullException("fileName");
			}
			return InternalGetRootNamespace(LoadAssembly(AssemblyName.GetAssemblyName(fileName)));
		}
		public static RootNamespace InternalGetRootNamespace(Assembly assembly)
		{
			if (assembly == null)
			{
				throw new ArgumentNullException();
			}
			return InternalGetRootNamespace(assembly, null);
		}
		public static RootNamespace InternalGetRootNamespace(Assembly assembly, string xmlDocFile)
		{
			if (assembly == null)
			{
				throw new ArgumentNullException();
			}
			lock (typeof(RootNamespaceCache))
			{
				RootNamespace rootNamespace;
				if (!assemblies.TryGetValue(assembly.Location, out rootNamespace))
				{
					rootNamespace = new RootNamespace(assembly);
				}
				return rootNamespace;
			}
		}
	}
}
