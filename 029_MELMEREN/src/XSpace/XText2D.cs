/*
 * Draws a string through a Direct3D font, optionally over a filled back-color rectangle and/or a
 * stretched background texture. Property setters change state under SyncRoot and call Remeasure,
 * which only sets a flag. The size is measured lazily on the next Render, under the font lock that
 * the text draw also takes. Render then places the background from the format flags, clip and
 * margin, and draws the text inside it. The sprite is queued in XRenderGroup.Max only when its
 * text has non-whitespace characters.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.ComponentModel;
using MELMEREN.XUtility;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX;

namespace MELMEREN.XSpace
{        
	public class XText2D : XSprite, IXRenderable, IXRenderableMaterial, IXRenderablePrimitive, IXRenderableTransform
	{
		internal Microsoft.DirectX.Direct3D.Font font;
		internal Color color;
		internal Color backColor;
		internal Texture backgroundTexture;
		internal Size margin = new Size(0, 0);
		internal Size clip;
		internal DrawTextFormat format;
		internal string text;
		internal Size measuredSize = Size.Empty;
		private bool needsRemeasure = true;
		
		private static Texture sourceTexture;
		
		/// <summary>
		/// Builds a 2x2 all-white texture shared by every instance. Render stretches a 1x1 region
		/// of it and tints it with backColor to fill the background box.
		/// </summary>
		static XText2D()
		{
			using (Bitmap bitmap = new Bitmap(2, 2)) 
			{
				for (int x = 0; x < 2; x++) 
				{
					for (int y = 0; y < 2; y++) 
					{
						bitmap.SetPixel(x, y, Color.White);
					}
				}

				sourceTexture = XSpace.CreateTexture(bitmap, false, false);
			}
		}
		
		/// <summary>
		/// Null text becomes an empty string. The System.Drawing font is kept so the Font getter
		/// can return it. Because Remeasure only sets a flag, measuredSize stays Empty until the
		/// first Render.
		/// </summary>
		internal XText2D([DefaultValue("")] object text, Microsoft.DirectX.Direct3D.Font font, System.Drawing.Font oldFont, Color color, Color backColor, Size clip, DrawTextFormat format) 
		{
			this.text = (text != null) ? text.ToString() : string.Empty;
			this.color = color;
			this.backColor = backColor;
			this.font = font;
			this.clip = clip; 
			this.format = format;

			this.sourceFont = oldFont;
			this.Remeasure();
		}

		internal XText2D([DefaultValue("")] object text, Microsoft.DirectX.Direct3D.Font font, System.Drawing.Font oldFont, Color color, Size clip, DrawTextFormat format) : this(text, font, oldFont, color, Color.Transparent, clip, format) 
		{
		}

		public XText2D([DefaultValue("")] object text, System.Drawing.Font font, Color color, Color backColor, Size clip, DrawTextFormat format) : this(text, XSpace.CreateFont(font), font, color, backColor, clip, format)
		{
		}
		
		public XText2D([DefaultValue("")] object text, System.Drawing.Font font, Color color, Color backColor, Size clip) : this(text, font, color, backColor, clip, DrawTextFormat.ExpandTabs)
		{
		}
		
		public XText2D([DefaultValue("")] object text, System.Drawing.Font font, Color color, Color backColor) : this(text, font, color, backColor, Size.Empty, DrawTextFormat.NoClip | DrawTextFormat.ExpandTabs)
		{
		}
		
		public XText2D([DefaultValue("")] object text, System.Drawing.Font font, Color color, Size clip, DrawTextFormat format) : this(text, XSpace.CreateFont(font), font, color, Color.Transparent, clip, format)
		{
		}

		/// <summary>
		/// Passing 0 as the format sets no flags, so the clip size bounds the text and tabs are not
		/// expanded, unlike the overloads that pass ExpandTabs.
		/// </summary>
		public XText2D([DefaultValue("")] object text, System.Drawing.Font font, Color color, Size clip) : this(text, font, color, Color.Transparent, clip, 0)
		{
		}

		/// <summary>
		/// With Size.Empty as the clip, NoClip is what lets the text draw at all.
		/// </summary>
		public XText2D([DefaultValue("")] object text, System.Drawing.Font font, Color color) : this(text, font, color, Color.Transparent, Size.Empty, DrawTextFormat.NoClip | DrawTextFormat.ExpandTabs)
		{
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected override void PutRenderable(XRenderQueue queue, XRenderContext context) 
		{
			// Null or whitespace-only text is never queued, so Render does not run for it.
			if (this.text != null && this.text.Trim().Length != 0) 
			{
				queue.Add(this, XRenderGroup.Max);
			}
		}

		FillMode IXRenderableTransform.GetDetailMode() 
		{
			return this.RenderDetail;
		}

		float IXRenderableTransform.GetViewDepthSq(XCamera camera) 
		{
			return camera.CalculateViewDepthSq(this.WorldPosition);
		}

		float IXRenderableTransform.GetDepthBias() 
		{
			return 0;
		}
		
		int IXRenderableTransform.GetTransformMatrixCount() 
		{
			return 0;
		}

		Matrix IXRenderableTransform.GetTransformMatrix(XRenderContext context, int index) 
		{
			return Matrix.Identity;
		}

		bool IXRenderableTransform.GetSoftwareVertexProcessing() 
		{
			return false;
		}

		bool IXRenderableTransform.GetIsScaled() 
		{
			return this.IsScaled;
		}

		XMaterial IXRenderableMaterial.GetMaterial() 
		{
			return null;
		}
		
		unsafe void IXRenderablePrimitive.Render(XRenderContext context) 
		{
			// The flag is cleared even when the font or text context is disposed and the size
			// falls back to Empty. Measuring is then not retried until a setter or a parent change
			// sets the flag again.
			if (this.needsRemeasure) 
			{
				lock (this.font)
				{
					if (!this.font.Disposed && this.font.UnmanagedComPointer != IntPtr.Zero && !context.Screen.TextContext.Disposed)
					{
						this.measuredSize = XTextArea2D.MeasureString(this.text, this.font, this.format, this.color).Size;
					}
					else
					{
						this.measuredSize = Size.Empty;
					}
				}
				
				this.needsRemeasure = false;
			}

			//Calculate position offsets
			Vector3 position = this.WorldPosition;

			// Relative positions are fractions of the render target. For example, X = 0.5 with a
			// context width of 800 gives pixel X 400.
			if (this.relativePosition)
			{
				position.X = position.X * context.Width;
				position.Y = position.Y * context.Height;
			}

			var point = new Point((int)Math.Round(position.X, 0), (int)Math.Round(position.Y, 0));

			if (this.backColor != Color.Transparent || this.backgroundTexture != null) //Proces drawing modes
			{
				SizeF renderSize;
				Matrix worldTransform;
				
				//Determine size of texture to draw
				if ((this.format & DrawTextFormat.NoClip) != DrawTextFormat.NoClip) 
				{
					renderSize = new SizeF(this.clip.Width, this.clip.Height);
				}
				else
				{
					renderSize = new SizeF(this.measuredSize.Width, this.measuredSize.Height);
				}
					
				//Determine correct position to draw background texture based on format
				if ((this.format & DrawTextFormat.Bottom) == DrawTextFormat.Bottom) 
				{
					point.Y -= (int)renderSize.Height - this.clip.Height;
				}

				if ((this.format & DrawTextFormat.Center) == DrawTextFormat.Center) 
				{
					point.X += this.clip.Width / 2 - (int)renderSize.Width / 2;
				}

				if ((this.format & DrawTextFormat.Right) == DrawTextFormat.Right) 
				{
					point.X -= (int)renderSize.Width - this.clip.Width;
				}

				if ((this.format & DrawTextFormat.VerticalCenter) == DrawTextFormat.VerticalCenter) 
				{
					point.Y += this.clip.Height / 2 - (int)renderSize.Height / 2;
				}
					
				//Add margins to the background texture
				renderSize.Width += this.margin.Width * 2;
				renderSize.Height += this.margin.Height * 2;

				if (!context.Screen.BackgroundContext.Disposed) 
				{
					// The TextContext transform is saved here and restored after the background
					// draws, so the text draw sees the transform that was in place before.
					worldTransform = context.Screen.TextContext.Transform;

					//Draw background color if applicable
					if (this.backColor != Color.Transparent && !sourceTexture.Disposed) 
					{
						// Stretches one white texel to renderSize, tinted with backColor.
						context.Screen.TextContext.Draw2D(sourceTexture, new Rectangle(0, 0, 1, 1), renderSize, point, this.backColor);
					}
					
					//Draw background texture if applicable
					if (this.backgroundTexture != null && !this.backgroundTexture.Disposed) 
					{
						// Stretches the whole background texture to renderSize, untinted.
						context.Screen.TextContext.Draw2D(this.backgroundTexture, new Rectangle(Point.Empty, XSpaceUtility.GetTextureSize(this.backgroundTexture)), renderSize, point, Color.White);	
					}
					
					context.Screen.TextContext.Transform = worldTransform;
				}
			}
			
			//Draw foreground text
			lock (this.font)
			{
				if (!this.font.Disposed && this.font.UnmanagedComPointer != IntPtr.Zero && !context.Screen.TextContext.Disposed)
				{
					// The clip size is the layout rectangle. Under NoClip it does not bound the
					// text, which is why Size.Empty still works.
					this.font.DrawText(context.Screen.TextContext, this.text, new Rectangle(point.X + this.margin.Width, point.Y + this.margin.Height, this.clip.Width, this.clip.Height), this.format, this.color);
				}
			}
		}

		object IXRenderablePrimitive.RenderLock 
		{
			get 
			{
				// Returns the same lock the property setters take, so rendering and property
				// changes can be serialized by the caller.
				return this.SyncRoot;
			}
		}
		
		#region Accessors
			
		/// <summary>
		/// Marks the size of this <see cref="XText2D"/> to be measured again before the next render
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)] 
		protected void Remeasure() 
		{
			lock (this.SyncRoot) 
			{
				this.needsRemeasure = true;
			}
		}

		///<exclude/>
		protected override void OnParentChanged(XSprite sender, XSprite oldParent, XSprite newParent)
		{
			base.OnParentChanged(sender, oldParent, newParent);
			// Sets the flag directly, without taking SyncRoot as Remeasure does.
			this.needsRemeasure = true;
		}

		public override Color Color 
		{
			get 
			{
				return this.color;
			}
			set 
			{
				lock (this.SyncRoot) 
				{
					this.color = value;
				}
			}
		}

		public Size Margin 
		{
			get 
			{
				return margin;
			}
			set 
			{
				lock (this.SyncRoot) 
				{
					this.margin = value;
				}
			}
		}
		
		public Texture Texture
		{
			get 
			{
				return backgroundTexture;
			}
			set 
			{
				lock (this.SyncRoot) 
				{
					this.backgroundTexture = value;
					this.Remeasure(); //Background dimensions may be different
				}
			}
		}

		public Color BackColor 
		{
			get 
			{
				return backColor;
			}
			set 
			{
				lock (this.SyncRoot) 
				{
					this.backColor = value;
					this.Remeasure(); //Background dimensions may be different
				}
			}
		}

		public override string Text 
		{
			get 
			{
				return text;
			}
			set 
			{
				lock (this.SyncRoot) 
				{
					this.text = value;

					if (this.text != null) 
					{
						// Embedded null characters are stripped. Null text is allowed, and
						// PutRenderable then skips this sprite.
						this.text = this.text.Replace("\0", string.Empty);
					}

					this.Remeasure();
				}
			}
		}

		public DrawTextFormat Format 
		{
			get 
			{
				return format;
			}
			set 
			{
				lock (this.SyncRoot) 
				{
					this.format = value;
					this.Remeasure();
				}
			}
		}

		public Size Clip 
		{
			get 
			{
				return clip;
			}
			set 
			{
				lock (this.SyncRoot) 
				{
					this.clip = value;
					this.Remeasure();
				}
			}
		}

		public Size Size 
		{
			get 
			{
				// Reflects the last Render, not the current properties. It is Empty until the
				// first Render after construction, and may be stale after a change until the next
				// Render.
				return this.measuredSize;
			}
		}

		public int Width 
		{
			get 
			{
				return this.Size.Width;
			}
		}

		private bool relativePosition;
		public bool RelativePosition 
		{
			get 
			{
				return this.relativePosition;
			}
			set 
			{
				// Not locked and does not remeasure, because the flag only changes where Render
				// places the text.
				this.relativePosition = value;
			}
		}

		public int Height 
		{
			get 
			{
				return this.Size.Height;
			}
		}

		private System.Drawing.Font sourceFont;
		public System.Drawing.Font Font 
		{
			get 
			{
				return this.sourceFont;
			}
			set 
			{
				lock (this.SyncRoot) 
				{
					// Goes through DXFont so the new Direct3D font also flags a remeasure. The
					// nested lock on SyncRoot re-enters because Monitor locks are reentrant.
					this.DXFont = XSpace.CreateFont(value);
					this.sourceFont = value;
				}
			}
		}

		public Microsoft.DirectX.Direct3D.Font DXFont 
		{
			get 
			{
				return font;
			}
			set 
			{
				lock (this.SyncRoot) 
				{
					this.font = value;
					this.Remeasure();
				}
			}
		}
		
		#endregion Accessors
	}
}
