using System;
using System.Drawing;

namespace MELMEREN.Baltie4.Editor.Glyphs.Data
{
	using MELMEREN.Baltie4.IconCode;

	/// <summary>
	/// Lays glyphs out as the editor does, on its grid, a new row after each end of line glyph,
	/// and draws them onto the surface a subclass supplies.
	/// </summary>
	public abstract class AbstractGlyphCodeGenerator
	{
		private Color backColor;
		private Font font;

		/// <summary>Initializes a new instance of the <see cref="AbstractGlyphCodeGenerator"/> class.</summary>
		/// <param name="backColor">The background color.</param>
		/// <param name="font">The font the glyphs write their text with.</param>
		protected AbstractGlyphCodeGenerator(Color backColor, Font font)
		{
			if (font == null)
				throw new ArgumentNullException("font");
			this.backColor = backColor;
			this.font = font;
		}

		/// <summary>Initializes a new instance with the colours and font of an editor.</summary>
		/// <param name="control">The BaltieEditorControl.</param>
		protected AbstractGlyphCodeGenerator(BaltieEditorControl control) : this(control.BackColor, control.Font)
		{
		}

		/// <summary>Gets the background color.</summary>
		public Color BackColor
		{
			get { return backColor; }
		}

		/// <summary>Gets the font.</summary>
		public Font Font
		{
			get { return font; }
		}

		/// <summary>Creates a glyph for each command of the code, in order.</summary>
		/// <param name="iconCode">The icon code; null gives no glyphs.</param>
		public Glyph[] CreateGlyphs(IconCode iconCode)
		{
			if (iconCode == null)
				return new Glyph[0];
			FastArray<Glyph> glyphs = new FastArray<Glyph>();
			for (IconCommand command = iconCode.Icons.FirstCommand; command != null; command = command.FollowingCommand)
				glyphs.Add(GlyphFactory.CreateInstance(command));
			return glyphs.ToArray();
		}

		/// <summary>
		/// Measures the glyphs, has the subclass make a surface of their size and draws each one
		/// in its cell.
		/// </summary>
		protected void PerformRender(Glyph[] glyphs)
		{
			if (glyphs == null)
				throw new ArgumentNullException("glyphs");

			int gridWidth = BaltieEditorControl.DefaultEditorGridWidth;
			int gridHeight = BaltieEditorControl.DefaultEditorGridHeight;
			Rectangle[] bounds = new Rectangle[glyphs.Length];
			int[] rows = new int[glyphs.Length];
			int x = 0, row = 0, width = 0;
			for (int i = 0; i < glyphs.Length; i++)
			{
				if (glyphs[i].Editor == null)
					glyphs[i].Measure();
				int glyphWidth = Math.Max(1, glyphs[i].GridWidth);
				bounds[i] = new Rectangle(x, row * gridHeight, glyphWidth, gridHeight);
				rows[i] = row;
				x += glyphWidth;
				width = Math.Max(width, x);
				if (glyphs[i] is EndOfLineGlyph && i + 1 < glyphs.Length)
				{
					x = 0;
					row++;
				}
			}

			OnBeginRender(new Size(Math.Max(width, gridWidth), (row + 1) * gridHeight));
			try
			{
				Graphics g = GetGraphics();
				for (int i = 0; i < glyphs.Length; i++)
				{
					DrawGlyphState state = glyphs[i].State;
					if (i == 0 || rows[i - 1] != rows[i])
						state |= DrawGlyphState.DrawLeftRound;
					if (i + 1 == glyphs.Length || rows[i + 1] != rows[i])
						state |= DrawGlyphState.DrawRightRound;
					OnRenderGlyph(glyphs[i], new DrawGlyphEventArgs(g, glyphs[i], bounds[i], font, state, rows[i], i));
				}
			}
			finally
			{
				OnEndRender();
			}
		}

		/// <summary>Gets the graphics to draw on.</summary>
		protected abstract Graphics GetGraphics();

		/// <summary>Gets called before a drawing operation.</summary>
		/// <param name="sz">The size all glyphs take.</param>
		protected virtual void OnBeginRender(Size sz)
		{
		}

		/// <summary>Gets called after a drawing operation.</summary>
		protected virtual void OnEndRender()
		{
		}

		/// <summary>Renders a glyph.</summary>
		protected abstract void OnRenderGlyph(Glyph glyph, DrawGlyphEventArgs args);
	}
}
