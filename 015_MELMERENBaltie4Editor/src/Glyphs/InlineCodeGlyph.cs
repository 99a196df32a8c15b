/*
 * Shows one line of code text as a glyph in the icon-code editor, with syntax highlighting. The
 * command's text is copied lazily into a private single-line document, which is highlighted by a
 * C# highlighting provider shared by all instances. OnCommandChanged only marks that copy dirty,
 * and DrawContent or MeasureGlyph reload it before using it. MeasureGlyph turns the rendered width
 * into editor grid columns, and DrawContent paints the same document whenever the text editor is
 * not showing it. InternalRemoveAfterEditing deletes the glyph, together with a set number of
 * glyphs before it, as a single undo step.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MELMEREN.TextDocument;
using MELMEREN.TextDocument.Editor;
using MELMEREN.Windows.Forms.Editor;
using MELMEREN.Baltie4.IconCode;
using MELMEREN.Baltie4.Editor.Glyphs.Data;
using MELMEREN.Baltie4.Editor.Glyphs.Design;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	[Serializable]
	[UIGlyphEditor(
		typeof(InlineCodeTextEditor),
		typeof(UIControlEditor))]
	public class InlineCodeGlyph : TextGlyph
	{

		#region Constructors and Destructors

		protected InlineCodeGlyph(InlineCodeCommand command) : 
			base( command )
		{
			this.renderDocument = new Document( new SinglelineText() );
			this.renderHighlighting = new DefaultHighlightingDecorator( cSharpHighlightingProvider );
			// The decorator reads the render document's text, so the two are always created as a
			// pair, here and in Clone.
			this.renderHighlighting.Text = this.renderDocument.Text;
		}
		protected InlineCodeGlyph() : 
			this( new InlineCodeCommand() )
		{
		}
		
		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				// The decorator is disposed and both references are dropped before the base
				// cleanup runs.
				this.renderHighlighting.Dispose();
				this.renderDocument = null;
				this.renderHighlighting = null;
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Properties

		public InlineCodeCommand InlineCodeCommand
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return (InlineCodeCommand) IconCommand; }
		}

		public override SourceCode.IStringValue GetEditingStringValue()
		{
			return InlineCodeCommand.Text;
		}

		/// <summary>
		/// This method is used by the editor to cleanup the code after the user 
		/// has finished editing a glyph.
		/// Do not call this method yourself; this method is not considered part
		/// of the API - may change at any time.
		/// </summary>
		internal void InternalRemoveAfterEditing()
		{
			// The field starts at -1, which turns removal off. Zero or more removes this glyph
			// plus up to that many glyphs directly before it.
			if ( this.removeGlyphsBeforeIfNotModified >= 0 )
			{
				GlyphCollection parent = this.GlyphCollection;
				BaltieEditorControl baltieControl = this.Editor;

				// Wrapping every removal in one undo/redo operation lets a single undo restore all
				// of them.
				baltieControl.UndoRedoEngine.BeginUndoRedoOperation();

				int newIndex = Index;
				for ( int i = 0; i < this.removeGlyphsBeforeIfNotModified; ++i )
				{
					// Removal stops at the start of the collection. For example, with Index 1 and
					// a count of 3, only the glyph at 0 is removed. After each RemoveAt this glyph
					// shifts down to newIndex, so the next pass removes the glyph now just before
					// it.
					if ( newIndex <= 0 )
					{
						break;
					}
					parent.RemoveAt( --newIndex );
				}

				Remove();
				baltieControl.UndoRedoEngine.EndUndoRedoOperation();
			}
		}

		#endregion

		#region ICloneable Members
		public override Glyph Clone()
		{
			InlineCodeGlyph g = (InlineCodeGlyph) base.Clone();

			// The clone gets a fresh document and decorator instead of referring to this glyph's
			// pair.
			g.renderDocument = new Document( new SinglelineText() );
			g.renderHighlighting = new DefaultHighlightingDecorator( cSharpHighlightingProvider );
			g.renderHighlighting.Text = g.renderDocument.Text;
			g.renderDocumentDirty = this.renderDocumentDirty;
			// A clean source document is copied over directly. A dirty one leaves the clone dirty,
			// so the clone loads its own text on its first draw or measure.
			if ( !this.renderDocumentDirty )
			{
				g.renderDocument.Load( this.renderDocument.Text.Contents );
			}

			return g;
		}
		#endregion

		#region Not for Doc

		/// <summary>
		/// Gets or sets a value indicating the number of glyphs - when removing
		/// empty text - that may be removed before the text.
		/// <b>Value has no meaning when glyph has focus.</b>
		/// </summary>
		public int RemoveGlyphsBeforeIfNotModified
		{
			get { return this.removeGlyphsBeforeIfNotModified; }
			set { this.removeGlyphsBeforeIfNotModified = value; }
		}

		public static bool AlwaysUseGDIPainter
		{
			get { return alwaysUseGDIPainter; }
			set { alwaysUseGDIPainter = value; }
		}

		public bool ShowMemberAfterInserted
		{
			get { return this.showParametersAfterInserted; }
			set { this.showParametersAfterInserted = value; }
		}

		protected override void OnCommandChanged( object sender, SourceCode.ChangeEventArgs e )
		{
			// Any command change makes the cached render document stale; it is reloaded on the
			// next draw or measure.
			this.renderDocumentDirty = true;
			// Only a switch between comment and code changes BackColor, so only then is the glyph
			// repainted. suppressInvalidate is cleared for that call and restored afterwards, even
			// if Invalidate throws.
			if ( this.isCommentInline != this.InlineCodeCommand.IsComment )
			{
				this.isCommentInline = this.InlineCodeCommand.IsComment;
				int svi = this.suppressInvalidate;
				this.suppressInvalidate = 0;
				if ( this.IsEditing && this.CurrentTextBaseEditor != null )
				{
					// Keeps the open text editor's background in step with the glyph's new color.
					this.CurrentTextBaseEditor.BackColor = this.BackColor;
				}
				try
				{
					this.Invalidate();
				}
				finally
				{
					this.suppressInvalidate = svi;
				}
			}

			base.OnCommandChanged( sender, e );
		}
		#endregion

		#region Overrides

		public override bool Editable
		{
			get
			{
				// Without an editor the glyph counts as editable. Read-only or viewer mode turns
				// editing off.
				if ( this.Editor != null )
				{
					if ( this.Editor.IsReadOnly || this.Editor.IsViewerMode )
					{
						return false;
					}
				}

				return true;
			}
		}

		protected override UIGlyphEditor GetBestEditor
		{
			get
			{
				if ( base.GlyphEditors != null )
				{
					foreach ( UIGlyphEditor gi in base.GlyphEditors )
					{
						// Prefers the control editor that hosts an InlineCodeTextEditor, and falls
						// back to the base choice.
						if ( gi is UIControlEditor && ((UIControlEditor) gi).UIEditorControl is InlineCodeTextEditor )
						{
							return gi;
						}
					}
				}

				return base.GetBestEditor;
			}
		}

		public override bool BrowsingEnabled
		{
			get { return true; }
		}

		public override Color BackColor
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				if ( this.AdornmentBackColor != Color.Transparent )
				{
					return base.BackColor;
				}

				// An adornment back color takes precedence. Otherwise a comment glyph in Border
				// state is drawn dark gray.
				if ( (this.State & DrawGlyphState.Border) != 0 && this.InlineCodeCommand.IsComment )
				{
					return GraphicsTheme.DarkGray;
				}
				return base.BackColor;
			}
			set
			{
				base.BackColor = value;
			}
		}

		protected override Rectangle Margin
		{
			get { return new Rectangle( 4, 1, 4, 1 ); }
		}

		protected override void DrawContent( DrawGlyphEventArgs e )
		{
			base.DrawContent( e );

			if ( base.DesignMode )
			{
				GraphicsTheme.ImageList.Draw( e.Graphics, e.Bounds.X + 1, e.Bounds.Y + 1, this.ImageIndex );
				return;
			}

			// Text is painted when the glyph is not being edited, when no text editor is attached,
			// or when printing. Otherwise the editor control shows it.
			if ( base.IsEditing == false || base.CurrentTextBaseEditor == null || e.IsPrinting )
			{
				Rectangle rc = e.Bounds;

				rc.X += Margin.Left;
				rc.Y += Margin.Top;
				rc.Width -= Margin.Right;
				rc.Height -= Margin.Bottom;
				rc.X += 1;
				if ( this.renderDocumentDirty )
				{
					this.renderDocument.Load( this.VisibleText );
					this.renderDocumentDirty = false;
				}

				IDocumentRendererPainter painter;
				// The first branch, taken when the static flag is set or when drawing on screen at
				// horizontal scale 1 outside drag images, adds the matrix offset to the rectangle
				// by hand. The second branch turns off the text-rendering-hint fix instead.
				if ( alwaysUseGDIPainter ||
					( !e.IsPrinting &&
					  e.CachedTransformMatrix.Elements[ 0 ] == 1 &&
					  (e.State & DrawGlyphState.DrawDragDropImage) == 0
					)
				   )
				{
					painter = new GDIPlusDocumentRendererPainter( e.Font );

					rc.X += (int) e.CachedTransformMatrix.OffsetX;
					rc.Y += (int) e.CachedTransformMatrix.OffsetY;
				}
				else
				{
					GDIPlusDocumentRendererPainter gdiPainter = new GDIPlusDocumentRendererPainter( e.Font );
					gdiPainter.FixTextRenderingHint = false;
					painter = gdiPainter;
				}
				using ( painter )
				{
					DocumentRenderer dr = new DocumentRenderer( painter );
					float dummy = 0.0f;
					// Centres the text vertically using integer math. For example, a height of 20
					// and a font height of 13 give an offset of (20 - 13 - 1) / 2 = 3.
					dr.RenderDocument( e.Graphics, this.renderDocument, this.renderHighlighting, new PointF( rc.X, rc.Y + (rc.Height - e.Font.Height - 1) / 2 ), PointF.Empty, rc, DocumentRenderFeatures.DoRaster | DocumentRenderFeatures.MaxWidth, ref dummy );
				}
			}
		}

		protected internal override double MeasureGlyph( Graphics g )
		{
			if ( base.DesignMode )
			{
				// In design mode the glyph shows only its icon, so it takes one grid column.
				return 1.0;
			}

			if ( this.renderDocumentDirty )
			{
				this.renderDocument.Load( this.VisibleText );
				this.renderDocumentDirty = false;
			}

			float renderedWidth;
			using ( IDocumentRendererPainter painter = new GDIPlusDocumentRendererPainter( base.Font ) )
			{
				DocumentRenderer dr = new DocumentRenderer( painter );
				renderedWidth = dr.MeasureDocument( g, this.renderDocument, this.renderHighlighting, DocumentRenderFeatures.DoRaster | DocumentRenderFeatures.MaxWidth ).Width;
			}

			// Font size, right margin and rendered width are each rounded up to grid columns. For
			// example, size 9, margin 4 and width 50.3 give ceil(63.3) = 64, and with a grid width
			// of 16 that is 4 columns. A zero result falls back to one column.
			int gridCols = (int) Math.Ceiling( Math.Ceiling( this.Font.Size + this.Margin.Right + renderedWidth ) / base.EditorGridWidth );
			if ( gridCols == 0 )
				return 1.0;
			else
				return gridCols;
		}

		/// <summary>
		/// Starts dirty so that the first draw or measure loads the text.
		/// </summary>
		private bool renderDocumentDirty = true;
		public override int ImageIndex
		{
			get
			{
				return (int)MELMEREN.Baltie4.IconCode.IconCodeImageList.ImageIndices.CSharpCode;
			}
		}
		#endregion

		#region Fields

		/// <summary>
		/// Static, so setting it affects how every instance paints.
		/// </summary>
		private static bool alwaysUseGDIPainter = false;

		private bool showParametersAfterInserted;
		private static readonly IHighlightingProvider cSharpHighlightingProvider = new CSharpHighlightingProvider();
		private bool isCommentInline;
		private int removeGlyphsBeforeIfNotModified = -1;
		private Document renderDocument;
		private IHighlightingDecorator renderHighlighting;

		#endregion


    }
}
