using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Security.Policy;

namespace MELMEREN.SourceCode.Languages
{
	/// <summary>
	/// an object consisting of all compiler options, regardless of the compilation method
	/// </summary>
	public class SourceCodeCompilerOptions 
	{
		/// <summary>
		/// Pairs a resource file path with the alias it is exposed under; two entries are equal
		/// only when both path and alias match exactly.
		/// </summary>
		public struct ResourceEntry
		{
			public readonly string FullName;
			public readonly string Alias;

			public ResourceEntry ( string fullName, string alias )
			{
				FullName = fullName; 
				Alias = alias; 
			}

			// required by List.Contains() method
			public override bool Equals ( object obj  )
			{
				if ( ! ( obj is ResourceEntry ) ) return false; 
				return ( ( ( ResourceEntry ) obj ).FullName == FullName ) && ( ( ( ResourceEntry ) obj ).Alias == Alias ) ; 
			}

			/// <summary>
			/// Must stay consistent with Equals: equal entries give equal hashes because both
			/// fields feed the same XOR, and null fields are skipped.
			/// </summary>
			public override int GetHashCode ()
			{
				if ( FullName != null && Alias != null )
					return FullName.GetHashCode() ^ Alias.GetHashCode(); 

				if ( FullName != null )
					return FullName.GetHashCode() ; 

				if ( Alias != null )
					return Alias.GetHashCode() ; 

				return base.GetHashCode(); 
			}
		}

		private List<ResourceEntry> resources ; 
		/// <summary>
		/// Each read returns a fresh copy, so callers can't change the list, and calling it inside
		/// a loop allocates every time.
		/// </summary>
		public ResourceEntry[] GetResourceFiles { get { return resources.ToArray(); } }

		private List<string> references ; 
		public string[] GetReferenceFiles { get { return references.ToArray(); } }

		private List<string> sources ; 
		public string[] GetSourceFiles { get { return sources.ToArray(); } }

		private TempFileCollection tempFiles;

		public SourceCodeCompilerOptions ()
		{
			tempFiles = new TempFileCollection();
			resources = new List<ResourceEntry >(4); 
			sources = new List<string>(4); 
			references = new List<string>(4); 
		}

		/// <summary>
		/// Adds a resource file as an alias.
		/// </summary>
		/// <param name="fullName">resource file full pathname</param>
		/// <param name="alias">"alias name" for this resource file</param>
		/// <param name="temporary">true to have the compiler engine cover the resource file as temporary</param>
		public void AddResourceFile ( string fullName, string alias , bool temporary )
		{
			// The overload below takes the same lock again; Monitor locks are re-entrant, so the
			// nested call doesn't deadlock.
			lock ( this )
			{
				if ( fullName == null || fullName.Length == 0 ) 
					throw new ArgumentNullException ( "fullName" ); 
			
				// The file is registered for temp cleanup only when asked to and only once; the
				// false argument keeps it when the collection is deleted with keepFiles set.
				if ( temporary && _TestFileIsTemporary ( fullName ) )
					tempFiles.AddFile ( fullName, false ); 

				AddResourceFile ( fullName, alias );
			}
		}

		/// <summary>
		/// Appends a resource file as an alias.
		/// </summary>
		/// <param name="fullName">resource file full pathname</param>
		/// <param name="alias">"alias name" for this resource file</param>
		public void AddResourceFile ( string fullName, string alias )
		{
			lock ( this )
			{
				if ( fullName == null || fullName.Length == 0 ) 
					throw new ArgumentNullException ( "fullName" ); 
			
				// Alias is required here but not in the overload above, which still fails through
				// this call when the alias is null or empty.
				if ( alias == null || alias.Length == 0 ) 
					throw new ArgumentNullException ( "alias" ); 

				ResourceEntry re = new ResourceEntry ( fullName, alias ) ; 

				// Duplicate path and alias pairs are ignored silently, so adding the same entry
				// again leaves the order unchanged.
				if ( ! resources.Contains ( re ) ) 
					resources.Add ( re );
			}
		}

