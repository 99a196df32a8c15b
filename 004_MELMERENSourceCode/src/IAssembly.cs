using System;

namespace MELMEREN.SourceCode
{
  /// <summary>
  /// Represents a assembly.
  /// </summary>
  public interface IAssembly : IHasName, ICodeObject
  {
    /// <summary>
    /// Gets a collection of modules.
    /// </summary>
    IModuleCollection Modules { get; }
    /// <summary>
    /// Gets the full name of the assembly.
    /// </summary>
    IStringValue FullName { get; }
    /// <summary>
    /// Gets whether the assebmly comes from the Global Assembly Cache (GAC).
    /// </summary>
    IBooleanValue GlobalAssemblyCache { get; }
    /// <summary>
    /// Gets the location, as a URI, where the assembly was originally.
    /// </summary>
    IStringValue CodeBase { get; }
    /// <summary>
    /// Gets the location of the assembly.
    /// </summary>
    IStringValue Location { get; }
    /// <summary>
    /// Gets the version of the assembly.
    /// </summary>
    System.Version Version { get; }
  }
}
