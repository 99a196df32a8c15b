/*
 * Three adornments that draw debugger icons into the adornment column. The breakpoint adornment
 * creates an IBreakpoint at its row's first non-whitespace glyph and registers it with the
 * debugger service. It keeps itself in step with the breakpoint through the Changed and Removed
 * events, and removes itself when the debugger drops the breakpoint. The current frame and
 * execution point adornments each draw a single icon. Their priorities of 100 and 101 sort them
 * after a breakpoint at 50 on the same row, so they are painted over it. Each class resolves its
 * icon indices from the menu icon service once, on its first construction, and shares them across
 * all instances.
 */
using System;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;

using MELMEREN.Baltie4.Editor.Glyphs.Data;
using MELMEREN.Baltie4.IconCode;
using MELMEREN.IDE.Debugger;
using MELMEREN.IDE.DocumentManagement;
using MELMEREN.IDE.Services;
using MELMEREN.SourceCode;
using MELMEREN.XUtility;

namespace MELMEREN.Baltie4.Editor.Glyphs.Data
{
  /// <summary>
  /// Represents the adornment over breakpoint.
  /// </summary>
  public class DebuggerBreakpointAdornment : AbstractAdornment
  {
    #region Static fields

    /// <summary>
    /// menuIconService doubles as the flag that the indices below are loaded. The constructor fills
    /// all of them together when it is still null.
    /// </summary>
    static IMenuIconService menuIconService;
    static int indexBreakpoint;
    static int indexBreakpointInactive;
    static int indexBreakpointNoSymbols;

    #endregion

    #region Fields

    IBreakpoint breakpoint;
    /// <summary>
    /// Taken once in the constructor and not recomputed. OnRowIndexChanged passes the new row with
    /// this same column.
    /// </summary>
    int editorColumn;
    IDebugger debugger;

    #endregion

    #region AbstractAdornment overrides

    public override void OnMouseDown(MouseEventArgs e)
    {
      base.OnMouseDown (e);
    }

    public override void OnMouseUp(MouseEventArgs e)
    {
      base.OnMouseUp (e);
      // Clicking an active breakpoint removes the adornment, and OnRemoving then removes and
      // disposes the breakpoint. Clicking an inactive breakpoint only reactivates it.
      if (breakpoint != null) 
      {
        if (breakpoint.Active) 
        {
          AdornmentToolbar.Adornments.Remove (this);
        }
        else
        {
          breakpoint.Active = true;
        }
      }
    }

    protected override void OnRowIndexChanged()
    {
      base.OnRowIndexChanged ();
      if (breakpoint != null)
      {
        // Runs whenever any editor row is inserted or removed. GlyphCollection.Row then supplies
        // this row's current index to the breakpoint.
        breakpoint.UpdateEditorCoordinates (GlyphCollection.Row, EditorColumn);
      }
    }

    #endregion

    #region Internal properties

    int EditorColumn
    {
      [System.Diagnostics.DebuggerStepThrough]
      get 
      {
        return editorColumn;
      }
    }

    public override string ToolTip
    {
      get
      {
        return "Breakpoint";
      }
    }

    protected internal override void OnRemoving()
    {
      if (debugger != null)
      {
        lock (debugger.Breakpoints)
        {
          // Unhooks the Removed handler before removing the breakpoint below. Otherwise
          // Breakpoints_Removed would see its own breakpoint and call Remove on this adornment
          // again.
          debugger.Breakpoints.Removed -= new CollectionChangeHandler (Breakpoints_Removed);
          if (breakpoint != null)
          {
            breakpoint.Changed -= new ChangeEventHandler (breakpoint_Changed);
            if (debugger.Breakpoints.Contains (breakpoint)) 
            {
              debugger.Breakpoints.Remove (breakpoint);
            }
            // The breakpoint is disposed and set to null. A later OnPaint then falls back to the
            // filled rectangle.
            breakpoint.Dispose ();
            breakpoint = null;
          }
        }
      }
      
      base.OnRemoving();
    }

    public IBreakpoint Breakpoint
    {
      [System.Diagnostics.DebuggerStepThrough]
      get 
      {
        return breakpoint;
      }
    }

    #endregion

