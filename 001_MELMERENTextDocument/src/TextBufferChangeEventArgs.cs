using System;

namespace MELMEREN.TextDocument
{
  /// <summary>
  /// Provides notification details for a text buffer change event.
  /// </summary>
  public class TextBufferChangeEventArgs : EventArgs
  {
    /// <summary>
    /// The event arguments describe a replace: at atOffset, length characters were removed and
    /// replacedWith was inserted. An insert has length 0, and a remove has an empty replacedWith.
    /// </summary>
    private readonly int atOffset;
    private readonly int length;
    private readonly string replacedWith;

    /// <summary>
    /// Initializes a new instance of the <c>TextBufferChangeEventArgs</c> class
    /// with the text change details provided.
    /// </summary>
    public TextBufferChangeEventArgs(int atOffset, int length,
      string replacedWith)
    {
      // An empty string is accepted and means pure removal; only null is rejected.
      if(replacedWith == null)
        throw new ArgumentNullException("replacedWith");

      this.atOffset = atOffset;
      this.length = length;
      this.replacedWith = replacedWith;
    }

    /// <summary>
    /// Gets the offset in the buffer of the text change.
    /// </summary>
    public int AtOffset
    {
      get { return atOffset; }
    }

    /// <summary>
    /// Gets the length of the text that was removed.
    /// </summary>
    public int Length
    {
      get { return length; }
    }

    /// <summary>
    /// Gets the text that was replaced.
    /// </summary>
    public string ReplacedWith
    {
      get { return replacedWith; }
    }
  }
}
