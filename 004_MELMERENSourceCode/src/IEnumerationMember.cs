namespace MELMEREN.SourceCode {
  /// <summary>
  /// Represents a member of an enumeration.
  /// </summary>
  public interface IEnumerationMember : MELMEREN.CodeCompletion.IHasCodeCompletionClassification, ICodeObject, IHasName
  {
    /// <summary>
    /// Gets the initialization expression for the member.
    /// </summary>
    IStringValue InitialExpression { get; }
  }
}