    #region Constructor 

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="glyphCollection">row</param>
    /// <param name="adornmentToolbar">AdornmentToolbar</param>
    public DebuggerBreakpointAdornment (GlyphCollection glyphCollection, AdornmentToolbar adornmentToolbar) 
      : base(glyphCollection, adornmentToolbar)
    {
      if (menuIconService == null) 
      {
        // Loads all three indices together, so the icon indices are shared by every breakpoint
        // adornment.
        menuIconService = (IMenuIconService)XServiceManager.Services.GetService (typeof (IMenuIconService));
        indexBreakpoint = menuIconService.Icons.GetImageIndex ("Debugger.Breakpoint");
        indexBreakpointInactive = menuIconService.Icons.GetImageIndex ("Debugger.BreakpointInactive");
        indexBreakpointNoSymbols = menuIconService.Icons.GetImageIndex ("Debugger.BreakpointNoSymbols");
      }

      if (AdornmentToolbar.DocumentEditor == null) 
      {
        // Throws even though the base constructor has already hooked the row events.
        throw new ApplicationException ("AdornmentToolbar.DocumentEditor cannot be null.");
      }

      int editorLine = glyphCollection.Row;
      editorColumn = 0;

      // Example: for a row of indent, indent, comma, the column is the comma's Index. On an empty
      // or all-whitespace row, the column stays 0.
      foreach (Glyph glyph in glyphCollection) 
      {
        if (!DefaultCommandVisitor.Instance.IsWhitespaceCommand (glyph.IconCommand)) 
        {
          editorColumn = glyph.Index;
          break;
        }
      }

      debugger = (IDebugger)XServiceManager.Services.GetService (typeof (IDebugger));
      if (debugger != null)
      {
        // Creation, registration and event hookup happen under the lock on the breakpoint
        // collection, the same lock OnRemoving takes.
        lock (debugger.Breakpoints)
        {
          breakpoint = MELMEREN.IDE.Debugger.Breakpoint.FromCodeLocation (
            AdornmentToolbar.DocumentEditor,
            editorLine,
            EditorColumn);

          if (breakpoint != null)
          {
            breakpoint.Changed += new ChangeEventHandler(breakpoint_Changed);
            debugger.Breakpoints.Add(breakpoint);
            debugger.Breakpoints.Removed += new CollectionChangeHandler (Breakpoints_Removed);
          }
        }
      }
    }

    #endregion

    #region AbstractAdornment Overrides

    /// <summary>
    /// <see cref="AbstractAdornment.OnPaint"/>
    /// </summary>
    /// <param name="e"></param>
    /// <param name="drawBounds"></param>
    public override void OnPaint (PaintEventArgs e, RectangleF drawBounds)
    {
      if (debugger != null && breakpoint != null)
      {
        // Centres the icon in the row strip and moves it down one pixel. Example: Y 40, height 20
        // and a 16-pixel icon give 40 + 10 - 8 + 1 = 43.
        float y = drawBounds.Y + (drawBounds.Height / 2) - menuIconService.Icons.ImageList.ImageSize.Height / 2 + 1;
        // While debugging, a breakpoint that is not valid shows the no-symbols icon whether it is
        // active or not.
        if (debugger.IsDebugging && !breakpoint.IsValid)
        {
          menuIconService.Icons.ImageList.Draw (e.Graphics, (int)drawBounds.X, (int)y, indexBreakpointNoSymbols);
        } 
        else if (breakpoint.Active)
        {
          menuIconService.Icons.ImageList.Draw (e.Graphics, (int)drawBounds.X, (int)y, indexBreakpoint);
        }
        else
        {
          menuIconService.Icons.ImageList.Draw (e.Graphics, (int)drawBounds.X, (int)y, indexBreakpointInactive);
        }
      }
      else
      {
        // Without a debugger or a breakpoint, the whole strip is filled instead of drawing an
        // icon.
        e.Graphics.FillRectangle (Brushes.BlueViolet, drawBounds);
      }
    }

    #endregion

    #region Private event handlers

    /// <summary>
    /// Handles the debugger removing this breakpoint from elsewhere. Clearing the field first makes
    /// the OnRemoving run by Remove skip removing and disposing it a second time.
    /// </summary>
    void Breakpoints_Removed(object sender, CollectionChangeArgs e)
    {
      if (e.Item == breakpoint)
      {
        breakpoint.Changed -= new ChangeEventHandler(breakpoint_Changed);
        breakpoint = null;

        Remove();
      }
    }

    void OnBreakpointChanged()
    {
      // Does nothing but repaint unless the breakpoint still exists, has moved to a different
      // line, and the toolbar is still attached.
      if (breakpoint != null && !breakpoint.IsDisposed && breakpoint.EditorLine != GlyphCollection.Row &&
        AdornmentToolbar != null && AdornmentToolbar.BaltieEditorControl != null)
      {
        int row = breakpoint.EditorLine;
        // If the breakpoint's line is past the last row, the adornment stays where it is.
        if (row < AdornmentToolbar.BaltieEditorControl.Rows.Count)
        {
          GlyphCollection collection = AdornmentToolbar.BaltieEditorControl.Rows[row];
          // The check is made before Remove, so a breakpoint adornment already on the target row
          // is not duplicated.
          bool needCreate = !AdornmentToolbar.Adornments.Contains(collection, typeof(DebuggerBreakpointAdornment));
          AdornmentToolbar toolbar = AdornmentToolbar;
          // Remove runs OnRemoving, which removes and disposes the current breakpoint. The
          // replacement adornment then creates a fresh breakpoint for the new row.
          Remove();

          if (needCreate) 
          {
            toolbar.Adornments.Add (new DebuggerBreakpointAdornment (collection, toolbar));
          }
        }
      }
      Invalidate ();
    }

