using System;

namespace MELMEREN.SourceCode
{
  /// <summary>
  /// Represents a responisble object that exposes additional properties.
  /// </summary>
  public interface IExtendedResponsibleObject
  {
    /// <summary>
    /// Gets the object that is responsible for throwing the error.
    /// </summary>
    object Object
    {
      // Typed as object, so callers must check the concrete type before using it.
      get;
    }
    /// <summary>
    /// Gets the location where the error was detected.
    /// </summary>
    Location Origin
    {
      get;
    }
    /// <summary>
    /// Gets extra information supplied to describe more accurately the
    /// circumstances of the error.
    /// </summary>
    ResponsibleObjectCharacteristics Characteristics
    {
      // Adds detail beyond Object and Origin about how the error arose.
      get;
    }
  }
}
