using System;
using System.IO;
using MELMEREN.SourceCode.UserData;


namespace MELMEREN.SourceCode.Project{
  /// <summary>Holds all settings of a project</summary>
  /// <remarks>
  /// There is one default configuration <see cref="ProjectConfiguration"/> that can fit user needs most of the times.
  /// 
  /// Any other wanted configurations hjave to be added using the <see cref="Configurations"/> property of a 
  /// <see cref="Project"/>.
  /// 
  /// Each project can have such x configurations.
  /// </remarks>
  public class ProjectConfiguration : Properties{
    //
    // Properties
    //


    /// <summary>Gets/sets the name of the configuration</summary>
    /// <value>The name of the configuration</value>
    public string Name{
      get{
        // Every property reads its entry through the Properties indexer by the key registered in
        // InitProperties. The cast must match the boxed type of the value added there, or the
        // getter throws InvalidCastException.
        return (string)this["Name"].Value;
      }
      set{
        this["Name"].Value = value;
      }
    }
    
    /// <summary>Gets/Sets if to allow unsafe code blocks (for pointer, /UNSAFE command line switch)</summary>
    /// <value>True to allow unsafe code</value>
    public bool AllowUnsafeBlocks{
      get{
        return (bool)this["AllowUnsafeBlocks"].Value;
      }
      set{
        this["AllowUnsafeBlocks"].Value = value;
      }
    }


    /// <summary>Gets/Sets the base address for the file that gets compiled (/BASEADDRESS command line switch)</summary>
    /// <value>The base address for the file that is compiled</value>
    public long BaseAddress{
      // Stored as a boxed long. InitProperties casts the default to long explicitly so that this
      // unboxing cast succeeds.
      get{
        return ((long)this["BaseAddress"].Value);
      }
      set{
        this["BaseAddress"].Value = value;
      }
    }
   
      
    public bool CheckForOverflowUnderflow{
      get{
        return (bool)this["CheckForOverflowUnderflow"].Value;
      }
      set{
        this["CheckForOverflowUnderflow"].Value = value;
      }
    }


    /// <summary>Gets/Sets the defines for the compilers (DEBUG, etc, /DEFINE command line switch)</summary>
    /// <value>The defines as a string that has the correct command line switch format (;)</value>
    public string DefineConstants{
      get{
        return (string)this["DefineConstants"].Value;
      }
      set{
        this["DefineConstants"].Value = value;
      }
    }


    /// <summary>Gets/Sets the target platform for the compiler (/PLATFORM command line switch)</summary>
    /// <value>The target platform for compiling, like x86</value>
    public string Platform{
      get{
        return (string)this["Platform"].Value;
      }
      set{
        this["Platform"].Value = value;
      }
    }

    
    public string DocumentationFile{
      get{
        return (string)this["DocumentationFile"].Value;
      }
      set{
        this["DocumentationFile"].Value = value;
      }
    }


    /// <summary>Gets/Sets whether to include debugging information (/DEBUG command line switch)</summary>
    /// <value>True to include debug information</value>
    public bool DebugSymbols{
      get{
        return (bool)this["DebugSymbols"].Value;
      }
      set{
        this["DebugSymbols"].Value = value;
      }
    }


    /// <summary>
    /// Stored as a boxed long, like BaseAddress. The default is added with a long cast for the same
    /// reason.
    /// </summary>
    public long FileAlignment{
      get{
        return (long)this["FileAlignment"].Value;
      } 
      set{
        this["FileAlignment"].Value = value;
      }
    }
    

    /// <summary>
    /// This property always reports false and discards assignments. The "IncrementalBuild" entry
    /// registered in InitProperties is never read or written through it.
    /// </summary>
    [Obsolete]
    public bool IncrementalBuild{
      get{ 
				return false;
			}
      set{
				// no longer supported
			}
    }


    public bool Optimize{
      get{
        return (bool)this["Optimize"].Value;
      }
      set{
        this["Optimize"].Value = value;
      }
    }


    public string OutputPath{
      get{
        return (string)this["OutputPath"].Value;
    	}
      set{
        this["OutputPath"].Value = value;
      }
    }
    

    public bool TreatWarningsAsErrors{
      get{ 
        return (bool)this["TreatWarningsAsErrors"].Value;
      }
      set{        
        this["TreatWarningsAsErrors"].Value = value;
      }
    }


    /// <summary>
    /// Stored as a boxed int, because the default 4 is added as an int literal. Storing any other
    /// numeric type under this key would break the cast.
    /// </summary>
    public int WarningLevel{
      get{
        return (int)this["WarningLevel"].Value;
      }
      set{
        this["WarningLevel"].Value = value;
      }
    }
    