		/// <summary>
		/// test if the file is NOT temporary confirmed 
		/// </summary>
		/// <param name="fullName">file name</param>
		/// <returns>true whether file is not temporary</returns>
		private bool _TestFileIsTemporary ( string fullName )
		{
			if ( fullName == null || fullName.Length == 0 ) 
				throw new ArgumentNullException ( "fullName" ); 
			
			// Comparison is exact and case-sensitive, so "a.cs" and "A.CS" count as different
			// files.
			foreach ( string s in tempFiles )
				if ( s == fullName ) return false; 

			return true; 
		}


		/// <summary>
		/// Adds the reference assembly.
		/// </summary>
		/// <param name="fullName">file reference</param>
		/// <param name="temporary">true to have the compiler engine cover the file as temporary</param>
		public void AddReferenceFile ( string fullName, bool temporary )
		{
			lock ( this )
			{
				if ( fullName == null || fullName.Length == 0 ) 
					throw new ArgumentNullException ( "fullName" ); 

				if ( temporary && _TestFileIsTemporary ( fullName ) )
					tempFiles.AddFile ( fullName, false ); 

				AddReferenceFile ( fullName );
			}
		}

		/// <summary>
		/// appends the assembly reference
		/// </summary>
		/// <param name="fullName">file reference</param>
		public void AddReferenceFile ( string fullName )
		{
			lock ( this )
			{
				if ( fullName == null || fullName.Length == 0 ) 
					throw new ArgumentNullException ( "fullName" ); 

				// References are de-duplicated by exact string, keeping first-add order.
				if ( ! references.Contains ( fullName ) ) 
					references.Add ( fullName );
			}

		}

		/// <summary>
		/// Adds the file to compile
		/// </summary>
		/// <param name="fullName">source file name</param>
		/// <param name="temporary">true to have the compiler engine cover the file as temporary</param>
		public void AddSourceFile ( string fullName, bool temporary )
		{
			lock ( this )
			{
				if ( fullName == null || fullName.Length == 0 ) 
					throw new ArgumentNullException ( "fullName" ); 

				if ( temporary && _TestFileIsTemporary ( fullName ) )
					tempFiles.AddFile ( fullName, false ); 

				AddSourceFile ( fullName );
			}
		}

		/// <summary>
		/// appends a source file
		/// </summary>
		/// <param name="fullName">source file name</param>
		public void AddSourceFile ( string fullName )
		{
			lock ( this )
			{
				if ( fullName == null || fullName.Length == 0 ) 
					throw new ArgumentNullException ( "fullName" ); 

				// Sources are de-duplicated by exact string, keeping first-add order.
				if ( ! sources.Contains ( fullName ) ) 
					sources.Add ( fullName ); 
			}
		}

		
#region CompilerParameters_Imitation
		/// <summary>
		/// These mirror the settings of CodeDom CompilerParameters so they can be carried over
		/// whichever way the build is run.
		/// </summary>
		private bool  
			allowUnsafeBlocks, 
			checkForOverflowUnderflow, 
			debugSymbols, 
			noWin32Manifest, 
			optimize, 
			treatWarningsAsErrors ; 
		private int 
			warningLevel ; 

		/// <summary>"/unsafe[+]- : Allow 'unsafe' code."</summary>
		public bool AllowUnsafeBlocks
		{
			get { return allowUnsafeBlocks; }
			set { allowUnsafeBlocks = value;}
		}
		public bool CheckForOverflowUnderflow
		{
			get { return checkForOverflowUnderflow; }
			set { checkForOverflowUnderflow = value;}
		}
		public bool DebugSymbols
		{
			get { return debugSymbols; }
			set { debugSymbols = value;}
		}
		public bool NoWin32Manifest
		{
			get { return noWin32Manifest; }
			set { noWin32Manifest = value;}
		}
		/// <summary>
		/// Kept only for interface shape: it always reads false and ignores writes.
		/// </summary>
		[Obsolete] 
		public bool IncrementalBuild
		{
			get { return false; }
			set {}
		}
		public bool Optimize
		{
			get { return optimize; }
			set { optimize = value;}
		}
		public bool TreatWarningsAsErrors
		{
			get { return treatWarningsAsErrors; }
			set { treatWarningsAsErrors = value;}
		}
		/// <summary>
		/// Stored as given with no range check; any limit is enforced wherever the value is used.
		/// </summary>
		public int WarningLevel
		{
			get { return warningLevel; }
			set { warningLevel = value;}
		}

