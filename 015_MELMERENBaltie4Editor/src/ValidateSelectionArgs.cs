using System.Collections;

using MELMEREN.Baltie4.Editor.Glyphs;
using MELMEREN.Baltie4.IconCode;
using MELMEREN.XUtility;

namespace MELMEREN.Baltie4.Editor
{
  /// <summary>
  /// Represents the arguments for glyph selection checking.
  /// </summary>
  public class ValidateSelectionArgs
  {
    private Hashtable properties = new Hashtable ();
    private Glyph first, last;

    /// <summary>
    /// Gets user defined properties.
    /// </summary>
    public Hashtable Properties
    {
      [System.Diagnostics.DebuggerStepThrough]
      get 
      {
        return properties;
      }
    }

    /// <summary>
    /// First glyph that was actually selected.
    /// </summary>
    public Glyph FirstGlyph
    {
      [System.Diagnostics.DebuggerStepThrough]
      get 
      {
        return first;
      } 
      [System.Diagnostics.DebuggerStepThrough]
      set
      {
        first = value;
      }
    }

    /// <summary>
    /// Last glyph that was actually selected.
    /// Can be null.
    /// </summary>
    public Glyph LastGlyph
    {
      [System.Diagnostics.DebuggerStepThrough]
      get 
      {
        return last;
      }
      [System.Diagnostics.DebuggerStepThrough]
      set
      {
        last = value;
      }
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="first">First selected glyphs.</param>
    /// <param name="last">Last selected glyph.</param> 
    public ValidateSelectionArgs (Glyph first, Glyph last)
    {
      this.first = first;
      this.last = last;
    }

    // May take a long time, because of a command list.
    private bool IsPrev (
      IconCommand preFirst,
      IconCommand preSecond)
    {
      for (; preFirst != null; preFirst = preFirst.FollowingCommand) 
      {
        if (preFirst == preSecond) 
        {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Sets the last glyph.
    /// </summary>
    /// <param name="glyph">Glyph to set.</param>
    /// <param name="validate">Validate the glyph.</param>
    public void SetLastGlyph (Glyph glyph, bool validate)
    {
      if (validate && last != null) 
      {
        if (glyph != null && IsPrev (last.IconCommand, glyph.IconCommand)) 
        {
          last = glyph;
        }
      } 
      else 
      {
        last = glyph;
      }
    }
  }
}
