/*
 * The adornment column beside the editor rows. It holds per-row adornments in a SortedList ordered
 * by row and then by draw priority, and paints each one into its row's strip. It also turns mouse
 * input into either a row selection (on a drag) or a breakpoint toggle (on a click).
 * AdornmentCollection is the public face of this class and routes every add, remove and query to
 * the private methods here. Each removal path calls OnRemoving on the adornment before dropping
 * it, so the adornment can unhook its events.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using MELMEREN.Baltie4.Editor.Glyphs.Data;
using MELMEREN.IDE.DocumentManagement;
using MELMEREN.IDE.Services;
using MELMEREN.Tools;
using MELMEREN.XUtility;
using MELMEREN.Windows.Forms;
using MELMEREN.Win32;

namespace MELMEREN.Baltie4.Editor.Glyphs.Data
{
  /// <summary>
  /// Represents the adornment column.
  /// </summary>
  public class AdornmentToolbar : AbstractToolbar
  {

    #region Inner classes
    /// <summary>
    /// Orders the SortedList keys by GlyphCollection.Row and then by Priority. Example: with rows 2
    /// and 5 it returns 2 - 5 = -3. On the same row, a breakpoint at priority 50 against the
    /// execution point at 101 gives -51, so the breakpoint sorts first and is painted underneath.
    /// </summary>
    private class AdornmentComparer : IComparer
    {
      #region IComparer implementation

      public int Compare(object x, object y)
      {
        if (x == y) {
          return 0;
        }
        // Any key that is not an adornment sorts after every adornment.
        if (!(x is AbstractAdornment)) {
          return 1;
        }
        if (!(y is AbstractAdornment)) {
          return -1;
        }

        int xRow = ((AbstractAdornment)x).GlyphCollection.Row, yRow = ((AbstractAdornment)y).GlyphCollection.Row;
        if (xRow == yRow) 
        {
          // When row and priority are both equal, the comparer returns 0. SortedList.Add then
          // treats the new adornment as a duplicate key and throws an ArgumentException.
          return ((AbstractAdornment)x).Priority - ((AbstractAdornment)y).Priority;
        }

        return xRow - yRow;
      }

      #endregion
    }
    
    /// <summary>
    /// This is a collection of adornments. 
    /// </summary>
    public class AdornmentCollection : IEnumerable
    {
      #region IEnumerable

      /// <summary>
      /// <see cref="IEnumerable.GetEnumerator"/>
      /// </summary>
      /// <returns></returns>
      public IEnumerator GetEnumerator ()
      {
        // The enumerator comes from the SortedList, so each item is a DictionaryEntry. Its Key and
        // Value are both the same adornment.
        return toolbar.adornments.GetEnumerator ();
      }

      #endregion
      
      #region Routed methods

      internal AdornmentCollection (AdornmentToolbar toolbar)
      {
        this.toolbar = toolbar;
      }

      /// <summary>
      /// Adds the adornment for a given row.
      /// </summary>
      /// <param name="adornment"></param>
      public void Add(AbstractAdornment adornment)
      {
        toolbar.AddAdornment(adornment);
      }

      /// <summary>
      /// Removes the adornment.
      /// </summary>
      /// <param name="adornment">Old adornment.</param>
      public void Remove (AbstractAdornment adornment)
      {
        toolbar.RemoveAdornment (adornment);
      }

      /// <summary>
      /// Remove all adornments.
      /// </summary>
      public void Clear ()
      {
        toolbar.ClearAdornments();
      }

      /// <summary>
      /// Check is there an adornment on the row.
      /// </summary>
      /// <param name="collection">Glyph row.</param>
      /// <param name="adornmentType">Type of adornment.</param>
      /// <returns></returns>
      public bool Contains (GlyphCollection collection, Type adornmentType)
      {
        return toolbar.Contains (collection, adornmentType);
      }

      /// <summary>
      /// Remove adornment (if exist) on spefic row.
      /// </summary>
      /// <param name="collection">Glyphrow</param>
      /// <param name="adornmentType">Type od adornmnet.</param>
      public void RemoveAt (GlyphCollection collection, Type adornmentType)
      {
        toolbar.RemoveAt (collection, adornmentType);
      }

      #endregion

      AdornmentToolbar
        toolbar;
    }
    #endregion

    #region Fields
    /// <summary>
    /// Each adornment is stored as both key and value. This lets the comparer order the adornments
    /// by their own row and priority.
    /// </summary>
    private SortedList
      adornments = new SortedList (new AdornmentComparer ());

    private AdornmentCollection
      adornmentsCollection;

    private IDocumentEditor
      documentEditor;
    
    public AdornmentCollection Adornments
    {
      [System.Diagnostics.DebuggerStepThrough]
      get 
      {
        return adornmentsCollection;
      }
    }

    private Point startPoint;
    /// <summary>
    /// A value of -1 means no press has recorded a start row. SelectionTool then selects nothing.
    /// </summary>
    private int startLine = -1;
    /// <summary>
    /// Becomes true once the pointer has moved more than 3 pixels from startPoint, or on the first
    /// SelectionTool call. From then on, every move and the release extend the selection.
    /// </summary>
    private bool selectionOk = false;
    #endregion

    #region Constructor, Initilization...

    public AdornmentToolbar (IDocumentEditor documentEditor, BaltieEditorControl baltieEditorControl) 
      : base (baltieEditorControl)
    {
      this.adornmentsCollection  = new AdornmentCollection (this);
      this.documentEditor = documentEditor;
      Size = ToolbarWidth;
    }

    #endregion

    #region Public properties

    /// <summary>
    /// Gets the parent's document editor. 
    /// </summary> 
    public IDocumentEditor DocumentEditor
    {
      [System.Diagnostics.DebuggerStepThrough]
      get 
      {
        return documentEditor;
      }
      [System.Diagnostics.DebuggerStepThrough]
      set
      {
        documentEditor = value;
      }
    }
    #endregion

    public const int
      ToolbarWidth=18;

    protected internal override void OnPaint(PaintEventArgs e)
    {
      if ( e.ClipRectangle.X > Bounds.Right*Zoom && e.ClipRectangle.Right < Bounds.Left*Zoom )
        return;

      Graphics g = e.Graphics;

      // Fills the column background. Math.Floor on the left edge and Math.Ceiling on the width
      // stop a gap appearing at fractional zoom.
      g.FillRectangle (SystemBrushes.Control, (float)Math.Floor(Bounds.Left*Zoom), e.ClipRectangle.Top, 
        (float)Math.Ceiling(Bounds.Width*Zoom), e.ClipRectangle.Height);

      using (Brush brush = new SolidBrush (this.BaltieEditorControl.BorderColor)) 
      {
        // Draws the border as a strip Zoom pixels wide against the right edge. Example: at zoom 2
        // it is 2 pixels wide.
        g.FillRectangle (brush, (float)Math.Ceiling(Bounds.Right*Zoom) - Zoom, 
          e.ClipRectangle.Top, Zoom, e.ClipRectangle.Height);
      }

      // row only moves forward. Because the adornments are sorted by row, the scan for each
      // adornment resumes where the previous match was found.
      int row = 0;
      for (int i = 0; i < adornments.Count; i++) 
      {
        AbstractAdornment adornment = (AbstractAdornment)adornments.GetByIndex(i);

        while (BaltieEditorControl.Rows.Count > row && adornment.GlyphCollection != BaltieEditorControl.Rows[row])
          row++;

        if (BaltieEditorControl.Rows.Count > row)
        {
          // Example: with grid height 20, zoom 1.5 and row 3, the strip is 30 high and starts 90
          // below Top*1.5 plus the scroll margin.
          adornment.OnPaint(
            e,
            new RectangleF (Bounds.Left*Zoom, Bounds.Top*Zoom + BaltieEditorControl.AutoScrollMarginPosition.Y + row * BaltieEditorControl.EditorGridHeight * Zoom, Bounds.Width*Zoom, BaltieEditorControl.EditorGridHeight*Zoom));
        }

      }
    }

    protected internal override void OnMouseDown(MouseEventArgs e)
    {

      startPoint = new Point(e.X, e.Y);
      selectionOk = false;     

      int contentY = e.Y - BaltieEditorControl.AutoScrollMarginPosition.Y;
      // C# integer division truncates toward zero. With grid height 20, a contentY from -19 to -1
      // still gives row 0, while -20 gives row -1, which the check below rejects.
      int row = contentY / BaltieEditorControl.EditorGridHeight;
      // Starting row
      startLine = row;

      if (row >= 0 && BaltieEditorControl.Rows.Count > row)
      {
        // The press is forwarded only when the row has a breakpoint adornment. It then goes to the
        // first adornment in sorted order on that row, which is the lowest priority one and not
        // necessarily the breakpoint.
        AbstractAdornment adornment = GetAdornmentOnLine(BaltieEditorControl.Rows[row], typeof (DebuggerBreakpointAdornment));
        if (adornment != null) 
        {
          adornment = GetAdornmentOnLine(BaltieEditorControl.Rows[row], null);
          adornment.OnMouseDown(e);
        }
      }

      base.OnMouseDown(e);
    }

    /// <summary>
    /// Returns the first adornment, in sorted order, bound to the given row. Pass null as the type
    /// to accept any adornment. The type must match exactly, so subclasses are not found.
    /// </summary>
    private AbstractAdornment GetAdornmentOnLine (GlyphCollection glyphCollection, Type type) 
    {
      for (int i = 0; i < adornments.Count; i++) 
      {
        if (((AbstractAdornment)adornments.GetByIndex (i)).GlyphCollection == glyphCollection) 
        {
          // (type == null) => return yhe first adornment type
          if (type == null || type == adornments.GetByIndex (i).GetType ()) 
          {
            return (AbstractAdornment)adornments.GetByIndex (i);
          }
        }
      }
      return null;
    }

    protected internal override void OnMouseMove(MouseEventArgs e)
    {      
      if (e.Button == MouseButtons.Left) 
      {

        // Example: a press at (10,10) followed by a move to (12,12) is about 2.8 pixels and starts
        // no selection; a move to (13,14) is 5 pixels and does.
        if (selectionOk || XMath.Distance (startPoint.X, startPoint.Y, e.X, e.Y) > 3) 
        {
          SelectionTool (e.X, e.Y);
        }
      }
      base.OnMouseMove(e);
    }

    public override Cursor Cursor
    {
      [System.Diagnostics.DebuggerStepThrough]
      get
      {
        return base.Cursor;
      }
    }

    private void SelectionTool(int x, int y) 
    {

      if (!selectionOk) 
      {
        // The mouse is captured only on the first call of a drag, so later moves reach this
        // toolbar even when the pointer leaves it. OnMouseUp releases the capture.
        BaltieEditorControl.CaptureMouse (this);
      }

      selectionOk = true;  
      y -= BaltieEditorControl.AutoScrollMarginPosition.Y;
      int row = y / BaltieEditorControl.EditorGridHeight;

      if (startLine != -1) 
      {
        // Passes the press row and the current row as they stand. Either may be the smaller one.
        BaltieEditorControl.SelectRows (startLine, row);
      }
    }

    protected internal override void OnMouseUp(MouseEventArgs e)
    {
      // Uses the same 3 pixel threshold as OnMouseMove. A release after a drag finishes the
      // selection and resets the drag state, and every other release counts as a click.
      if (selectionOk || XMath.Distance (startPoint.X, startPoint.Y, e.X, e.Y) > 3) 
      {
        SelectionTool(e.X, e.Y);
        BaltieEditorControl.ReleaseCaptureMouse(this);
        
        selectionOk = false;
        startLine = -1;
      }
      else 
      {
        int contentY = e.Y - BaltieEditorControl.AutoScrollMarginPosition.Y;
        int row = contentY / BaltieEditorControl.EditorGridHeight;

        // Shower breakpoint eller legger til nye.
        if (row >= 0 && BaltieEditorControl.Rows.Count > row)
        {
          AbstractAdornment adornment = GetAdornmentOnLine(BaltieEditorControl.Rows[row], null);
          if (adornment == null)
          {
            // The new adornment is added only when it managed to create a breakpoint. It gets no
            // breakpoint when the debugger service is missing or when Breakpoint.FromCodeLocation
            // returns null.
            DebuggerBreakpointAdornment a = new DebuggerBreakpointAdornment (BaltieEditorControl.Rows[row], this);
            if (a.Breakpoint != null)
              Adornments.Add(a);
          }
          else
          {
            // On a row that already has an adornment, the click goes to the first one in sorted
            // order. For a breakpoint, that call either removes it or reactivates it.
            adornment.OnMouseUp(e);
          }
        }
      }
      base.OnMouseUp(e);
    }

    private void ClearAdornments()
    {
      // OnRemoving runs on every adornment before the list is cleared, so each one detaches its
      // row and debugger handlers.
      foreach (AbstractAdornment adornment in adornments.Values)
      {
        adornment.OnRemoving ();
      }
      adornments.Clear();
      Invalidate ();
    }

    private void AddAdornment(AbstractAdornment adornment)
    {
      adornments.Add(adornment, adornment);
      Invalidate ();
    }

    /// <summary>
    /// Finds the entry by reference rather than by comparer lookup, so the exact instance is
    /// removed even when another adornment compares equal to it. An adornment that is not in the
    /// list still has OnRemoving called on it.
    /// </summary>
    private void RemoveAdornment (AbstractAdornment adornment) 
    {
      adornment.OnRemoving ();
      int i = 0;
      foreach (object o in adornments.Keys) 
      {
        if (adornment == o) {
          adornments.RemoveAt (i);
          break;
        }
        i++;
      }
      Invalidate ();
    }

    public bool Contains (GlyphCollection glyphCollection, Type adornmentType) 
    {
      for (int i = 0; i < adornments.Count; i++) 
      {
        AbstractAdornment adornment = (AbstractAdornment)adornments.GetByIndex (i); 
        if (adornment.GlyphCollection == glyphCollection) 
        {
          // Subclasses of adornmentType count as matches here, and null matches any adornment.
          // GetAdornmentOnLine, by contrast, needs an exact type.
          if (adornmentType == null || adornment.GetType ().IsSubclassOf (adornmentType) || adornment.GetType () == adornmentType) 
          {
            return true;
          }
        }
      }
      return false;
    }

    public void RemoveAt (GlyphCollection glyphCollection, Type adornmentType) 
    {  
      // Removes every matching adornment on the row, not only the first one.
      for (int i = 0; i < adornments.Count; i++) 
      {
        AbstractAdornment adornment = (AbstractAdornment)adornments.GetByIndex (i);  
        if (adornment.GlyphCollection == glyphCollection)
        {
          if (adornmentType == null || adornmentType.IsInstanceOfType (adornment)) 
          {
            adornment.OnRemoving ();
            // After RemoveAt the next entry moves down into slot i. Decrementing i makes the loop
            // check that slot again instead of skipping it.
            adornments.RemoveAt (i--);
          }
        }

        Invalidate ();
      }
    }   
  }
}
