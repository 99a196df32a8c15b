/*
 * Carries everything needed to paint one glyph cell: the target Graphics, font, colors and
 * brushes, bounds, draw state, row and column, plus a transform matrix. The constructors and the
 * UpdateArgs overloads take values from a Glyph or set them explicitly, and all of them end in the
 * full ten-argument form. Brushes are built lazily from the current colors whenever no brush is
 * held.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace MELMEREN.Baltie4.Editor.Glyphs.Data
{
	public class DrawGlyphEventArgs : EventArgs
	{
		
		private Color foreColor, backColor;
		
		/// <summary>
		/// Either brush may be null; the ForeBrush and BackBrush getters then create a SolidBrush
		/// from the matching color and keep it until that color changes.
		/// </summary>
		private Brush backBrush, foreBrush;

		private Font font;
		private Graphics graphics;
		private DrawGlyphState state;
		private int row, column;
		private Rectangle bounds;
		
		/// <summary>
		/// Refills this instance in place, so one object can be reused for many glyphs; each
		/// overload forwards to the ten-argument version, taking the glyph's colors, brushes and,
		/// where not given, its Bounds and State.
		/// </summary>
		public void UpdateArgs(Graphics g, Glyph glyph, Font font, int row, int col)
		{
			UpdateArgs(g, glyph.ForeColor, glyph.ForeBrush, glyph.BackColor, glyph.BackBrush, glyph.Bounds, font, glyph.State, row, col);
		}

		public void UpdateArgs(Graphics g, Glyph glyph, Rectangle bounds, Font font, int row, int col)
		{
			UpdateArgs(g, glyph.ForeColor, glyph.ForeBrush, glyph.BackColor, glyph.BackBrush, bounds, font, glyph.State, row, col);
		}
		
		public void UpdateArgs(Graphics g, Glyph glyph, Rectangle bounds, Font font, DrawGlyphState state, int row, int col)
		{
			UpdateArgs(g, glyph.ForeColor, glyph.ForeBrush, glyph.BackColor, glyph.BackBrush, bounds, font, state, row, col);
		}
		
		/// <summary>
		/// Overwrites every field except the matrix; CachedTransformMatrix keeps whatever it held
		/// before. Brushes are stored as passed, even if they do not match the colors given beside
		/// them.
		/// </summary>
		public void UpdateArgs(Graphics g, Color foreColor, Brush foreBrush, Color backColor, Brush backBrush, Rectangle bounds, Font font, DrawGlyphState state, int row, int col)
		{
			this.font = font;
			graphics = g;
			this.backColor = backColor;
			this.foreColor = foreColor;
			this.backBrush = backBrush;
			this.foreBrush = foreBrush;

			this.bounds = bounds;
			this.state = state;
			
			this.row = row;
			this.column = col;
		}
		
		/// <summary>
		/// Created once per instance by the field initializer and returned unchanged by the getter
		/// until replaced through the setter.
		/// </summary>
		private Matrix matrix = new Matrix();
		
		public DrawGlyphEventArgs()
		{
			
		}
		
		public DrawGlyphEventArgs(Graphics g, Glyph glyph, Font font, int row, int col) : this(g, glyph.ForeColor, glyph.ForeBrush, glyph.BackColor, glyph.BackBrush, glyph.Bounds, font, glyph.State, row, col)
		{
			
		}

		public DrawGlyphEventArgs(Graphics g, Glyph glyph, Rectangle bounds, Font font, DrawGlyphState state, int row, int col) : this(g, glyph.ForeColor, glyph.ForeBrush, glyph.BackColor, glyph.BackBrush, bounds, font, state, row, col)
		{
		}
		
		public DrawGlyphEventArgs(Graphics g, Glyph glyph, Rectangle bounds, Font font, int row, int col) : this(g, glyph, bounds, font, glyph.State, row, col)
		{
			
		}
		
		public DrawGlyphEventArgs(Graphics g, Color foreColor, Brush foreBrush, Color backColor, Brush backBrush, Rectangle bounds, Font font, DrawGlyphState state, int row, int col) : this()
		{
			
			this.font = font;
			graphics = g;
			this.backColor = backColor;
			this.foreColor = foreColor;
			this.backBrush = backBrush;
			this.foreBrush = foreBrush;
			
			this.bounds = bounds;
			this.state = state;
			
			this.row = row;
			this.column = col;

		}

		public System.Drawing.Drawing2D.Matrix CachedTransformMatrix
		{
			get{return(matrix);}
			set{matrix = value;}
		}

		public Color ForeColor
		{
			get{return(foreColor);}
			// Only a real change drops the cached brush, so assigning the same color keeps the
			// existing brush and the next ForeBrush read reuses it.
			set
			{
				if(foreColor != value)
				{
					foreColor = value;
					
					if(foreBrush != null)
					{
						foreBrush = null;
					}
				}
			}
		}

		public  Brush ForeBrush
		{
			get
			{
				if(foreBrush == null)
				{
					foreBrush = new SolidBrush(foreColor);
				}
				
				return(foreBrush);
			}
		}

		public Brush BackBrush
		{
			get
			{
				if(backBrush == null)
				{
					backBrush = new SolidBrush(backColor);
				}
				
				return(backBrush);
			}
		}

		public Color BackColor
		{
			get{return(backColor);}
			set
			{
				if(backColor != value)
				{
					backColor = value;
					
					if(backBrush != null)
					{
						backBrush = null;
					}
				}
			}
		}
		
		public Font Font
		{
			get{return(font);}
			set{font = value;}
		}

		public System.Drawing.Graphics Graphics
		{
			get{return(graphics);}
			set{graphics = value;}
		}

		public DrawGlyphState State
		{
			get{return(state);}
			set{state = value;}
		}

		/// <summary>
		/// True when the Printing bit is set in State, whatever other flags are combined with it.
		/// </summary>
		public bool IsPrinting
		{
			get{return ((state & DrawGlyphState.Printing) != 0);}
		}

		public int Row
		{
			get{return(row);}
			set{row = value;}
		}
		
		public int Column
		{
			get{return(column);}
			set{column = value;}
		}

		public Rectangle Bounds
		{
			get{return(bounds);}
			set{bounds = value;}
		}
	}
}
