namespace MELMEREN.SourceCode
{
  /// <summary>
  /// Represents the accessor method of a property or indexer declaration.
  /// </summary>
  public interface IAccessor : IChangeNotifier, IHasCode, IHasAttributes
  {
    /// <summary>
    /// Gets whether the accessor is explicitly declared.
    /// </summary>
    IBooleanValue IsDeclared {get; }
  }
}
