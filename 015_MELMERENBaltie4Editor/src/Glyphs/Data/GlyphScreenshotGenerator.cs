using System;
using System.Drawing;

namespace MELMEREN.Baltie4.Editor.Glyphs.Data
{
	using MELMEREN.Baltie4.IconCode;
	using MELMEREN.SourceCode.UserData;

	/// <summary>Generates screenshots.</summary>
	public class GlyphScreenshotGenerator : AbstractGlyphCodeGenerator
	{
		/// <summary>
		/// Both fields live for one render only. g is disposed in OnEndRender, while bitmap is
		/// handed to the caller.
		/// </summary>
		private Image bitmap;
		private Graphics g;

		/// <summary>Initializes a new instance of the <see cref="GlyphScreenshotGenerator"/> class.</summary>
		/// <param name="backColor">The background color.</param>
		/// <param name="font">The font.</param>
		public GlyphScreenshotGenerator(Color backColor, Font font) : base(backColor, font)
		{
		}

		/// <summary>Initializes a new instance of the <see cref="GlyphScreenshotGenerator"/> class.</summary>
		/// <param name="control">The BaltieEditorControl.</param>
		public GlyphScreenshotGenerator(BaltieEditorControl control) : base(control)
		{
		}

		/// <summary>Creates a screen shot for an icon command.</summary>
		/// <param name="iconCommand">The icon command.</param>
		/// <returns>An image.</returns>
		public Image CreateScreenshot(IconCommand iconCommand)
		{
            if (iconCommand == null)
            {
                throw new ArgumentNullException("iconCommand");
            }
			return this.CreateScreenshot(new IconCommand[]{iconCommand});
		}

		/// <summary>Creates a screen shot for icon commands.</summary>
		/// <param name="iconCommands">The commands.</param>
		/// <returns>An image.</returns>
		public Image CreateScreenshot(params IconCommand[] iconCommands)
		{
            if (iconCommands == null)
            {
                throw new ArgumentNullException("iconCommands");
            }
			IconCode iconCode = new IconCode(null);
			try
			{
				foreach (IconCommand iconCommand in iconCommands)
				{
					iconCode.Icons.Add(iconCommand);
				}
				return this.CreateScreenshot(iconCode);
			}
			finally
			{
				// This runs even if rendering throws, so the temporary code does not keep holding
				// the caller's commands.
				iconCode.Icons.Clear();
			}			
		}

		/// <summary>Creates a screen shot for methods.</summary>
		/// <param name="methods">The methods.</param>
		/// <returns>An image.</returns>
		public Image CreateScreenshot(IconMethod[] methods)
		{
            if (methods == null)
            {
                throw new ArgumentNullException("methods");
            }
			FastArray<Glyph> gs = new FastArray<Glyph>();
			for (int i = 0, e = methods.Length; i < e; i++)
			{
				// Each method adds its header glyphs and then its body glyphs, in array order.
				gs.AddRange(this.CreateGlyphs(methods[i].IconMethodHeader));
				gs.AddRange(this.CreateGlyphs(methods[i].Code.Value as IconCode));
			}
			return this.CreateScreenshot(gs.ToArray());
		}

		/// <summary>Creates a screen shot for an icon code.</summary>
		/// <param name="iconCode">The icon code.</param>
		/// <returns>An image.</returns>
		public Image CreateScreenshot(IconCode iconCode)
		{
            if (iconCode == null)
            {
                throw new ArgumentNullException("iconCode");
            }
			Glyph[] glyphs = this.CreateGlyphs(iconCode);
            return this.CreateScreenshot(glyphs);
        }

        /// <summary>Creates a screen shot for a glyph.</summary>
        /// <param name="glyph">The glyph.</param>
        /// <returns>An image.</returns>
        public Image CreateScreenshot(Glyph glyph)
        {
            if (glyph == null)
            {
                throw new ArgumentNullException("glyph");
            }

            return this.CreateScreenshot(new Glyph[] { glyph });
        }

		/// <summary>Creates a screen shot for glyphs.</summary>
		/// <param name="glyphs">The glyphs.</param>
		/// <returns>An image.</returns>
		public Image CreateScreenshot(params Glyph[] glyphs)
		{
			// This returns the bitmap created in OnBeginRender. Each render makes a new one, and
			// the generator never disposes it.
			this.PerformRender(glyphs);
			return this.bitmap;
		}

		/// <summary>Gets the graphics to draw on.</summary>
		protected override System.Drawing.Graphics GetGraphics()
		{
			return this.g;
		}

		/// <summary>Gets called after a drawing operation.</summary>
		protected override void OnEndRender()
		{
			// Only the Graphics is disposed. Setting the field to null makes GetGraphics return
			// null outside a render.
			if (this.g != null)
			{
				this.g.Dispose();
			}
			this.g = null;
		}

		/// <summary>Gets called before a drawing operation.</summary>
		/// <param name="sz">The size of the bitmap.</param>
		protected override void OnBeginRender(System.Drawing.Size sz)
		{
			// A zero or negative width or height is rejected before a Bitmap is created.
			if (sz.Width <= 0)
            {
                throw new ArgumentOutOfRangeException("sz", sz, string.Empty);
            }
			if (sz.Height <= 0)
            {
                throw new ArgumentOutOfRangeException("sz", sz, string.Empty);
            }
			this.bitmap = new Bitmap(sz.Width, sz.Height);
			this.g = Graphics.FromImage(this.bitmap);
			// The background is cleared before base.OnBeginRender, so it is filled before any
			// glyph is drawn.
			this.g.Clear(this.BackColor);
			base.OnBeginRender (sz);
		}

		/// <summary>Renders a glyph.</summary>
		/// <param name="glyph">The glyph.</param>
		/// <param name="args">The draw event arguments.</param>
		protected override void OnRenderGlyph(Glyph glyph, DrawGlyphEventArgs args)
		{
			// Each glyph draws itself with the given arguments.
			glyph.FirePaint(args);
		}
	}
}
