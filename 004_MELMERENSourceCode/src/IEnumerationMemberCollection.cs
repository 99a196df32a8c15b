namespace MELMEREN.SourceCode {
  /// <summary>
  /// Represents a collection of enumeration members.
  /// </summary>
  public interface IEnumerationMemberCollection : IChangeReportingCollection
  {
    /// <summary>
    /// Adds a new enumeration member to the collection.
    /// </summary>
    int Add(IEnumerationMember value);
    /// <summary>
    /// Removes a member from the collection.
    /// </summary>
    void Remove(IEnumerationMember value);
    /// <summary>
    /// Inserts a new enumeration member to the collection.
    /// </summary>
    void Insert(int index, IEnumerationMember value);

    /// <summary>
    /// Gets whether a member is part of the collection.
    /// </summary>
    bool Contains(IEnumerationMember value);

    /// <summary>
    /// Copies the collection of members into a single-dimension array.
    /// </summary>
    void CopyTo(IEnumerationMember[] array, int index);

    /// <summary>
    /// Gets the member of the collection at the specified index.
    /// </summary>
    IEnumerationMember this[int index] { get; }
  }
}
