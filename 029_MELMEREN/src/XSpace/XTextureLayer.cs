/*
 * Describes one texture stage: a Direct3D texture plus its addressing modes, border color, blend
 * operation, bump mapping, coordinate index and a 2D texture-coordinate transform built from
 * scale, rotation and offset. Setters lock the layer and mark the cached transform invalid.
 * SetRenderTexture binds the layer to stage i, rebuilds the matrix through NeedValidTransform if
 * needed, and writes each sampler and texture state only where it differs from the screen's
 * DeviceStateCache. OnAutoAnimate raises Animate, then advances offset and rotation by their
 * speeds. GetTextureCoordinate reproduces the addressing modes on the CPU, so GetTexturePixel and
 * GetTexturePixelAlpha can read a single texel.
 */
using System;
using MELMEREN.XUtility;

namespace MELMEREN.XSpace
{
	public class XTextureLayer : ICloneable
	{
		private Microsoft.DirectX.Direct3D.Texture				texture;

		private bool											isTextureLayerDisabled;

		/// <summary>
		/// Selects which vertex texture-coordinate set feeds this stage; SetRenderTexture writes it
		/// to the device.
		/// </summary>
		internal int											coordinateIndex = 0;

		private static Microsoft.DirectX.Vector2				center = new Microsoft.DirectX.Vector2(-0.5f, -0.5f);

		internal Microsoft.DirectX.Vector2						offset;
		internal Microsoft.DirectX.Vector2						scale;

		internal float											rotation = 0;

		/// <summary>
		/// Set false whenever scale, rotation or offset changes; NeedValidTransform rebuilds
		/// transform and sets it back to true.
		/// </summary>
		internal bool											transformValid = false;
		internal XTextureLayerOperation							operation = XTextureLayerOperation.Default;

		internal Microsoft.DirectX.Direct3D.TextureAddress		addressX = 
			Microsoft.DirectX.Direct3D.TextureAddress.Wrap;
		internal Microsoft.DirectX.Direct3D.TextureAddress		addressY = 
			Microsoft.DirectX.Direct3D.TextureAddress.Wrap;

		internal XBumpMapping									bumpMapping;
		/// <summary>
		/// Stored as a packed ARGB int, which is the form compared with and written to the
		/// sampler's BorderColorValue.
		/// </summary>
		internal int											borderColor = 
			System.Drawing.Color.Black.ToArgb();

		/// <summary>
		/// Cached result of NeedValidTransform; it is current only while transformValid is true.
		/// </summary>
		internal Microsoft.DirectX.Matrix						transform;

		/// <summary>
		/// Added to offset on each auto-animation step; rotationSpeed is in radians, as the degree
		/// properties convert through XMath.
		/// </summary>
		internal Microsoft.DirectX.Vector2						scrollSpeed;
		internal float											rotationSpeed = 0;

		private event System.EventHandler						textureChanged;

		private event XTextureLayerAnimateHandler				animate;

		public XTextureLayer() : this(null)
		{}

		/// <summary>
		/// Texture goes through the property setter, so a disposed texture throws and a null one
		/// starts the layer disabled. ScaleXY sets both scale factors to 1, which keeps the
		/// transform at identity until other values change.
		/// </summary>
		public XTextureLayer(Microsoft.DirectX.Direct3D.Texture texture)
		{
			Texture	= texture;

			ScaleXY	= 1;

			bumpMapping = new XBumpMapping();
		}

		public Microsoft.DirectX.Direct3D.Texture Texture
		{
			set
			{
				lock(SyncRoot)
				{
					// A texture that is already disposed is rejected; null is allowed and disables
					// the layer.
					if(value != null && value.Disposed)
					{
						throw  new ObjectDisposedException("value");
					}

					texture = value;
					// Assigning a texture re-enables the layer, overriding any earlier
					// IsTextureLayerDisabled = true.
					isTextureLayerDisabled = (texture == null);

					// Raised while the lock is still held, so handlers run on the setter's thread
					// inside the lock.
					this.OnTextureChanged(EventArgs.Empty);
				}
			}
			get
			{
				return texture;
			}
		}