    public string WorkingDirectory{
      get{        
        return (string)this["WorkingDirectory"].Value;
      }
      set{        
        this["WorkingDirectory"].Value = value;
      }
    }
    

    public string CommandLineArguments{
      get{
        return (string)this["CommandLineArguments"].Value;
      }
      set{
        this["CommandLineArguments"].Value = value;
      }
    }
    

    /// <remarks>
    /// Text from VSNET Docs
    /// This option doesn't appear as a field in Visual Studio .NET projects.
    /// Specifies whether you want to add a reference to mscorlib.dll to your project.
    /// 
    /// In general, you need this option to create programs for the common language 
    /// runtime (CLR), except for a rare kind of program called a “metadata version 
    /// viewer”. A metadata version viewer is intended to be used from the command line 
    /// as a simple command-line tool without specifying /noconfig. If you are creating 
    /// a metadata version viewer, set the /nostdlib command-line option.
    /// </remarks>
    public bool DoNotUseMscorlib{
      get{
        return (bool)this["DoNotUseMscorlib"].Value;
      }
      set{
        this["DoNotUseMscorlib"].Value = value;
      }
    }
    

    public string SuppressSpecificWarnings{
      get{
        return (string)this["SuppressSpecificWarnings"].Value;
      }
      set{
        this["SuppressSpecificWarnings"].Value = value;
      }
    }
    

    public bool RegisterForCOMInterop{
      get{
        return (bool)this["RegisterForCOMInterop"].Value;
      }
      set{
        this["RegisterForCOMInterop"].Value = value;
      }
    }
    

    public string FindSourceFilesInSubdirectories{
      get{
        return (string)this["FindSourceFilesInSubdirectories"].Value;
      }
      set{
        this["FindSourceFilesInSubdirectories"].Value = value;
      }
    }
    

    public string DebugSymbolFileName{
      get{
        return (string)this["DebugSymbolFileName"].Value;
      }
      set{
        this["DebugSymbolFileName"].Value = value;
      }
    }
    

    public string LanguageVersion{
      get{
        return (string)this["LanguageVersion"].Value;
      }
      set{
        this["LanguageVersion"].Value = value;
      }
    }
    public string ImportCustomWin32Manifest{
      get{
        return (string)this["ImportCustomWin32Manifest"].Value;
      }
      set{
        this["ImportCustomWin32Manifest"].Value = value;
      }
    }


    public bool NoWin32Manifest{
      get{
        return (bool)this["NoWin32Manifest"].Value;
      }
      set{
        this["NoWin32Manifest"].Value = value;
      }
    }


    public bool IsBuildable{
      get{return (bool)this["IsBuildable"].Value;}
      set{this["IsBuildable"].Value = value;}
    }


    public bool IsRunable{
      get{return (bool)this["IsRunable"].Value;}
      set{this["IsRunable"].Value = value;}
    }


    public bool StartWithIE{
      get{return (bool)this["StartWithIE"].Value;}
      set{this["StartWithIE"].Value = value;}
    }


    public string StartPage{
      get{return (string)this["StartPage"].Value;}
      set{this["StartPage"].Value = value;}
    }


    public string StartURL{
      get{ return (string)this["StartURL"].Value;}
      set{ this["StartURL"].Value = value;}
    }


    public string StartProgram{
      get{ return (string)this["StartProgram"].Value;}
      set{ this["StartProgram"].Value = value;}
    }


    /// <summary>
    /// Stored as a boxed StartAction enum value, with the default StartAction.Project.
    /// </summary>
    public StartAction StartAction{
      get{ return (StartAction)this["StartAction"].Value;}
      set{ this["StartAction"].Value = value;}
    }

    public bool DoNotShowWarnings{
      get{return (bool)this["DoNotShowWarnings"].Value;}
      set{this["DoNotShowWarnings"].Value = value;}
    }


    //
    // Helper
    //
    