		/// <summary>TempFileCollection for the source code</summary>
		public TempFileCollection TempFiles { get { return tempFiles; } }

		/// <summary>True to generate the compiled assembly in memory.</summary>
		private bool generateInMemory; 
		/// <summary>"/nostdlib[+]- : True to have the compiler not use mscorlib."</summary>
		private bool doNotUseMscorlib;

		public bool GenerateInMemory
		{
			get { return generateInMemory; }
			set { generateInMemory = value; }
		}

		public bool DoNotUseMscorlib
		{
			get { return doNotUseMscorlib; }
			set { doNotUseMscorlib = value; }
		}

		private Evidence evidence; 
		private string outputAssembly, target, win32Ico, 
			debugSymbolFileName, 
			compilerOptions, 
			defineConstants, 
			main, 
			platform ; 

		/// <summary> "/baseaddress : Specify the base address to be used by the system. "</summary>
		private long baseAddress, fileAlignment ; 

		public Evidence Evidence
		{
			get { return evidence; }
			set { evidence = value; }
		}

		/// <summary>"/out : Name of the executable this should create." </summary>
		public string OutputAssembly
		{
			get { return outputAssembly; }
			set { outputAssembly = value; }
		}

		/// <summary>"/target, /t: List what .NET run time version you are targetting; exe, library, or winexe, default to winexe."</summary>
		public string Target
		{
			get { return target; }
			set { target = value; }
		}

		///<summary>"/win32icon : Path and name of the .ico to be used in compilation, "</summary>
		public string Win32Ico
		{
			get { return win32Ico; }
			set { win32Ico = value; }
		}

		/// <summary>"/main : Specifies which class has the main method you want to call."</summary>
		public string Main
		{
			get { return main; }
			set { main = value; }
		}

		/// <summary>List of other options to be added to the command line.</summary>
		public string CompilerOptions
		{
			get { return compilerOptions; }
			set { compilerOptions = value; }
		}

		/// <summary>"/baseaddress : Base address for the library to be built. Always use a hexadecimal value for this. "</summary>
		public long BaseAddress
		{
			// Stored as a plain number; the hex form mentioned above concerns how it is written on
			// the command line.
			get { return baseAddress; }
			set { baseAddress = value; }
		}

		/// <summary>Path to the debug symbol file.</summary>
		public string DebugSymbolFileName
		{
			get { return debugSymbolFileName; }
			set { debugSymbolFileName = value; }
		}

		/// <summary>"/define : List whitespace or semicolon delimited defines to used in the command line " </summary>
		public string DefineConstants
		{
			get { return defineConstants; }
			set { defineConstants = value; }
		}

		/// <summary>"/platform : Output CLR runtime platform. This can be 'anycpu', 'x86', 'Itanium', or 'x64'."</summary>
		public string Platform
		{
			get { return platform; }
			set { platform = value; }
		}

		private string suppressSpecificWarnings, importCustomWin32Manifest, documentationFile, languageVersion;
        private string findSourceFilesInSubdirectories;

		/// <summary>"/nowarn : Disables specific warning messages"</summary>
		public string SuppressSpecificWarnings
		{
			get { return suppressSpecificWarnings; }
			set { suppressSpecificWarnings = value; }
		}

		/// <summary>The file name to use for the managed application manifest.</summary>
		public string ImportCustomWin32Manifest
		{
			get { return importCustomWin32Manifest; }
			set { importCustomWin32Manifest = value; }
		}

		/// <summary>Document file.</summary>
		public string DocumentationFile
		{
			get { return documentationFile; }
			set { documentationFile = value; }
		}

        /// <summary>"/recurse : Find source files recursively in subdirectories"</summary>
        public string FindSourceFilesInSubdirectories
        {
            get { return findSourceFilesInSubdirectories; }
            set { findSourceFilesInSubdirectories = value; }
        }

		/// <summary>"/langversion : ISO-1 or Default"</summary>
		public string LanguageVersion
		{
			get { return languageVersion; }
			set { languageVersion = value; }
		}

		/// <summary>A file alignment number.</summary>
		public long FileAlignment
		{
			get { return fileAlignment; }
			set { fileAlignment = value; }
		}
	
#endregion
	}
}