		private void OnTextureChanged(EventArgs e)
		{
			// Invoke event delegates.
			if(textureChanged != null)
				textureChanged(this, e);
		}

		public event System.EventHandler TextureChanged
		{
			// Synchronized accessors lock the instance, which is the same object SyncRoot returns.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				textureChanged += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				textureChanged -= value;
			}
		}

		public bool IsTextureLayerDisabled
		{
			set
			{
				lock(SyncRoot)
				{
					isTextureLayerDisabled = value;
				}
			}
			get
			{
				return isTextureLayerDisabled;
			}
		}

		[System.ComponentModel.TypeConverter(typeof(MELMEREN.XSpace.Design.Vector2Converter))]
		public Microsoft.DirectX.Vector2 Offset
		{
			set
			{
				lock(SyncRoot)
				{
					offset			= value;
					transformValid	= false;
				}
			}
			get
			{
				return offset;
			}
		}

		public void SetOffset(float x, float y)
		{
			Offset = new Microsoft.DirectX.Vector2(x, y);
		}

		public float OffsetX
		{
			set
			{
				lock(SyncRoot)
				{
					offset.X		= value;
					transformValid	= false;
				}
			}
			get
			{
				return offset.X;
			}
		}

		public float OffsetY
		{
			set
			{
				lock(SyncRoot)
				{
					offset.Y		= value;
					transformValid	= false;
				}
			}
			get
			{
				return offset.Y;
			}
		}

		[System.ComponentModel.TypeConverter(typeof(MELMEREN.XSpace.Design.Vector2Converter))]
		public Microsoft.DirectX.Vector2 ScrollSpeed
		{
			set
			{
				lock(SyncRoot)
				{
					scrollSpeed = value;
				}
			}
			get
			{
				return scrollSpeed;
			}
		}

		public void SetScrollSpeed(float x, float y)
		{
			ScrollSpeed = new Microsoft.DirectX.Vector2(x, y);
		}

		public float ScrollSpeedX
		{
			set
			{
				lock(SyncRoot)
				{
					scrollSpeed.X = value;
				}
			}
			get
			{
				return scrollSpeed.X;
			}
		}

		public float ScrollSpeedY
		{
			set
			{
				lock(SyncRoot)
				{
					scrollSpeed.Y = value;
				}
			}
			get
			{
				return scrollSpeed.Y;
			}
		}

		/// <summary>
		/// Zero is refused because NeedValidTransform divides by each scale factor; negative values
		/// pass.
		/// </summary>
		private void CheckScale(float s)
		{
			if (s == 0)
			{
				throw new ArgumentOutOfRangeException(
					"value", 
					s, 
					RENSANIA.AssemblyResources.GetString(
						System.Globalization.CultureInfo.CurrentUICulture, 
						"Common.ValueNon0Error"
						)
					);
			}
		}

		[System.ComponentModel.TypeConverter(typeof(MELMEREN.XSpace.Design.Vector2Converter))]
		public Microsoft.DirectX.Vector2 Scale
		{
			set
			{
				lock(SyncRoot)
				{
					CheckScale(value.X);
					CheckScale(value.Y);
					scale			= value;
					transformValid	= false;
				}
			}
			get
			{
				return scale;
			}
		}

		public void SetScale(float x, float y)
		{
			Scale = new Microsoft.DirectX.Vector2(x, y);
		}

		public object SyncRoot
		{
			get
			{
				return this;
			}
		}

		/// <summary>
		/// Write-only shortcut that sets both axes to the same nonzero factor.
		/// </summary>
		public float ScaleXY
		{
			set
			{
				lock(SyncRoot)
				{
					CheckScale(value);
					scale.X = scale.Y = value;
					transformValid = false;
				}
			}
		}

		public float ScaleX
		{
			set
			{
				lock(SyncRoot)
				{
					CheckScale(value);
					scale.X			= value;
					transformValid	= false;
				}
			}
			get
			{
				return scale.X;
			}
		}

