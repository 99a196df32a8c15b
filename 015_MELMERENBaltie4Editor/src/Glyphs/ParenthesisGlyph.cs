#region using
using System;
using System.Drawing;

using MELMEREN.Baltie4.IconCode;
using MELMEREN.Baltie4.Editor.Glyphs.Data;
#endregion

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	/// <summary>
	/// Summary description for ParenthesisGlyph.
	/// </summary>
	[
	Serializable
	]
	public abstract class ParenthesisGlyph : CachedImageGlyph
	{
		private int colorSchema;

		protected abstract int ColorSchemaCount {get;}

		protected abstract Bitmap GetParenthesisBitmap();

		/// <summary>
		/// colorSchema is private to this class, so it is copied here after the base clone.
		/// </summary>
		public override Glyph Clone()
		{
			ParenthesisGlyph clone = base.Clone() as ParenthesisGlyph;
			clone.colorSchema = this.colorSchema;
			
			return clone;
		}

		protected override void OnDesignModeChanged()
		{
			ReloadImage();

			base.OnDesignModeChanged ();
		}
		
		protected ParenthesisGlyph(ParenthesisCommand command) : base(command)
		{
		}

		public IconDirection IconDirection
		{
			get 
			{
				return this.ParenthesisCommand.IconDirection.Value;
			}
			set
			{
				this.ParenthesisCommand.IconDirection.Value = value;
			}
		}

		/// <summary>
		/// Direction decides indentation and comment sections, so both are recomputed inside one
		/// editor update.
		/// </summary>
		protected override void OnCommandChanged (object sender, MELMEREN.SourceCode.ChangeEventArgs e)
		{
			ReloadImage();
			this.IsIndent = IconDirection == IconDirection.Down;
			if(this.Editor != null) 
			{
				this.Editor.BeginUpdate();
				try 
				{
					this.Editor.ForceCalcCommentSections();
					Invalidate();
				}
				finally 
				{
					this.Editor.EndUpdate();
				}				
			}
			base.OnCommandChanged (sender, e);
		}

		public int ColorSchema
		{
			get
			{
				return this.colorSchema;
			}
			// The value wraps modulo the schema count, so 7 with 5 schemas gives 2; a negative
			// value stays negative. Zero schemas would divide by zero.
			set
			{
				lock(this)
				{
					value %= this.ColorSchemaCount;
					if(this.colorSchema != value) 
					{
						this.colorSchema = value;
						ReloadImage();
					}
				}
			}
		}

		/// <summary>
		/// Image cache key; with index 4 and schema 2 the key is 2004. This stays unique while
		/// indices are below 1000. An open-and-close glyph shares its index with the closing one
		/// but draws both halves, so it has keys of its own.
		/// </summary>
		protected override object GetImageHashCode()
		{
			return this.ImageIndex + this.colorSchema * 1000 + (this.IconDirection == IconDirection.OpenClose ? 1000000 : 0);
		}

		protected override void DrawImage(MELMEREN.Baltie4.Editor.Glyphs.Data.DrawGlyphEventArgs e)
		{
			if(GetParenthesisBitmap() == null) 
			{
				base.DrawImage (e);
				return;
			}

			// Drag images draw directly, showing both halves when the whole block is being moved.
			if((this.DrawingState & DrawGlyphState.DrawDragDropImage) != 0) 
			{
				bool openAndClose = this.EditorCatchWholeBlock;
				if(this.ParenthesisCommand.IconDirection.Value == IconDirection.OpenClose) 
				{
					openAndClose = true;
				}
				this.ColorizeParenthesis(e.Graphics, this.colorSchema, openAndClose, new Rectangle(e.Bounds.X + 1, e.Bounds.Y + 1, this.EditorGridWidth, this.EditorGridHeight));
				return;
			}

			base.DrawImage(e);
		}

		/// <summary>
		/// Falls back to the base image when this type has no bitmap strip.
		/// </summary>
		protected override System.Drawing.Bitmap CreateBitmap()
		{
			if(GetParenthesisBitmap() == null) 
			{
				return base.CreateBitmap ();
			}

			Size imageSize = GraphicsTheme.ImageList.ImageSize;
			Bitmap bmp = 
				new Bitmap(imageSize.Width, GraphicsTheme.ImageList.ImageSize.Height, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);

			using(Graphics g = Graphics.FromImage(bmp)) 
			{
				g.Clear(Color.Transparent);
				this.ColorizeParenthesis(g, this.colorSchema, this.IconDirection == IconDirection.OpenClose, new Rectangle(0, 0, bmp.Width, bmp.Height));
			}

			return bmp;
		}

		/// <summary>
		/// Each schema is an 11-pixel column; the top 27 rows hold the opening shape and the next
		/// 27 the closing one. Schema 3 reads from x = 33.
		/// </summary>
		private void ColorizeParenthesis(Graphics g, int colorSchema, bool openAndClose, Rectangle descRect)
		{
            // Open and close are drawn side by side, shifted 9 pixels left and 8 right of centre.
            if (openAndClose || this.DesignMode)
            {
            
                g.DrawImage(
                    this.GetParenthesisBitmap(),
                    new Rectangle(descRect.Left + descRect.Width / 2 - 5 - 9, descRect.Y, 11, 27),
                    colorSchema * 11, 0, 11, 27,
                    GraphicsUnit.Pixel);

                g.DrawImage(
                    this.GetParenthesisBitmap(),
                    new Rectangle(descRect.Left + descRect.Width / 2 - 5 + 8, descRect.Y, 11, 27),
                    colorSchema * 11, 27, 11, 27,
                    GraphicsUnit.Pixel);

                return;
            }
			int shiftY = this.IconDirection == IconDirection.Down ? 0 : 1;
			
			g.DrawImage(
				this.GetParenthesisBitmap(),
				new Rectangle(descRect.Left + descRect.Width / 2 - 5, descRect.Y, 11, 27),
				colorSchema * 11, 27 * shiftY, 11, 27,
				GraphicsUnit.Pixel);
		}

		public ParenthesisCommand ParenthesisCommand
		{
			get 
			{
				return (ParenthesisCommand)IconCommand;
			}
		}

		/// <summary>
		/// Blocks inserting between a preceding owner, such as a call, and its own opening
		/// parenthesis.
		/// </summary>
		protected internal override bool CanInsertBefore(MELMEREN.Baltie4.Editor.Glyphs.Glyph glyph)
		{
			// if we have ')' '(' we want insert after '(' not between it

			int prevIndex = this.Index - 1;

			if(prevIndex >= 0) 
			{
				IParenthesisOwner parOwner = this.GlyphCollection[prevIndex] as IParenthesisOwner;

				if(parOwner != null) 
				{
					return !parOwner.IsParenthesisOwner(this.ParenthesisCommand.ParenthesisType, LeftRight.Right);
				}
			}

			return base.CanInsertBefore (glyph);
		}


		/// <summary>
		/// The shared validator may extend or accept the selection; it falls back to the base rule
		/// when it does not handle it.
		/// </summary>
		protected internal override void ValidateSelection(ValidateSelectionArgs e)
		{
			if(this.IconCommand.IconCode != null) 
			{
				if(MELMEREN.Baltie4.Editor.Glyphs.Data.ParenthesisSelectionValidator.Instance.ValidateSelection(this, e, this.ParenthesisCommand.ParenthesisType, false)) 
					return;
			}
			base.ValidateSelection (e);
		}
	}
}
