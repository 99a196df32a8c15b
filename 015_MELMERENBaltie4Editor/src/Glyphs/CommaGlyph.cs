/*
 * The comma glyph of the icon editor, drawn with image 60 and wrapping a CommaCommand. After it is
 * dropped on its own or inserted persistently from the table, it first lets
 * SourceCodeMethodHeaderGlyph.SmartInsertForMethodHeader adjust the surrounding code, and only
 * then runs the base handling.
 */
using System;

using MELMEREN.Baltie4.Editor.Glyphs.Data;
using MELMEREN.Baltie4.IconCode;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
  /// <summary>
  /// Represents the comma glyph.
  /// </summary>
  [Serializable]
  public class CommaGlyph : StandartImageGlyph
  {
    #region AbstractGlyph overrides

    /// <summary>
    /// <see cref="AbstractGlyph.AfterDragDrop"/>
    /// </summary>
    /// <param name="args"><see cref="AbstractGlyph.AfterDragDrop"/></param> 
    protected internal override void AfterDragDrop(AfterDragDropEventArgs args)
    {
      // The header step runs only when this comma is the only glyph dropped. When several glyphs
      // are dropped together, only the base handling runs.
      if (args.Glyphs.Length == 1) 
      {
        SourceCodeMethodHeaderGlyph.SmartInsertForMethodHeader (this);
      }

      base.AfterDragDrop (args);
    }

    public override void AfterInsertedFromTable (bool focus, bool persistant, Glyph[] glyphs)
    {
      // A non-persistent insert skips the method-header step and goes straight to the base
      // handling.
      if (persistant) 
      {
        SourceCodeMethodHeaderGlyph.SmartInsertForMethodHeader (this);
      }

      base.AfterInsertedFromTable (focus, persistant, glyphs);
    }

    #endregion

    #region Constructor

    /// <summary>
    /// Constructor.
    /// </summary>
    protected CommaGlyph() : this (new CommaCommand())
    {
		}

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="command">The corresponding iso runtime comma command.</param>
    protected CommaGlyph(CommaCommand command): base (command)
    {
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
        // The number is a position in the glyph image list shared by display glyphs, not a count.
        return 60;
      }
    }

    #endregion
  }
}