    void breakpoint_Changed(object sender, ChangeEventArgs e)
    {
      if (AdornmentToolbar != null)
      {
        // Check Control.InvokeRequired property first.
        // This check is not necessary, but we prefer to check it before invoking a methos
        // because invokation is a little bit slower
        if (AdornmentToolbar.BaltieEditorControl.InvokeRequired)
        {
          AdornmentToolbar.BaltieEditorControl.BeginInvoke (
            new MethodInvoker (OnBreakpointChanged));
        }
        else
        {
          OnBreakpointChanged ();
        }
      }
    }

    #endregion
  }

  /// <summary>
  /// Represents the adornment at the current breakpoint while breaking in the debugger.
  /// </summary>
  public class DebuggerCurrentFrameAdornment : AbstractAdornment
  {
    static IMenuIconService menuIconService;
    static int indexCurrentFrame;

    /// <summary>
    /// Initializes a new instance of the <see cref="DebuggerCurrentFrameAdornment"/> class.
    /// </summary>
    /// <param name="glyphCollection">Glyph row.</param>
    /// <param name="adornmentToolbar">Adornment toolbar.</param>
    public DebuggerCurrentFrameAdornment (GlyphCollection glyphCollection, AdornmentToolbar adornmentToolbar) 
      : base(glyphCollection, adornmentToolbar)
    {
      if (menuIconService == null) 
      {
        menuIconService = (IMenuIconService)XServiceManager.Services.GetService (typeof (IMenuIconService));
        indexCurrentFrame = menuIconService.Icons.GetImageIndex ("Debugger.CurrentFrame");
      }
    }

    /// <summary>
    /// Gets draw priority (less mean less).
    /// </summary>
    protected internal override int Priority 
    {
      [System.Diagnostics.DebuggerStepThrough]
      get 
      {
        // Above the default of 50, so this icon sorts after, and is drawn over, a breakpoint on
        // the same row.
        return 100;
      }
    }

    /// <summary>
    /// Draws the current frame.
    /// </summary>
    /// <param name="e">Paint event arguments.</param>
    /// <param name="drawBounds">Drawing bounds.</param>
    public override void OnPaint (PaintEventArgs e, RectangleF drawBounds)
    {
      float y = drawBounds.Y + (drawBounds.Height / 2) - menuIconService.Icons.ImageList.ImageSize.Height / 2 + 1;
      menuIconService.Icons.ImageList.Draw (e.Graphics, (int)drawBounds.X, (int)y, indexCurrentFrame);
    }
  }

  /// <summary>
  /// Represents the execution point.
  /// </summary>
  public class DebuggerExecutionPointAdornment : AbstractAdornment
  {
    static IMenuIconService menuIconService;
    static int indexExecutionPoint;

    /// <summary>
    /// Initializes a new instance of the <see cref="DebuggerExecutionPointAdornment"/> class.
    /// </summary>
    /// <param name="glyphCollection">Glyph row.</param>
    /// <param name="adornmentToolbar">Adornment toolbar.</param>
    public DebuggerExecutionPointAdornment (GlyphCollection glyphCollection, AdornmentToolbar adornmentToolbar) 
      : base(glyphCollection, adornmentToolbar)
    {
      if (menuIconService == null) 
      {
        menuIconService = (IMenuIconService)XServiceManager.Services.GetService (typeof (IMenuIconService));
        indexExecutionPoint = menuIconService.Icons.GetImageIndex ("Debugger.ExecutionPoint");
      }
    }

    /// <summary>
    /// Gets draw priority (less mean less).
    /// </summary>
    protected internal override int Priority 
    {
      [System.Diagnostics.DebuggerStepThrough]
      get 
      {
        // One above the current frame's 100, so the execution point is drawn last when both share
        // a row.
        return 101;
      }
    }

    /// <summary>
    /// Draws the execution point.
    /// </summary>
    /// <param name="e">Paint event arguments.</param>
    /// <param name="drawBounds">Drawing bounds.</param>
    public override void OnPaint (PaintEventArgs e, RectangleF drawBounds)
    {
      float y = drawBounds.Y + (drawBounds.Height / 2) - menuIconService.Icons.ImageList.ImageSize.Height / 2 + 1;
      menuIconService.Icons.ImageList.Draw (e.Graphics, (int)drawBounds.X, (int)y, indexExecutionPoint);
    }
  }
}
