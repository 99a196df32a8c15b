using System;

using MELMEREN.SourceCode;

namespace MELMEREN.TextDocument
{
  /// <summary>
  /// Specifies the coordinates of a fold point in a text document either at the
  /// coordinates provided (no virtual space is applicable because the folding
  /// is applicable to an entire line, also character is irelevent as it must
  /// be zero).
  /// </summary>
  public struct FoldingMotion :
    IComparable
  {
    /// <summary>
    /// Starting point of the fold point.
    /// </summary>
    public readonly TextCoordinates Start;

    /// <summary>
    /// Ending point of the fold point.
    /// </summary>
    public readonly TextCoordinates End;

    /// <summary>
    /// Verifies two folding points are equal.
    /// </summary>
    public static bool operator==(FoldingMotion a, FoldingMotion b)
    {
      // Equality goes through CompareTo, so it agrees with the ordering operators.
      return a.CompareTo(b) == 0;
    }

    /// <summary>
    /// Verifies two folding points are not equal.
    /// </summary>
    public static bool operator!=(FoldingMotion a, FoldingMotion b)
    {
      return a.CompareTo(b) != 0;
    }

    /// <summary>
    /// Verifies a is less than b.
    /// </summary>
    public static bool operator<(FoldingMotion a, FoldingMotion b)
    {
      return a.CompareTo(b) < 0;
    }

    /// <summary>
    /// Verifies a is greater than b.
    /// </summary>
    public static bool operator>(FoldingMotion a, FoldingMotion b)
    {
      return a.CompareTo(b) > 0;
    }

    /// <summary>
    /// Verifies a is less than or equal b.
    /// </summary>
    public static bool operator<=(FoldingMotion a, FoldingMotion b)
    {
      return a.CompareTo(b) <= 0;
    }

    /// <summary>
    /// Verifies a is greater than or equal b.
    /// </summary>
    public static bool operator>=(FoldingMotion a, FoldingMotion b)
    {
      return a.CompareTo(b) >= 0;
    }

    /// <summary>
    /// Constructs the fold point using coordinates defined by the user.
    /// </summary>
    public FoldingMotion(TextCoordinates start, TextCoordinates end)
    {
      Start = start;
      End = end;
    }

    /// <summary>
    /// Checks if the provided object is equal to this object, used to implement
    /// ==, != operators and collections.
    /// </summary>
    public override bool Equals(object obj)
    {
      return this.CompareTo(obj) == 0;
    }

    /// <summary>
    /// Inherited from object, not used by application.
    /// </summary>
    public override int GetHashCode()
    {
      // Folds that compare equal have equal Start and End, so their hash codes match.
      return Start.GetHashCode() ^ End.GetHashCode();
    }

    #region IComparable
    /// <summary>
    /// This object is comparable with other objects, the comparison routine
    /// accepts <c>null</c> as a value and results in this object being greater
    /// always with <c>object == null</c> as an argument.
    /// </summary>
    public int CompareTo(object obj)
    {
      if(obj == null)
        return 1;

      // A non-FoldingMotion argument causes an InvalidCastException rather than returning a
      // result.
      FoldingMotion coords = (FoldingMotion)obj;
      int difference = TextCoordinates.Compare(Start, coords.Start);
      // Ties on Start are broken by End in reverse, so the longer, enclosing fold sorts first. For
      // example, a fold from (1,0) to (9,0) comes before one from (1,0) to (3,0).
      return difference != 0 ? difference : TextCoordinates.Compare(coords.End, End);
    }
    #endregion
  }
}
