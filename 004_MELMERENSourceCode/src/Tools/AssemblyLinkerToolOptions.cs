using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;

namespace MELMEREN.SourceCode.Tools
{
	public class AssemblyLinkerToolOptions
	{
		public AssemblyLinkerToolOptions()
		{
			this.resources  = new List<ResourceEntry>(4);
			this.sources    = new List<SourceEntry>(4);
			this.tempFiles  = new TempFileCollection();
		}

		/// <summary>
		/// Adds a source file to the array of source files that will be compiled into the target
		/// object file.
		/// </summary>
		/// <param name="file">Path to source file (or module) that will be linked into assembly.</param>
		/// <exception cref="System.ArgumentNullException">If file is not a valid string.</exception>
		public void AddSource(string file)
		{
			// The cast picks the two-string overload.
			AddSource(file, null);
		}

		/// <summary>
		/// Adds a source file to the array of source files that will be compiled into the target
		/// object file.
		/// </summary>
		/// <param name="file">Path to source file (or module) that will be linked into assembly.</param>
		/// <param name="target">Target type for assembly (.exe, .dll)</param>
		/// <exception cref="System.ArgumentNullException">If file is not a valid string.</exception>
		public void AddSource(string file, string target)
		{
			// An empty path is reported as ArgumentNullException, the same as null.
			if ((file == null) || (file.Length == 0)) throw new ArgumentNullException("file");
			sources.Add(new SourceEntry(file, target));
		}

		/// <summary>
		/// Returns the added resources. Use properties in return struct to get resource full name
		/// alias and private information.
		/// </summary>
		public ResourceEntry[] GetResourceFiles { get { return resources.ToArray(); } }

		/// <summary>
		/// Returns a copy, so changes to the array do not reach the stored list.
		/// </summary>
		public SourceEntry[] GetSourceFiles { get { return sources.ToArray(); } }

		/// <summary>
		/// Adds a resource file.
		/// </summary>
		public void AddResourceFile(string fullName, string alias, bool isPrivate, bool temporary)
		{
			// A temporary file is registered with keepFile false, so TempFileCollection deletes it
			// on cleanup. It is registered before the checks in the three-argument overload, so a
			// bad alias leaves the file registered with no resource entry added.
			if (temporary)
			{
				tempFiles.AddFile(fullName, false);
			}
			AddResourceFile(fullName, alias, isPrivate);
		}

		/// <summary>
		/// Adds a resource file.
		/// </summary>
		public void AddResourceFile(string fullName, string alias)
		{
			this.AddResourceFile(fullName, alias, false);
		}

		/// <summary>
		/// Add a private resource file.
		/// </summary>
		public void AddResourceFile(string fullName, string alias, bool isPrivate)
		{
			if ((fullName == null) || (fullName.Length == 0)) throw new ArgumentNullException("fullName");
			// Both the name and the alias are required; the command line always writes the alias
			// after the file name.
			if ((alias == null) || (alias.Length == 0)) throw new ArgumentNullException("alias");

			resources.Add(new ResourceEntry(fullName, alias, isPrivate));
		}

		public TempFileCollection TempFiles
		{
			get
			{
				return tempFiles;
			}
		}

		/// <summary>
		/// Specifies the name of the class or module containing 
		/// Sub Main when the source language is Microsoft intermediate 
		/// language (MSIL). This enables you to explicitly specify 
		/// Sub Main for executable files. 
		/// </summary>
		public string Main
		{
			get
			{
				return this.main;
			}
			set
			{
				if (value != this.main)
				{
					this.main = value;
				}
			}
		}

		/// <summary>
		/// Generates the output file in the specified location.
		/// </summary>
		public string OutputAssembly
		{
			get
			{
				return this.outputAssembly;
			}
			set
			{
				if (value != this.outputAssembly)
				{
					this.outputAssembly = value;
				}
			}
		}


		/// <summary>
		/// Specifies the culture string for satellite resource assembly
		/// </summary>
		public string Culture
		{
			get
			{
				return culture;
			}
			set
			{
				culture = value;
			}
		}

		/// <summary>
		/// Specifies the target assembly type. Either .dll, .exe, .win (Windows 32 executable application with a .exe extension), or .net (.NET executable application with an extension of .exe s).
		/// </summary>
		public string Target
		{
			get
			{
				return target;
			}
			set
			{
				target = value;
			}
		}

		public string Win32Ico
		{
			get
			{
				return win32Ico;
			}
			set
			{
				win32Ico = value;
			}
		}

		public string Win32Res
		{
			get
			{
				return win32res;
			}
			set
			{
				win32res = value;
			}
		}

		public string Template
		{
			get
			{
				return template;
			}
			set
			{
				if (value != this.template)
				{
					this.template = value;
				}
			}
		}

		/// <summary>
		/// Target may be null. The source is then written as just the quoted file path.
		/// </summary>
		public struct SourceEntry
		{
			public readonly string File;
			public readonly string Target;
			public SourceEntry(string file, string target)
			{
				this.File   = file;
				this.Target = target;
			}
		}

		public struct ResourceEntry
		{
			/// <summary>
			/// Specify the full path and name of the resource file.
			/// </summary>
			public readonly string FullName;

			/// <summary>
			/// Use the alias parameter to specify the name of the resource 
			/// file that is embedded in the output file.
			/// </summary>
			public readonly string Alias;				

			/// <summary>
			/// Marks the resource as private if the parameter is true. By default 
			/// the resource is public. Public resources are private to the assembly 
			/// if the containing assembly is a friend assembly.
			/// </summary> 
			public readonly bool IsPrivate;				
        
			public ResourceEntry(string fullName, string alias)
			{
				this.FullName   = fullName;
				this.Alias      = alias;
				this.IsPrivate  = false;
			}

			public ResourceEntry(string fullName, string alias, bool isPrivate)
			{
				this.FullName   = fullName;
				this.Alias      = alias;
				this.IsPrivate  = isPrivate;
			}
		}

		private List<ResourceEntry>     resources;
		private List<SourceEntry>       sources;

		private TempFileCollection      tempFiles;

		private string main;
		private string outputAssembly;
		private string culture;
		private string target;
		private string win32Ico;
		private string win32res;
		private string template;
	}
}
