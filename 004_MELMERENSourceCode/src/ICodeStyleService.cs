using System;

using MELMEREN.XUtility;

namespace MELMEREN.SourceCode
{
  /// <summary>
  /// Provides customizacion capabilities for the look of coding
  /// represented from the generation tool.
  /// </summary>
  public interface ICodeStyleService : IXService
  {
    /// <summary>
    /// Occurs when the code style has changed.
    /// </summary>
    event EventHandler CodeStyleChanged;
    /// <summary>
    /// Gets the braces layout style part of the code style.
    /// </summary>
    IBracesLayoutCodeStyle BracesLayout { get; }
    /// <summary>
    /// Gets or sets the indentation size.
    /// </summary>
    int IndentSize { get; set; }
  }
}
