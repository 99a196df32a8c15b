using System;

namespace MELMEREN.GAC
{
  /// <summary>
  /// Where new assembly locations go in the search order of an <see cref="AssemblyLocations"/> object.
  /// </summary>
  public enum PosType
  {
    /// <summary>Before all present locations: searched first.</summary>
    First,
    /// <summary>After all present locations: searched last.</summary>
    Last
  }
}
