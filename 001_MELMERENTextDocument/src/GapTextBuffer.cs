using System;
using System.Text;
using System.Runtime.CompilerServices;

using MELMEREN.Threading;

namespace MELMEREN.TextDocument
{
  /// <summary>
  /// Represents a <see cref="ITextBufferController"/> that uses a gap sequence
  /// to store the buffer.
  /// </summary>
  public class GapTextBuffer :
    ITextBufferController
  {
    private readonly IReaderWriterLock syncLock;

    ///
    /// The minimum suggested gap length.
    ///
    private const int minGapLength = 32;

    ///
    /// The gap length to use when the size exceeds its boundry,
    /// (which is the smallest suggested gap length).
    ///
    private const int midGapLength = 144;

    ///
    /// The max gap length is the upper limit of how long a gap up to before an
    /// array resize should occur to shrink it.
    ///
    private const int maxGapLength = 256;

    ///
    /// An empty buffer is represented with a zero length array, which is
    /// replaced by a true gap buffer on the first change.
    ///
    private static readonly char[] emptyData = new char[0];
    /// <summary>
    /// Layout: text[0..gapStart) is stored first, followed by gapLength unused slots, followed by
    /// the rest of the text. Logical index i maps to data[i] when i &lt; gapStart, otherwise to
    /// data[i + gapLength].
    /// </summary>
    private char[] data;
    private int gapStart;
    private int gapLength;

    private TextBufferChangeEventHandler changingHandlers;
    private TextBufferChangeEventHandler changedHandlers;

    ///
    /// Private setup functions for constructors.
    /// 
    private static char[] GetCharArray(string initialContents)
    {
      if(initialContents == null)
        throw new ArgumentNullException("initialContents");
      return initialContents.ToCharArray();
    }
    /// <summary>
    /// The caller's array is copied so that later writes to it cannot change the buffer.
    /// </summary>
    private static char[] CloneData(char[] data)
    {
      if(data == null)
        throw new ArgumentNullException("data");
      char[] newData = new char[data.Length];
      data.CopyTo(newData, 0);
      return newData;
    }

    /// <summary>
    /// Accepts required arguments to construct a text buffer.
    /// </summary>
    public GapTextBuffer(IReaderWriterLock syncLock) :
      this(syncLock, 0, emptyData)
    {
    }

    /// <summary>
    /// Accepts required arguments and initial contents into the text buffer.
    /// </summary>
    public GapTextBuffer(IReaderWriterLock syncLock, string initialContents) :
      this(syncLock, 0, GetCharArray(initialContents))
    {
    }

    /// <summary>
    /// Accepts required arguments and initial data into the text buffer.
    /// </summary>
    public GapTextBuffer(IReaderWriterLock syncLock, char[] initialContents) :
      this(syncLock, 0, CloneData(initialContents))
    {
    }

    /// <summary>
    /// This private constructor is invoked by the public ones after verifications
    /// are complete and then it takes over the gap buffer construction.
    /// </summary>
    private GapTextBuffer(IReaderWriterLock syncLock, int gapStart, char[] initialData)
    {
      if(syncLock == null)
        throw new ArgumentNullException("syncLock");
      this.syncLock = syncLock;
      this.data = initialData;
      // gapLength starts at 0, so a new buffer has no gap until the first Replace forces PlaceGap
      // to allocate one.
      this.gapStart = gapStart;
    }

    /// <summary>
    /// Allows synchronization of the text buffer's threaded access.
    /// </summary>
    public IReaderWriterLock SyncLock
    {
      get { return syncLock; }
    }

    /// <summary>
    /// The text contents of the buffer.
    /// </summary>
    public string Text
    {
      get
      {
        using(SyncLock.AcquireReader())
        {
          return Substring(0, Length);
        }
      }
      set
      {
        if(value == null)
          throw new ArgumentNullException("value");

        using(SyncLock.AcquireWriter())
        {
          int length = Length;
          TextBufferChangeEventArgs eventArgs =
            new TextBufferChangeEventArgs(0, length, value);
          TextBufferChangeEventHandler handler;
          // Handlers are read into a local first, so a concurrent unsubscribe cannot null the
          // field between the test and the call.
          if((handler = changingHandlers) != null)
            handler(this, eventArgs);
          // The whole array is swapped out with no gap, so the next edit reallocates.
          data = value.ToCharArray();
          gapStart = gapLength = 0;
          if((handler = changedHandlers) != null)
            handler(this, eventArgs);
        }
      }
    }

    /// <summary>
    /// Gets the length of the buffer.
    /// </summary>
    public int Length
    {
      get
      {
        using(SyncLock.AcquireReader())
        {
          return data.Length - gapLength;
        }
      }
    }

    /// <summary>
    /// Reads from or writes to the buffer directly, requires a synchronization
    /// lock but does not create its own.
    /// </summary>
    public char this[int index]
    {
      get
      {
        using(SyncLock.AcquireReader())
        {
          // The index is not range-checked here. A negative index or one at or past Length may
          // fall into the gap and return stale characters instead of throwing.
          return data[index < gapStart ? index : gapLength + index];
        }
      }
      set
      {
        using(SyncLock.AcquireWriter())
        {
          TextBufferChangeEventArgs eventArgs =
            new TextBufferChangeEventArgs(index, 1, new string(value, 1));
          TextBufferChangeEventHandler handler;
          if((handler = changingHandlers) != null)
            handler(this, eventArgs);
          data[index < gapStart ? index : gapLength + index] = value;
          if((handler = changedHandlers) != null)
            handler(this, eventArgs);
        }
      }
    }

    /// <summary>
    /// Creates a substring from the buffer's contents allocating a string in
    /// the caller's memory space.
    /// </summary>
    public string Substring(int atOffset, int length)
    {
      if(atOffset < 0)
        throw new ArgumentOutOfRangeException("atOffset");

      int endOffset = atOffset + length;
      using (SyncLock.AcquireReader())
      {
        // endOffset < atOffset catches a negative length or an int overflow of atOffset + length.
        if(endOffset < atOffset || endOffset > Length)
          throw new ArgumentOutOfRangeException("length");
        // If the range lies entirely before the gap, it can be copied in one piece.
        if(endOffset <= gapStart)
          return new string(data, atOffset, length);
        // If the range lies entirely after the gap, it is offset by gapLength. Otherwise it
        // straddles the gap and is joined from two pieces.
        if(atOffset >= gapStart)
          return new string(data, gapLength + atOffset, length);

        StringBuilder builder = new StringBuilder(length);
        builder.Append(data, atOffset, gapStart - atOffset);
        builder.Append(data, gapStart + gapLength, endOffset - gapStart);
        return builder.ToString();
      }
    }

    /// <summary>
    /// Copies data from the buffer into the destination <c>char</c> buffer provided.
    /// </summary>
    public void CopyTo(char[] buffer, int index, int atOffset, int length)
    {
      if(buffer == null)
        throw new ArgumentNullException("buffer");
      if(index < 0)
        throw new ArgumentOutOfRangeException("index");
      if(index + length > buffer.Length)
        throw new ArgumentOutOfRangeException("length");
      if(atOffset < 0)
        throw new ArgumentOutOfRangeException("atOffset");

      int endOffset = atOffset + length;
      using (SyncLock.AcquireReader())
      {
        if(endOffset < atOffset || endOffset > Length)
          throw new ArgumentOutOfRangeException("length");
        if(endOffset <= gapStart)
          Array.Copy(data, atOffset, buffer, index, length);
        else if(atOffset >= gapStart)
          Array.Copy(data, gapLength + atOffset, buffer, index, length);
        else
        {
          // length is reused here as the size of the part before the gap. The second copy covers
          // the remainder, endOffset - gapStart.
          length = gapStart - atOffset;
          Array.Copy(data, atOffset, buffer, index, length);
          Array.Copy(data, gapStart + gapLength, buffer, index + length, endOffset - gapStart);
        }
      }
    }

    ///
    /// Forward the event to its handlers.
    ///
    public event TextBufferChangeEventHandler Changing
    {
      // Synchronized locks on this instance, so handler-list updates from different threads do not
      // lose subscriptions.
      [MethodImpl(MethodImplOptions.Synchronized)]
      add { changingHandlers += value; }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { changingHandlers -= value; }
    }

    ///
    /// Forward the event to its handlers.
    ///
    public event TextBufferChangeEventHandler Changed
    {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add { changedHandlers += value; }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { changedHandlers -= value; }
    }

    /// <summary>
    /// Inserts text into the buffer at the given offset.
    /// </summary>
    public void Insert(int atOffset, string text)
    {
      Replace(atOffset, 0, text);
    }

    /// <summary>
    /// Removes a portion of text from the buffer at a given offset.
    /// </summary>
    public void Remove(int atOffset, int length)
    {
      Replace(atOffset, length, string.Empty);
    }

    /// <summary>
    /// Replaces presumed text, with another string sequence in the buffer at a
    /// given offset.
    /// </summary>
    public void Replace(int atOffset, int length, string withText)
    {
      if(atOffset < 0)
        throw new ArgumentOutOfRangeException("atOffset");
      int endOffset = atOffset + length;

      using (SyncLock.AcquireWriter())
      {
        // The range check and the null check run under the writer lock, after Length is stable,
        // and before any handler sees the change.
        if(endOffset < atOffset || endOffset > Length)
          throw new ArgumentOutOfRangeException("length");
        if(withText == null)
          throw new ArgumentNullException("withText");

        TextBufferChangeEventArgs e = new TextBufferChangeEventArgs(atOffset, length, withText);
        TextBufferChangeEventHandler changing;
        if((changing = changingHandlers) != null)
          changing(this, e);

        //==========Place gap at replace offset of size (longer portion of
        //length and withText).

        PlaceGap(atOffset + length, withText.Length > length ? withText.Length - length : 0);

        //==========Replace text bytes sequentially in a single pass.

        withText.CopyTo(0, data, atOffset, withText.Length);

        //==========Redefine the gap.

        int difference = length - withText.Length;
        // For example, with length 2 and 5 new chars, difference is -3: gapStart moves right by 3
        // and the gap shrinks by 3. A pure remove grows the gap instead.
        gapStart -= difference;
        gapLength += difference;

        TextBufferChangeEventHandler changed;
        if((changed = changedHandlers) != null)
          changed(this, e);
      }
    }

    /// <summary>
    /// This routine performs dynamic caching so that the gap buffer can be
    /// placed adjacently.
    /// </summary>
    private void PlaceGap(int atOffset, int gapToUse)
    {
      // This is the gap left over after the edit. A value outside 32..256 triggers a reallocation.
      int minDataUsage = gapLength - gapToUse;

      //==========Array sizes either reach the maximum size in which case we shrink the data
      //array to ensure a smaller virtual footprint for the data structure, or we shrink the
      //array to its minimum gap value midGapLength.

      if(minGapLength <= minDataUsage && minDataUsage <= maxGapLength)
      {
        //==========Check if a resize is not necessary.  The current gap can be filled with
        //the resized text sequence.

        if(atOffset != gapStart)
        {
          //==========Only shift chars if a gap is required at a different position that has not
          //already just changed.

          if(atOffset < gapStart)
          {
            //==========Shift chars left to create new gap position.

            Array.Copy(data, atOffset, data, atOffset + gapLength, gapStart - atOffset);
          }
          else
          {
            //==========Shift chars right to create new position for left gap.

            Array.Copy(data, gapStart + gapLength, data, gapStart, atOffset - gapStart);
          }
          // Moving the gap without resizing: the characters between the old and new positions are
          // slid across it.
          gapStart = atOffset;
        }
      }
      else
      {
        //==========A resize is absolutely necessary to shrink array down to its minimum or up to its size.

        int desiredGapLength = midGapLength + gapToUse;
        // The new array holds the same text plus a gap of 144 + gapToUse, so 144 slots remain
        // after the edit consumes its share.
        char[] newData = new char[data.Length + desiredGapLength - gapLength];

        //==========When no gap exists yet the data array is split directly so the
        //array alignment is kept intact.

        if(gapLength > 0)
        {
          int gapEnd = gapStart + gapLength, atDestOffset = atOffset + desiredGapLength;
          if(atOffset < gapStart)
          {
            //==========Shift chars left to create new data array newData.

            Array.Copy(data, 0, newData, 0, atOffset);
            // The text between atOffset and the old gap goes right after the new gap.
            Array.Copy(data, atOffset, newData, atDestOffset, gapStart - atOffset);
            Array.Copy(data, gapEnd, newData, desiredGapLength + gapStart, data.Length - gapEnd);
          }
          else
          {
            //==========Shift chars right to create new data array newData.

            Array.Copy(data, 0, newData, 0, gapStart);
            // The text after the old gap, up to atOffset, is pulled left to close the old gap.
            Array.Copy(data, gapEnd, newData, gapStart, atOffset - gapStart);
            int newGapEnd = gapLength + atOffset;
            // The source index gapLength + atOffset is atOffset's physical position in the old
            // array.
            Array.Copy(data, newGapEnd, newData, atDestOffset, data.Length - newGapEnd);
          }
        }
        else
        {
          //==========Gap is nonexistant, we can simply break the data array into three
          //sections and place a gap in between.

          Array.Copy(data, 0, newData, 0, atOffset);
          // This branch is used only when gapLength is 0, such as a new buffer or after Text is
          // set; the array is simply split at atOffset.
          Array.Copy(data, atOffset, newData, atOffset + desiredGapLength,
            newData.Length - (atOffset + desiredGapLength));
        }

        //==========Redefine the gap and data arrays.

        data = newData;
        gapStart = atOffset;
        gapLength = desiredGapLength;
      }
    }
  }
}