		public float ScaleY
		{
			set
			{
				lock(SyncRoot)
				{
					CheckScale(value);
					scale.Y			= value;
					transformValid	= false;
				}
			}
			get
			{
				return scale.Y;
			}
		}

		public float Rotation
		{
			set
			{
				lock(SyncRoot)
				{
					rotation		= value;
					transformValid	= false;
				}
			}
			get
			{
				return rotation;
			}
		}

		/// <summary>
		/// Degree view of Rotation; the stored value stays in radians.
		/// </summary>
		public float RotationDgr
		{
			set
			{
				Rotation = XMath.DegreeToRadian(value);
			}
			get
			{
				return XMath.RadianToDegree(Rotation);
			}
		}

		public float RotationSpeed
		{
			set
			{
				lock(SyncRoot)
				{
					rotationSpeed = value;
				}
			}
			get
			{
				return rotationSpeed;
			}
		}

		public float RotationSpeedDgr
		{
			set
			{
				RotationSpeed = XMath.DegreeToRadian(value);
			}
			get
			{
				return XMath.RadianToDegree(RotationSpeed);
			}
		}
		public Microsoft.DirectX.Direct3D.TextureAddress AddressingX
		{
			set
			{
				lock(SyncRoot)
				{
					addressX = value;
				}
			}
			get
			{
				return addressX;
			}
		}

		public Microsoft.DirectX.Direct3D.TextureAddress AddressingY
		{
			set
			{
				lock(SyncRoot)
				{
					addressY = value;
				}
			}
			get
			{
				return addressY;
			}
		}

		/// <summary>
		/// Write-only shortcut that sets both axes to one addressing mode.
		/// </summary>
		public Microsoft.DirectX.Direct3D.TextureAddress Addressing
		{
			set
			{
				lock(SyncRoot)
				{
					addressX = addressY = value;
				}
			}
		}

		public XTextureLayerOperation Operation
		{
			set
			{
				lock(SyncRoot)
				{
					operation = value;
				}
			}
			get
			{
				return operation;
			}
		}

		public System.Drawing.Color BorderColor
		{
			set
			{
				lock(SyncRoot)
				{
					borderColor = value.ToArgb();
				}
			}
			get
			{
				return System.Drawing.Color.FromArgb(borderColor);
			}
		}

		public XBumpMapping BumpMapping
		{
			get
			{
				return bumpMapping;
			}
		}

		public int CoordinateIndex
		{
			set
			{
				lock(SyncRoot)
				{
					coordinateIndex = value;
				}
			}
			get
			{
				return coordinateIndex;
			}
		}

