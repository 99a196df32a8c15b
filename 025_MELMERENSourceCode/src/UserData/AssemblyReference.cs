using System;
using System.IO;
using System.Reflection;
using MELMEREN.GAC;
using MELMEREN.SourceCode.Project;
using MELMEREN.SourceCode.ReflectedData;
using MELMEREN.XUtility;

namespace MELMEREN.SourceCode.UserData
{
	/// <summary>
	/// A project's reference to an assembly. The project file keeps the assembly's full name and,
	/// for an assembly outside the framework, its path. When a loaded reference cannot be found as
	/// saved, a report goes to the <see cref="IReportListenerService"/>.
	/// </summary>
	[Serializable]
	[XMLAttribute("fullName", "Name")]
	[XMLAttribute("path", "Path", Default = "")]
	public class AssemblyReference : DataObject, IReference, MELMEREN.CodeCompletion.ICodeCompletionReference
	{
		#region Reports

		/// <summary>
		/// A problem found with a referenced assembly while the project was loaded.
		/// </summary>
		public abstract class Report : MELMEREN.SourceCode.Project.Report
		{
			private string assemblyName;
			private Version assemblyVersion;

			protected Report(ReportKind kind, AssemblyName assemblyName) : base(kind)
			{
				this.assemblyName = assemblyName.Name;
				this.assemblyVersion = assemblyName.Version;
			}

			public string AssemblyName
			{
				get { return this.assemblyName; }
			}

			public Version AssemblyVersion
			{
				get { return this.assemblyVersion; }
			}
		}

		/// <summary>
		/// No assembly of the referenced name was found.
		/// </summary>
		public class AssemblyNotFoundReport : Report
		{
			public AssemblyNotFoundReport(AssemblyName assemblyName) : base(ReportKind.Error, assemblyName)
			{
			}
		}

		/// <summary>
		/// The assembly was found only in another version, which the reference now uses.
		/// </summary>
		public class AssemblyVersionNotFoundReport : Report
		{
			private Version assemblyFoundVersion;

			public AssemblyVersionNotFoundReport(AssemblyName assemblyName, Version assemblyFoundVersion) : base(ReportKind.Warning, assemblyName)
			{
				this.assemblyFoundVersion = assemblyFoundVersion;
			}

			public Version AssemblyFoundVersion
			{
				get { return this.assemblyFoundVersion; }
			}
		}

		#endregion

		internal string fullName;
		internal string path;
		private AssemblyName assemblyName;
		private IRootNamespace rootNamespace;

		protected AssemblyReference(XmlLoaderInfo info) : base(info)
		{
		}

		public AssemblyReference(DataObject owner, AssemblyName assemblyName) : base(owner)
		{
			if (assemblyName == null)
				throw new ArgumentNullException("assemblyName");
			this.assemblyName = assemblyName;
			this.fullName = assemblyName.FullName;
			this.path = GetPath(assemblyName);
		}

		/// <summary>
		/// Rebuilds the assembly name from the project file. A saved path that still exists is
		/// used as it is; otherwise the framework's assemblies are searched by name, preferring the
		/// saved major and minor version.
		/// </summary>
		protected internal override void Initialize(XmlLoaderInfo info)
		{
			base.Initialize(info);

			AssemblyName saved = new AssemblyName(this.fullName);
			if (this.path != null && this.path.Length > 0 && File.Exists(this.path))
			{
				saved.CodeBase = new Uri(Path.GetFullPath(this.path)).AbsoluteUri;
				this.assemblyName = saved;
				return;
			}

			AssemblyName found = null;
			if (saved.Version != null)
				found = AssemblyLocations.InstanceFramework.FindAssembly(saved.Name, saved.Version.Major, saved.Version.Minor);
			if (found == null)
				found = AssemblyLocations.InstanceFramework.FindAssembly(saved.Name);

			if (found == null)
			{
				this.assemblyName = saved;
				AddReport(new AssemblyNotFoundReport(saved));
			}
			else
			{
				if (saved.Version != null && found.Version != null
					&& (saved.Version.Major != found.Version.Major || saved.Version.Minor != found.Version.Minor))
				{
					AddReport(new AssemblyVersionNotFoundReport(saved, found.Version));
				}
				this.assemblyName = found;
				this.fullName = found.FullName;
				this.path = GetPath(found);
			}
		}

		private static void AddReport(Report report)
		{
			IReportListenerService listener = (IReportListenerService)XServiceManager.Services[typeof(IReportListenerService)];
			if (listener != null)
				listener.AddReport(report);
		}

		/// <summary>
		/// Framework assemblies are found again by name, so only other assemblies keep a path.
		/// </summary>
		private static string GetPath(AssemblyName assemblyName)
		{
			if (assemblyName.CodeBase == null || assemblyName.CodeBase.Length == 0)
				return string.Empty;
			AssemblyName framework = AssemblyLocations.InstanceFramework.FindAssembly(assemblyName.Name);
			if (framework != null && framework.FullName == assemblyName.FullName)
				return string.Empty;
			return new Uri(assemblyName.CodeBase).LocalPath;
		}

		public AssemblyName AssemblyName
		{
			get { return this.assemblyName; }
		}

		public string Name
		{
			get { return this.assemblyName.Name; }
		}

		public string FullName
		{
			get { return this.assemblyName.FullName; }
		}

		/// <summary>
		/// The reflected model of the assembly, read on first use.
		/// </summary>
		public IRootNamespace RootNamespace
		{
			get
			{
				if (this.rootNamespace == null)
					this.rootNamespace = RootNamespaceCache.GetRootNamespace(this.assemblyName);
				return this.rootNamespace;
			}
		}

		MELMEREN.CodeCompletion.CodeCompletionReferenceCategory MELMEREN.CodeCompletion.ICodeCompletionReference.Category
		{
			get { return MELMEREN.CodeCompletion.CodeCompletionReferenceCategory.Assembly; }
		}
	}
}
