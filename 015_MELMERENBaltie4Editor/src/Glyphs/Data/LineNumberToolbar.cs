/*
 * Draws 1-based row numbers in a column next to the editor and sizes that column to fit the
 * largest number. The width is recomputed from the digit count of the row total whenever rows are
 * inserted or removed or the editor font changes. Painting covers only the rows inside the clip
 * rectangle and scales the font with the editor zoom.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Windows.Forms;

using MELMEREN.Win32;
using MELMEREN.XUtility;

namespace MELMEREN.Baltie4.Editor.Glyphs.Data
{
  /// <summary>
  /// Represents the line number column.
  /// </summary>
  public class LineNumberToolbar : AbstractToolbar
  {
    #region Fields

    private const int MinSize = 40;
    /// <summary>
    /// The digit count the current width was measured for. It is set to -1 to force the next
    /// RelcSize call to measure again.
    /// </summary>
    private int digit = 1;

    #endregion

    #region Constructor

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="baltieEditorControl">Parent editor control.</param>
    public LineNumberToolbar (BaltieEditorControl baltieEditorControl) 
      : base (baltieEditorControl)
    {
      Size = MinSize;
      this.BaltieEditorControl.Rows.Inserted += new CollectionChangedEventHandler (Rows_Inserted);
      this.BaltieEditorControl.Rows.Removed += new CollectionChangedEventHandler (Rows_Removed);
      this.BaltieEditorControl.FontChanged += new EventHandler (BaltieEditorControl_FontChanged);
    }

    #endregion

    protected internal override void OnPaint(PaintEventArgs e)
    {
      float zoom = BaltieEditorControl.Zoom;

      if ( e.ClipRectangle.X > Bounds.Right*zoom && e.ClipRectangle.Right < Bounds.Left*zoom )
        return;

      Graphics g = e.Graphics;

      using (Brush brush = new SolidBrush (BaltieEditorControl.BackColor))
      {
        g.FillRectangle (brush, (float)Math.Floor(Bounds.Left*zoom), e.ClipRectangle.Top, 
          (float)Math.Floor(Bounds.Width*zoom), e.ClipRectangle.Height);
      }

      using (Pen pen = new Pen (Color.LightGray))
      {
        pen.DashStyle = DashStyle.Dot;
        // Subtracting (Top - scroll) % 2 starts the dotted line on an even content offset, so the
        // dots stay in the same place whatever clip rectangle is repainted. Example: Top 101 with
        // scroll -300 gives 401 % 2 = 1, so the line starts at 100.
        g.DrawLine (pen, (int)Math.Floor((Bounds.Right - 2)*zoom), 
          e.ClipRectangle.Top - (e.ClipRectangle.Top - BaltieEditorControl.AutoScrollPosition.Y) % 2, 
          (int)Math.Floor((Bounds.Right - 2)*zoom), e.ClipRectangle.Bottom);
      }

      // An int divided by a float gives float division. Example: clip top 100, scroll -300, grid
      // 20 and zoom 1 give 400 / 20 = 20, so the first row drawn is labelled 21.
      int firstRow = (int)Math.Floor((e.ClipRectangle.Top - BaltieEditorControl.AutoScrollPosition.Y) / (BaltieEditorControl.EditorGridHeight * zoom));
      if (firstRow < 0)
      {
        firstRow = 0;
      }

      int lastRow = (int)Math.Ceiling((e.ClipRectangle.Bottom - BaltieEditorControl.AutoScrollPosition.Y) / (BaltieEditorControl.EditorGridHeight * zoom));
      // With no rows, lastRow becomes -1 and the loop below draws nothing.
      if (lastRow >= BaltieEditorControl.Rows.Count)
      {
        lastRow = BaltieEditorControl.Rows.Count - 1;
      }

      // The text area stops 5 units short of the right edge, which keeps the numbers clear of the
      // dotted line.
      RectangleF rect = new RectangleF (Bounds.Left*zoom, Bounds.Top*zoom + BaltieEditorControl.AutoScrollMarginPosition.Y, 
        (Bounds.Width - 5)*zoom, BaltieEditorControl.EditorGridHeight*zoom);
      rect.Y += BaltieEditorControl.EditorGridHeight * firstRow * zoom;

      Font font = BaltieEditorControl.Font;
      if (zoom != 1f)
      {
        // Example: a 9pt font at zoom 0.5 would give 4.5pt, which is raised to 6pt.
        float fontSize = font.Size * zoom;
        if (fontSize < 6f)
        {
          fontSize = 6f;
        }
        font = XFontUtility.CreateFont (font.FontFamily, fontSize, font.Style);
      }

      for (int row = firstRow; row <= lastRow; row++)
      {
        Utilities.GDIDrawText (g, font, (row + 1).ToString (CultureInfo.InvariantCulture), Rectangle.Round (rect), Color.LightGray,
          Utilities.DrawTextFlags.SingleLine | Utilities.DrawTextFlags.VCenter | Utilities.DrawTextFlags.Right);
        rect.Y += BaltieEditorControl.EditorGridHeight * zoom;
      }

      // Only the font created for zoom is disposed. At zoom 1 the control's own font is used and
      // is left alone.
      if (zoom != 1f)
      {
        font.Dispose ();
      }
    }

    public override Cursor Cursor
    {
      [System.Diagnostics.DebuggerStepThrough]
      get
      {
        return base.Cursor;
      }
    }

    private void RelcSize ()
    {
      int count = BaltieEditorControl.Rows.Count;
      int digits = 0;
      // Counts the decimal digits of the row total. Example: 1234 rows give 4, and 0 rows give 0.
      while (count > 0)
      {
        count /= 10;
        digits++;
      }

      // The column is measured again only when the digit count changes and the control has a live
      // handle. A change from 12 to 99 rows keeps the old width.
      if (digit != digits && BaltieEditorControl.IsHandleCreated && !BaltieEditorControl.IsDisposed)
      {
        digit = digits;
        using (Graphics g = Graphics.FromHwnd (BaltieEditorControl.Handle))
        {
          int width = Utilities.GDIMeasureText (g, BaltieEditorControl.Font, 
            BaltieEditorControl.Rows.Count.ToString (CultureInfo.InvariantCulture), 
            System.Drawing.Size.Empty, Utilities.DrawTextFlags.SingleLine).Width + 20;
          if (width < MinSize)
          {
            width = MinSize;
          }
          Size = width;
        }
      }
    }

    #region Eventhandlers

    private void Rows_Inserted (object sender, CollectionChangeEventArgs args)
    {
      RelcSize ();
    }

    private void Rows_Removed (object sender, CollectionChangeEventArgs args)
    {
      RelcSize ();
    }

    private void BaltieEditorControl_FontChanged (object sender, EventArgs e)
    {
      // No digit count can be -1, so the next RelcSize always measures again with the new font.
      digit = -1;
      RelcSize ();
    }

    #endregion
  }
}