		public event XTextureLayerAnimateHandler Animate
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				this.animate += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				this.animate -= value;
			}
		}

		[System.ComponentModel.EditorBrowsable(
			 System.ComponentModel.EditorBrowsableState.Advanced)]
		protected virtual void OnAnimate(double time, double timeDiff)
		{			
			// Invoke event delegates.
			if (this.animate != null) this.animate(this, time, timeDiff);
		}

		[System.ComponentModel.EditorBrowsable(
			System.ComponentModel.EditorBrowsableState.Advanced)]
		protected virtual void AutoAnimate(
			double time, 
			double timeDiff
			)
		{
			// Scroll speed is added once per call and is not multiplied by timeDiff, so the offset
			// moves by scrollSpeed per animation step. For example, speed (0.01, 0) over 100 calls
			// shifts X by 1.
			if(scrollSpeed.X != 0 || scrollSpeed.Y != 0)
			{
				offset += scrollSpeed;
				transformValid = false;
			}
			if(rotationSpeed != 0)
			{
				// Rotation advances by speed times elapsed time, then passes through
				// XMath.NormalizeAngle; for example, speed 0.5 with timeDiff 2 adds 1 radian.
				rotation = (float)XMath.NormalizeAngle(rotation + (rotationSpeed * timeDiff));
				transformValid = false;
			}
		}

		/// <summary>
		/// Animate handlers run first and outside the lock, so they can adjust properties; the
		/// built-in scroll and rotation then apply under the lock to whatever values the handlers
		/// left.
		/// </summary>
		protected internal virtual void OnAutoAnimate(
			double time, 
			double timeDiff
			)
		{
			// Handle automatic.
			OnAnimate(time, timeDiff);
			lock(SyncRoot)
			{
				// Handle animation.
				AutoAnimate(time, timeDiff);
			}
		}

		/// <summary>
		/// Composes the transform in row-vector order: scale about the texture centre (0.5, 0.5),
		/// then rotation about the same centre, then the offset. Each step is skipped when it would
		/// be identity, so default values leave transform equal to Identity. For example, with
		/// scale 2, u' = (u - 0.5) * 0.5 + 0.5, so u = 0 maps to 0.25 and the middle half of the
		/// texture spans the face.
		/// </summary>
		private void NeedValidTransform()
		{
			if(!transformValid)
			{
				transform	= Microsoft.DirectX.Matrix.Identity;

				if (scale.X != 1 || scale.Y != 1)
				{
					transform *= Microsoft.DirectX.Matrix.Translation(-0.5f, -0.5f, 0);

					// Uses the reciprocal, so Scale 2 shows the texture twice as large. The Z
					// factor is 1 so row 3, which carries the offset translation (Count2), is kept.
					transform *= Microsoft.DirectX.Matrix.Scaling(1 / scale.X, 1 / scale.Y, 1);

					transform *= Microsoft.DirectX.Matrix.Translation(0.5f, 0.5f, 0);
				}

				if (rotation != 0)
				{
					transform *= Microsoft.DirectX.Matrix.Translation(-0.5f, -0.5f, 0);

					transform *= Microsoft.DirectX.Matrix.RotationZ(rotation);

					transform *= Microsoft.DirectX.Matrix.Translation(0.5f, 0.5f, 0);
				}

				if (offset.X != 0 || offset.Y != 0)
				{
					Microsoft.DirectX.Matrix		t;

					t		= new Microsoft.DirectX.Matrix();
					t.M11	= 1;
					t.M22	= 1;
					t.M31	= offset.X;
					t.M32	= offset.Y;
					t.M33	= 1;

					transform		*= t;
				}

				transformValid		= true;
			}
		}

		/// <summary>
		/// Unbinds stage i: it clears the texture through the cache, disables the stage operation,
		/// and turns the texture transform off only if the cache shows it on.
		/// </summary>
		internal static void SetRenderTextureDisabled(XScreen screen, int i, XDeviceCaps caps)
		{
			Microsoft.DirectX.Direct3D.Device			device;

			device			= screen.device;

			XScreen.DeviceStateCache			cache;

			cache			= screen.DeviceState;

			cache.SetTexture(device, i, null);

			XScreen.TextureState	state;

			state		= cache.TextureState[i];

			XTextureLayerOperation.SetRenderTextureOperationDisabled(screen, i, caps, state);

			if (state.TextureTransform != Microsoft.DirectX.Direct3D.TextureTransform.Disable)
			{
				state.TextureTransform	= Microsoft.DirectX.Direct3D.TextureTransform.Disable;

				Microsoft.DirectX.Direct3D.TextureStateManager		deviceState;
				
				deviceState					= device.TextureState[i];

				deviceState.TextureTransform	= Microsoft.DirectX.Direct3D.TextureTransform.Disable;
			}
		}

		/// <summary>
		/// Disables stages from usedCount up to the smaller of the last recorded count and the
		/// device limit, then records usedCount. For example, with last count 4, limit 8 and 2
		/// used, stages 2 and 3 are disabled.
		/// </summary>
		internal static void DisableUnusedTextures(XScreen screen, int usedCount, XDeviceCaps caps)
		{
			for(int count = Math.Min(screen.DeviceState.LastTextureCount, caps.Caps.MaxSimultaneousTextures), i = usedCount; i < count; i++)
			{
				SetRenderTextureDisabled(screen, i, caps);
			}

			screen.DeviceState.LastTextureCount = usedCount;
		}

		/// <summary>
		/// Every state below is cached per stage i and written to the device only when it differs
		/// from the cache, so cache and device must stay in step.
		/// </summary>
		internal void SetRenderTexture(XScreen screen, int i, XDeviceCaps caps)
		{
			lock(SyncRoot)
			{
				Microsoft.DirectX.Direct3D.Device			device;

				device			= screen.device;

				XScreen.DeviceStateCache			cache;

				cache			= screen.DeviceState;

				cache.SetTexture(device, i, this.texture);

				Microsoft.DirectX.Direct3D.SamplerStateManager		sampler;
				
				sampler				= device.SamplerState[i];

				XScreen.SamplerState		samplerState;

				samplerState		= cache.SamplerState[i];

				if (samplerState.BorderColorValue != borderColor)
				{
					sampler.BorderColorValue	= borderColor;

					samplerState.BorderColorValue	= borderColor;
				}

				if (samplerState.AddressU != addressX)
				{
					sampler.AddressU	= addressX;

					samplerState.AddressU	= addressX;
				}

				if (samplerState.AddressV != addressY)
				{
					sampler.AddressV	= addressY;

					samplerState.AddressV	= addressY;
				}

				XScreen.TextureState	state;

				state		= cache.TextureState[i];

				// The operation writes its own stage states against the same cached TextureState.
				operation.SetRenderTextureOperation(screen, i, caps, state);

				Microsoft.DirectX.Direct3D.TextureStateManager		deviceState;
				
				deviceState					= device.TextureState[i];

				if (state.TextureCoordinateIndex != coordinateIndex)
				{
					state.TextureCoordinateIndex	= coordinateIndex;

					deviceState.TextureCoordinateIndex	= coordinateIndex;
				}

				// Rebuilds the matrix if a setter has invalidated it since the last call.
				NeedValidTransform();

				// An identity transform turns the stage transform off instead of uploading the
				// matrix.
				if (transform == Microsoft.DirectX.Matrix.Identity)
				{
					if (state.TextureTransform != Microsoft.DirectX.Direct3D.TextureTransform.Disable)
					{
						state.TextureTransform	= Microsoft.DirectX.Direct3D.TextureTransform.Disable;

						deviceState.TextureTransform	= Microsoft.DirectX.Direct3D.TextureTransform.Disable;
					}
				}
				else
				{
					if (state.TextureTransform != Microsoft.DirectX.Direct3D.TextureTransform.Count2)
					{
						state.TextureTransform	= Microsoft.DirectX.Direct3D.TextureTransform.Count2;

						deviceState.TextureTransform	= Microsoft.DirectX.Direct3D.TextureTransform.Count2;
					}

					// Texture transform slots are consecutive, so stage i uses Texture0 + i;
					// unlike the cached states, this matrix is sent on every call in this branch.
					device.SetTransform((Microsoft.DirectX.Direct3D.TransformType)((int)Microsoft.DirectX.Direct3D.TransformType.Texture0 + i), transform);

				}

				bumpMapping.SetBumpMapping(screen, i, caps);
			}
		}

		/// <summary>
		/// Maps a coordinate outside [0, 1] back into range the way the addressing mode would.
		/// Values already in range return unchanged, Border returns NaN to signal that the border
		/// color applies, and modes not listed leave the value as it is.
		/// </summary>
		public float GetTextureCoordinate(float faceCoordinate, Microsoft.DirectX.Direct3D.TextureAddress address)
		{
			if (faceCoordinate < 0)
			{
				switch(address)
				{
					case Microsoft.DirectX.Direct3D.TextureAddress.Border:
					{
						faceCoordinate = float.NaN;

						break;
					}
					case Microsoft.DirectX.Direct3D.TextureAddress.Clamp:
					{
						faceCoordinate = 0;

						break;
					}
					case Microsoft.DirectX.Direct3D.TextureAddress.Mirror:
					{
						int			v;
						
						// For negative values, v is the number of whole units passed and an odd v
						// flips the fraction; for example, -1.25 gives v = 1 and fraction 0.25,
						// flipped to 0.75.
						v				= (int)(-faceCoordinate);

						faceCoordinate	= (-faceCoordinate - v);

						if ((v & 1) != 0)
						{
							faceCoordinate = 1 - faceCoordinate;
						}

						break;
					}
					case Microsoft.DirectX.Direct3D.TextureAddress.MirrorOnce:
					{
						int			v;
						
						v				= (int)(-faceCoordinate);

						// Within the first unit below zero the value is mirrored to its magnitude
						// (-0.3 gives 0.3); anything further out gives 1.
						faceCoordinate	= (v > 0) ? 1 : (-faceCoordinate - v);

						break;
					}
					case Microsoft.DirectX.Direct3D.TextureAddress.Wrap:
					{
						int			v;

						v				= (int)(-faceCoordinate);

						// For negative values, wrapping counts back from 1: -0.25 gives v = 0 and
						// 1 - 0.25 = 0.75.
						faceCoordinate	= 1 - (-faceCoordinate - v);

						break;
					}
				}
			}
			else if (faceCoordinate > 1)
			{
				switch(address)
				{
					case Microsoft.DirectX.Direct3D.TextureAddress.Border:
					{
						faceCoordinate = float.NaN;

						break;
					}
					case Microsoft.DirectX.Direct3D.TextureAddress.Clamp:
					{
						faceCoordinate = 1;

						break;
					}
					case Microsoft.DirectX.Direct3D.TextureAddress.Mirror:
					{
						int			v;

						// Above 1, mirroring flips on odd units: 1.25 gives v = 1, so 1 - 0.25 =
						// 0.75; 2.25 gives v = 2, which is even, so 0.25.
						v				= (int)(faceCoordinate);

						faceCoordinate	= (faceCoordinate - v);

						if ((v & 1) != 0)
						{
							faceCoordinate = 1 - faceCoordinate;
						}

						break;
					}
					case Microsoft.DirectX.Direct3D.TextureAddress.MirrorOnce:
					{
						// MirrorOnce above 1 pins the value to the last texel edge.
						faceCoordinate = 1;

						break;
					}
					case Microsoft.DirectX.Direct3D.TextureAddress.Wrap:
					{
						int			v;

						v				= (int)(faceCoordinate);

						// Wrapping keeps only the fraction: 2.3 gives 0.3, within float precision.
						faceCoordinate	= (faceCoordinate - v);

						break;
					}
				}
			}

			return faceCoordinate;
		}

		public float GetTextureCoordinateX(float faceTextureCoordinateX)
		{
			return GetTextureCoordinate(faceTextureCoordinateX, addressX);
		}

		public float GetTextureCoordinateY(float faceTextureCoordinateY)
		{
			return GetTextureCoordinate(faceTextureCoordinateY, addressY);
		}

		public Microsoft.DirectX.Vector2 GetTextureCoordinate(Microsoft.DirectX.Vector2 faceTextureCoordinate)
		{
			return new Microsoft.DirectX.Vector2(
				GetTextureCoordinateX(faceTextureCoordinate.X), 
				GetTextureCoordinateY(faceTextureCoordinate.Y)
				);
		}

		public System.Drawing.Color GetTexturePixel(Microsoft.DirectX.Vector2 faceTextureCoordinate)
		{
			// Addressing is applied per axis first; NaN on either axis means Border mode fell
			// outside the texture.
			faceTextureCoordinate = GetTextureCoordinate(faceTextureCoordinate);

			// 如果是无纹理采样模式，直接返回
			if (float.IsNaN(faceTextureCoordinate.X) || float.IsNaN(faceTextureCoordinate.Y) || texture == null)
			{
				// 返回默认颜色
				return BorderColor;
			}

			// 如果是有纹理采样模式
			lock(SyncRoot)
			{
				// Checked again under the lock, because texture can change between the first check
				// and taking the lock.
				if (texture == null || texture.Disposed)
				{
					return BorderColor;
				}

				using (XTextureGraphics surface = new XTextureGraphics(XSpace.DefaultScreen, texture))
				{
					// 映射到纹理纹理空间
					System.Drawing.Point		point;
					
					// Subtracting half a texel and truncating picks the column and row; for
					// example, X 0.5 on a 256-wide surface gives 127.5, so column 127.
					point			= new System.Drawing.Point(
						(int)(faceTextureCoordinate.X * surface.Surface0.Description.Width - 0.5f), 
						(int)(faceTextureCoordinate.Y * surface.Surface0.Description.Height - 0.5f));

					// 锁定矩形
					Microsoft.DirectX.GraphicsStream		stream;
					// Locks just that one texel for reading; the finally block disposes the stream
					// and unlocks even when the switch returns.
					stream			= surface.Surface0.LockRectangle(new System.Drawing.Rectangle(point, new System.Drawing.Size(1, 1)), Microsoft.DirectX.Direct3D.LockFlags.ReadOnly);

					try
					{
						// 如果为ARGB格式
						switch(surface.Surface0.Description.Format)
						{
							// Only A8R8G8B8 is decoded, as one 32-bit ARGB value; every other
							// format returns Black.
							case Microsoft.DirectX.Direct3D.Format.A8R8G8B8:
							{
								return System.Drawing.Color.FromArgb(GraphicsStreamUtility.ReadInt32(stream));
							}
						}

						// 如果为其它格式未知
						return System.Drawing.Color.Black;
					}
					finally
					{
						stream.Dispose();
						surface.Surface0.UnlockRectangle();
					}
				}
			}
		}

		public int GetTexturePixelAlpha(Microsoft.DirectX.Vector2 faceTextureCoordinate)
		{
			faceTextureCoordinate = GetTextureCoordinate(faceTextureCoordinate);

			// 如果是无纹理采样模式，直接返回
			if (float.IsNaN(faceTextureCoordinate.X) || float.IsNaN(faceTextureCoordinate.Y) || texture == null)
			{
				return BorderColor.A;
			}

			// 如果是有纹理采样模式
			lock(SyncRoot)
			{
				if (texture == null || texture.Disposed)
				{
					return BorderColor.A;
				}

				using (XTextureGraphics surface = new XTextureGraphics(XSpace.DefaultScreen, texture))
				{
					// 如果不是Alpha格式，那么直接返回
					if (!XSpaceUtility.IsAlphaFormat(surface.Surface0.Description.Format))
					{
						// A format without alpha is treated as fully opaque.
						return 255;
					}

					// 映射到纹理纹理空间
					System.Drawing.Point		point;
					
					point			= new System.Drawing.Point(
						(int)(faceTextureCoordinate.X * surface.Surface0.Description.Width - 0.5f), 
						(int)(faceTextureCoordinate.Y * surface.Surface0.Description.Height - 0.5f));

					// 锁定矩形
					Microsoft.DirectX.GraphicsStream		stream;
					stream			= surface.Surface0.LockRectangle(new System.Drawing.Rectangle(point, new System.Drawing.Size(1, 1)), Microsoft.DirectX.Direct3D.LockFlags.ReadOnly);

					try
					{
						// 如果为ARGB格式
						switch(surface.Surface0.Description.Format)
						{
							case Microsoft.DirectX.Direct3D.Format.A8R8G8B8:
							{
								return System.Drawing.Color.FromArgb(GraphicsStreamUtility.ReadInt32(stream)).A;
							}
						}

						// Alpha formats other than A8R8G8B8 are not decoded and also report 255.
						return 255;
					}
					finally
					{
						stream.Dispose();
						surface.Surface0.UnlockRectangle();
					}
				}
			}
		}

		public XTextureLayer Clone()
		{
			XTextureLayer		layer;

			// MemberwiseClone shares the texture reference and copies the event delegate fields,
			// so the clone starts with the same subscribers; only bumpMapping gets its own copy.
			layer				= (XTextureLayer)this.MemberwiseClone();

			layer.bumpMapping		= bumpMapping.Clone();

			return layer;
		}

		object ICloneable.Clone()
		{
			return Clone();
		}
	}
}
