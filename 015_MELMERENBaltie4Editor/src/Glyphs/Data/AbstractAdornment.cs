using System;
using System.Drawing;
using System.Windows.Forms;

using MELMEREN.Baltie4.Editor.Glyphs.Data;
using MELMEREN.IDE.Services;
using MELMEREN.XUtility;

namespace MELMEREN.Baltie4.Editor.Glyphs.Data
{
  /// <summary>
  /// Base class for all adornments.
  /// </summary>
  public abstract class AbstractAdornment : DisposableObject
  {
    #region Fields

    GlyphCollection glyphCollection;
    AdornmentToolbar adornmentToolbar;

    #endregion

    #region Constructor

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="glyphCollection">Glyph row.</param>
    /// <param name="adornmentToolbar">Adornment toolbar.</param>
    public AbstractAdornment  (
      GlyphCollection glyphCollection, 
      AdornmentToolbar adornmentToolbar) 
    {
      if (glyphCollection == null) 
      {
        throw new ArgumentNullException ("glyphCollection");
      }
      if (adornmentToolbar == null) 
      {
        throw new ArgumentNullException ("adornmentToolbar");
      }

      this.glyphCollection = glyphCollection;
      this.adornmentToolbar = adornmentToolbar;

      // Every adornment listens for row changes so that it follows its row; OnRemoving must undo
      // these subscriptions.
      this.adornmentToolbar.BaltieEditorControl.Rows.Removed += new CollectionChangedEventHandler (Rows_Removed);
      this.adornmentToolbar.BaltieEditorControl.Rows.Inserted += new CollectionChangedEventHandler (Rows_Inserted);

    }

    #endregion

    #region Public properties

    /// <summary>
    /// Adorned row.
    /// </summary>
    public GlyphCollection GlyphCollection 
    {
      [System.Diagnostics.DebuggerStepThrough]
      get 
      {
        return glyphCollection;
      }
    }
    
    /// <summary>
    /// Parent adornment toolbar.
    /// </summary>
    public AdornmentToolbar AdornmentToolbar
    {
      [System.Diagnostics.DebuggerStepThrough]
      get 
      {
        return adornmentToolbar;
      }
    }

    #endregion

    #region Overridable methods

    /// <summary>
    /// Called when the adorment is reomved from adornment collection.
    /// </summary>
    protected internal virtual void OnRemoving () 
    {
      adornmentToolbar.BaltieEditorControl.Rows.Removed -= new CollectionChangedEventHandler (Rows_Removed);
      adornmentToolbar.BaltieEditorControl.Rows.Inserted -= new CollectionChangedEventHandler (Rows_Inserted);
    }
    
    /// <summary>
    /// Remove this adormment.
    /// </summary>
    public void Remove () 
    {
      adornmentToolbar.Adornments.Remove (this);
    }

    /// <summary>
    /// Gets adornment tool tip.
    /// </summary>
    public virtual string ToolTip
    {
      get
      {
        return string.Empty;
      }
    }

    /// <summary>
    /// Gets draw priority (less mean less).
    /// </summary>
    protected internal virtual int Priority 
    {
      [System.Diagnostics.DebuggerStepThrough]
      get 
      {
        return 50;
      }
    }

    /// <summary>
    /// Called when the adornment should draw itself.
    /// </summary>
    /// <param name="e">Paint event arguments.</param>
    /// <param name="drawBounds">Drawing bounds.</param>
    public virtual void OnPaint (PaintEventArgs e, RectangleF drawBounds) 
    {
    }

    /// <summary>
    /// Called when the mouse button is pressed.
    /// </summary>
    /// <param name="e">Mouse event arguments.</param> 
    public virtual void OnMouseDown (MouseEventArgs e) 
    {
    }

    /// <summary>
    /// Called when the mouse button is released.
    /// </summary>
    /// <param name="e">Mouse event arguments.</param>
    public virtual void OnMouseUp (MouseEventArgs e) 
    {
    }

    /// <summary>
    /// Invalidates the parent adornment toolbar.
    /// </summary>
    public void Invalidate ()
    {
      adornmentToolbar.Invalidate();
    }

    #endregion

    #region Eventhandlers

    /// <summary>
    /// Called when the row index is changed.
    /// </summary>
    protected virtual void OnRowIndexChanged()
    {
    }

    /// <summary>
    /// When its own row is removed the adornment removes itself; any other removal may shift its
    /// index, so subclasses are told about it.
    /// </summary>
    void Rows_Removed (object sender, CollectionChangeEventArgs e) 
    {
      if (e != null && e.ChangedObject == glyphCollection)
      {
        Remove ();
        return;
      }
      OnRowIndexChanged ();
    }

    #endregion
    
    #region DisposableObject overrides

    protected override void Dispose(bool disposing)
    {
      try
      {
        if (disposing)
        {
          // Explicitly remove reference to parent.
          adornmentToolbar = null;

          if (glyphCollection != null)
          {
            glyphCollection.Rows.Removed -= new CollectionChangedEventHandler (Rows_Removed);
            glyphCollection.Rows.Inserted -= new CollectionChangedEventHandler (Rows_Inserted);
          }
          glyphCollection = null;
        }
      }
      finally
      {
        base.Dispose(disposing);
      }
    }

    #endregion

    private void Rows_Inserted (object sender, CollectionChangeEventArgs args)
    {
      OnRowIndexChanged ();
    }
  }
}
