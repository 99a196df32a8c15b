/*
 * Lays parsed items out into lines within a maximum width. Each appended item is buffered with its
 * X position and width. A line is closed when the next non-whitespace item would overflow or when
 * NewLine is called. Closing a line computes its alignment offset and calls Output on every
 * buffered item with its final bounds. ResultSize accumulates the widest line and the total line
 * spacing, and Parse flushes whatever the final line still holds.
 */
using System;
using System.Drawing;

namespace MELMEREN.Windows.Forms
{
  /// <summary>
  /// Inherit from this class to be able to wrap markup text for
  /// displaying.
  /// </summary>
  /// <seealso cref="MarkupStringParser"/>
  /// <seealso cref="MarkupStringPainter"/>
  public class MarkupStringWrapper : MarkupStringParser
  {
    #region Inner types

    #region Interface  IWrapperItem

    /// <summary>
    /// Item to be appended to the wrapper instance
    /// </summary>
    protected interface IWrapperItem
    {
      /// <summary>
      /// In bounds, X is the item's appended position plus the alignment offset, Y is the top of
      /// its line, the width is its measured width and the height is the line's tallest item.
      /// </summary>
      void Output(WrapperInstance instance, Rectangle bounds);
    }

    #endregion

    #region Class  Instance

    /// <summary>
    /// Wrapper instance. Stores information about current wrapping status.
    /// </summary>
    protected class WrapperInstance : Instance
    {
      #region Fields

      public readonly Point Point;
      public readonly Size MaxSize;

      /// <summary>
      /// Current drawing point. X advances by each item's width; NewLine resets it to Point.X and
      /// moves Y down.
      /// </summary>
      private Point position;

      private Size lineSize = Size.Empty;
      private Size resultSize = Size.Empty;

      /// <summary>
      /// Items of the current line, linked from the last appended back to the first. It is null
      /// once the line is flushed.
      /// </summary>
      private Entry bufferedItems;

      private readonly StringAlignment alignment;

      #endregion

      #region Inner types

      #region Class  Entry

      private class Entry
      {
        public readonly Entry Previous;
        public readonly IWrapperItem Item;
        public readonly int itemWidth;
        public readonly int X;

        public Entry(Entry previous, IWrapperItem item,
          int itemWidth, int X)
        {
          this.Previous = previous;
          this.Item = item;
          this.itemWidth = itemWidth;
          this.X = X;
        }
      }

      #endregion

      #endregion

      #region Init

      public WrapperInstance(string text, Point point, Size maxSize,
        StringAlignment alignment)
        : base(text)
      {
        this.position = point;
        this.MaxSize = maxSize;
        this.Point = point;
        this.alignment = alignment;
      }

      #endregion

      #region Properties

      public Point Position
      {
        get
        {
          return this.position;
        }
      }

      public Size ResultSize
      {
        get
        {
          return this.resultSize;
        }
      }

      public bool IsEmpty
      {
        get
        {
          return this.bufferedItems == null;
        }
      }

      #endregion

      #region Methods

      /// <summary>
      /// Appends to item to content so that it can be displayed later.
      /// </summary>
      /// <param name="item">Item to append.</param>
      /// <param name="itemSize">Size of the item.</param>
      public void Append(IWrapperItem item, Size itemSize, bool whitespace)
      {
        #region Rewrap if necessary

        if (!whitespace)
        {
          // Example: with MaxSize.Width 100, a line at 80 and a 30-wide word, 110 > 100, so the
          // line is closed and the word starts the next one. An item wider than MaxSize on an
          // empty line still lands there after a flush that adds no height.
          if (this.lineSize.Width + itemSize.Width > this.MaxSize.Width)
            this.NewLine(1f);
        }

        #endregion

        this.bufferedItems = new Entry(this.bufferedItems, item,
          itemSize.Width, this.position.X);

        this.lineSize.Width += itemSize.Width;

        if (this.lineSize.Height < itemSize.Height)
          this.lineSize.Height = itemSize.Height;

        if (this.resultSize.Width < this.lineSize.Width)
          this.resultSize.Width = this.lineSize.Width;

        this.position.X += itemSize.Width;
      }

      public void NewLine(float relativeLineSpacing)
      {
        int lineSpacing = this.lineSize.Height;

        // Spacing is the line's tallest item, scaled and rounded only when the factor is not 1.
        if (relativeLineSpacing != 1f)
          lineSpacing = (int)Math.Round(lineSpacing * relativeLineSpacing);

        this.Flush(lineSpacing);

        this.position = new Point(this.Point.X, this.position.Y + lineSpacing);
        this.lineSize = Size.Empty;
      }

      internal void Flush()
      {
        // Called by Parse at the end. Unlike NewLine, it does not reset the line or move the
        // position.
        this.Flush(lineSize.Height);
      }

      private void Flush(int lineSpacing)
      {
        // calculate left offset
        int leftOffset = 0;

        switch (alignment)
        {
          case StringAlignment.Center:
            // Example: MaxSize.Width 100 and a 60-wide line give 20, and Far gives 40. A line
            // wider than MaxSize gets a negative offset.
            leftOffset = (this.MaxSize.Width - this.lineSize.Width) / 2;
            break;
          case StringAlignment.Far:
            leftOffset = this.MaxSize.Width - this.lineSize.Width;
            break;
          case StringAlignment.Near:
            leftOffset = 0;
            break;
          default:
            // Any value other than the three StringAlignment members throws here, at the first
            // flush.
            throw new InvalidOperationException(alignment.ToString());
        }

        while (this.bufferedItems != null)
        {
          // Items are output from last to first. Null entries from measuring or spaces are skipped
          // but still hold their width.
          if (this.bufferedItems.Item != null)
          {
            this.bufferedItems.Item.Output(this,
              new Rectangle(this.bufferedItems.X + leftOffset,
              this.position.Y, this.bufferedItems.itemWidth, this.lineSize.Height));
          }

          this.bufferedItems = this.bufferedItems.Previous;
        }

        this.resultSize.Height += lineSpacing;
      }

      #endregion
    }

    #endregion

    #endregion

    #region Methods

    #region Protected methods

    protected override void Parse(Instance instance)
    {
      base.Parse(instance);

      // flush any remaining items
      ((WrapperInstance)instance).Flush();
    }

    #endregion

    #endregion
  }
}