    /// <summary>Gets/sets the Define Constants property as an array of strings</summary>
    /// <value>
    /// A compile defined constants as array of strings or null if no constant is defined.
    /// </value>
    public String[] DefineConstantsArray{
      // An empty or null string yields null, not an empty array. Split keeps empty entries, so
      // "DEBUG; TRACE;" gives "DEBUG", "TRACE" and "" after trimming.
      get{
        // splitting string
        string constants = DefineConstants;
        if(constants == null || constants.Length == 0){
          return null;
        }else{
          string[] ar = constants.Split(';');
			    if(ar != null){
				    for(int i=0; i<ar.Length; i++){
					    ar[i] = ar[i].Trim();
				    }                  
			    }
			    return ar;
        }
      }
      // A null array is stored as the empty string, so reading back gives null. ["DEBUG","TRACE"]
      // is stored as "DEBUG;TRACE". An empty array also joins to "" and reads back as null.
      set{
        // rebuilding of string
		    if(value != null){
			    DefineConstants = string.Join(";", value);
		    }else{
			    DefineConstants = string.Empty;
		    }
      }
    }

    /// <summary>Gets the full path of the output</summary>
    /// <value>
    /// The full path of the output
    /// </value>
    public string OutputFullName{
      // Only valid when Owner is a Project; otherwise it throws InvalidProjectException. With
      // FullPath "C:\Proj", OutputPath "bin\Debug" and OutputFileName "App.exe", the result is
      // "C:\Proj\bin\Debug\App.exe". If OutputPath is rooted, Path.Combine drops the project path.
      get{
        Project project = Owner as Project;
        if(project == null){
          throw new InvalidProjectException("Project is not specified.");
        }
        return Path.Combine(project.FullPath, Path.Combine(OutputPath, project.Properties.OutputFileName));
      }
    }
    
    
    /// <summary>
    /// Registers every key after the base constructor has run. Each property getter depends on its
    /// entry existing.
    /// </summary>
    protected ProjectConfiguration(XmlLoaderInfo info) : base(info){
      InitProperties();
    }

    /// <summary>Default constructor</summary>
    /// <param name="owner"><see cref="DataObject"/> the owner of this configuration</param>
    public ProjectConfiguration(DataObject owner) : base(owner){
      InitProperties();
    }


    /// <summary>Constructor with specifying name, constants and output path</summary>
    /// <param name="name">Name of the configuration</param>
    /// <param name="constants">Constants of the configuration</param>
    /// <param name="outputPath">Output path of this configuration</param>
    /// <param name="owner"><see cref="DataObject"/> the owner of this configuration</param>    
    public ProjectConfiguration(string name, string[] constants, string outputPath, DataObject owner) : base(owner){
      // InitProperties must run before these assignments, because each setter indexes an entry
      // that it registers.
      InitProperties();
      Name = name;
      // Goes through DefineConstantsArray, so a null array becomes an empty DefineConstants
      // string.
      DefineConstantsArray = constants;
      OutputPath = outputPath;
    }
    
    
    /// <summary>
    /// Registers every key the properties use. A new property needs its key added here, and the
    /// boxed type of the value chosen here fixes the cast its getter must use.
    /// </summary>
    void InitProperties(){
	    Add("Name", string.Empty, string.Empty);
	    Add("AllowUnsafeBlocks", false, false);
	    Add("BaseAddress", (long)285212672, (long)285212672);
	    Add("CheckForOverflowUnderflow", false, false);	    
	    Add("DefineConstants", string.Empty, string.Empty);
      Add("DocumentationFile", string.Empty, string.Empty);
      Add("SuppressSpecificWarnings", string.Empty, string.Empty);
      Add("DebugSymbols", true, true);      
      Add("DoNotShowWarnings", false, false);
      Add("FileAlignment", (long)4096, (long)4096);
      Add("IncrementalBuild", false, false);
      Add("RegisterForCOMInterop", false, false);
      Add("Optimize", false, false);
      Add("OutputPath", string.Empty, string.Empty);
      Add("Platform", "x86", "x86");
      Add("CommandLineArguments", string.Empty, string.Empty);
      Add("WorkingDirectory", string.Empty, string.Empty);
	    Add("TreatWarningsAsErrors", false, false);
      Add("DoNotUseMscorlib", false, false);
      Add("FindSourceFilesInSubdirectories", string.Empty, string.Empty);
      Add("DebugSymbolFileName", string.Empty, string.Empty);
      Add("LanguageVersion", string.Empty, string.Empty);
	    Add("ImportCustomWin32Manifest", string.Empty, string.Empty);
	    Add("NoWin32Manifest", false, false);
      Add("WarningLevel", 4, 4);
      Add("IsBuildable", true, true);
      Add("IsRunable", true, true);
      Add("StartWithIE", false, false);
      Add("StartPage", string.Empty, string.Empty);
      Add("StartURL", string.Empty, string.Empty);
      Add("StartProgram", string.Empty, string.Empty);
      Add("StartAction", StartAction.Project, StartAction.Project);
    }
  }
}
