/*
 * An indentation glyph. It is a whitespace glyph with a transparent background, drawn in the
 * Indent state with image 3. When a drag is cancelled over it, it shows a white-smoke cross.
 */
using System;
using System.Drawing;

using MELMEREN.Baltie4.Editor.Glyphs.Data;
using MELMEREN.Baltie4.IconCode;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
  /// <summary>
  /// Represents the indent glyphs.
  /// </summary>
  [Serializable]
  public class IndentGlyph : WhitespaceGlyph
  {
    #region Constructor

    /// <summary>
    /// Constructor.
    /// </summary>
    protected IndentGlyph() : this (new IndentCommand ())
    {
		}

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="command">IsoRuntime command.</param>
    protected IndentGlyph (IndentCommand command) : base (command)
    {
      // A transparent background lets whatever lies behind the glyph show through.
      BackColor = Color.Transparent;

      // State is set after the base constructor runs, so it replaces any state the base
      // constructor chose.
      State = DrawGlyphState.Indent;
    }

    #endregion

    #region Public properties

    /// <summary>
    /// <see cref="DisplayGlyph.ImageIndex"/>
    /// </summary>
    public override int ImageIndex
    {
      [System.Diagnostics.DebuggerStepThrough]
      get
      {
        return 3;
      }
    }

    #endregion

    /// <summary>
    /// <see cref="AbstractGlyph.DragCancelCrossColor"/>
    /// </summary>
    protected internal override Color DragCancelCrossColor
    {
      [System.Diagnostics.DebuggerStepThrough]
      get 
      {
        return Color.WhiteSmoke;
      }
    } 
  }
}
