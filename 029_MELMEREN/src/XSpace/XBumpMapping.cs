/*
 * Holds the per-stage parameters for Direct3D bump environment mapping and writes them to one
 * texture stage. Callers set a luminance offset and scale, a rotation and a 2D scale. Changing
 * rotation or scale only marks the cached transform stale. SetBumpMapping rebuilds that transform
 * under the same lock and then writes each value. It checks every value against a record of the
 * last value sent in the screen's device state, so only changed values reach the device.
 */
using System;
using System.ComponentModel;

using MELMEREN.XUtility;

using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace MELMEREN.XSpace
{
	#region XBumpMapping

	public class XBumpMapping : ICloneable
	{
		Vector2 scale = Vector2.Empty;
		/// <summary>
		/// transform starts as a zero matrix with transformValid true. Its upper-left 2x2 block,
		/// the only part SetBumpMapping reads, equals what zero scale would produce, so no rebuild
		/// is needed before the first setter call.
		/// </summary>
		Matrix transform = Matrix.Zero;
		float luminanceOffset = 0, luminanceScale = 0;
		float rotation = 0;
		bool transformValid = true;

		public XBumpMapping()
		{
		}

		#region Clone methods

		/// <summary>
		/// All fields are value types, so the copy shares no state with the original.
		/// </summary>
		public XBumpMapping Clone()
		{
			return (XBumpMapping)this.MemberwiseClone();
		}

		#endregion

		#region Public properties

		public float LuminanceOffset
		{
			get { return luminanceOffset; }
			set
			{
				lock (SyncRoot)
				{
					luminanceOffset = value;
				}
			}
		}

		/// <summary>
		/// Setters lock on the instance itself; getters read without locking.
		/// </summary>
		public object SyncRoot
		{
			get { return this; }
		}

		public float LuminanceScale
		{
			get { return luminanceScale; }
			set
			{
				lock (SyncRoot)
				{
					luminanceScale = value;
				}
			}
		}

		public float RotationDgr
		{
			get { return XMath.RadianToDegree(Rotation); }
			set
			{
				// Goes through Rotation so the angle is normalized and the transform invalidated;
				// the nested lock on the same object is allowed because Monitor locks are
				// re-entrant.
				lock (SyncRoot)
				{
					Rotation = XMath.DegreeToRadian(value);
				}
			}
		}

		public float Rotation
		{
			get { return rotation; }
			set
			{
				lock (SyncRoot)
				{
					value = XMath.NormalizeAngle(value);
					rotation = value;
					transformValid = false;
				}
			}
		}

		/// <summary>
		/// Write-only; sets both components under the same [-8, 8) bound as ScaleX and ScaleY.
		/// </summary>
		public float ScaleXY
		{
			set
			{
				lock (SyncRoot)
				{
					if (value < -8.0f || value >= 8.0f)
						throw new ArgumentOutOfRangeException("value", value, string.Empty);

					scale.X = value;
					scale.Y = value;
					transformValid = false;
				}
			}
		}

		[TypeConverter(typeof(MELMEREN.XSpace.Design.Vector2Converter))]
		public Vector2 Scale
		{
			get { return scale; }
			set
			{
				lock (SyncRoot)
				{
					if ((value.X < -8.0f || value.X >= 8.0f))
						throw new ArgumentOutOfRangeException("value", value, string.Empty);

					if ((value.Y < -8.0f || value.Y >= 8.0f))
						throw new ArgumentOutOfRangeException("value", value, string.Empty);

					scale = value;
					transformValid = false;
				}
			}
		}

		public float ScaleX
		{
			get { return scale.X; }
			set 
			{
				lock (SyncRoot)
				{
					if ((value < -8.0f || value >= 8.0f))
						throw new ArgumentOutOfRangeException("value", value, string.Empty);

					scale.X = value;
					transformValid = false;
				}
			}
		}

		public float ScaleY
		{
			get { return scale.Y; }
			set
			{
				lock (SyncRoot)
				{
					if ((value < -8.0f || value >= 8.0f))
						throw new ArgumentOutOfRangeException("value", value, string.Empty);

					scale.Y = value;
					transformValid = false;
				}
			}
		}
		#endregion

		#region Implementation

		/// <summary>
		/// Rebuilds lazily: scale first, then rotate about Z. For scale (2, 2) and rotation π/2 the
		/// block is M11≈0, M12=2, M21=-2, M22≈0. The Z scale of 0 does not matter, since only M11,
		/// M12, M21 and M22 are read.
		/// </summary>
		private void NeedsValidTransform()
		{
			if (!transformValid)
			{
				transform = Matrix.Scaling(scale.X, scale.Y, 0) * Matrix.RotationZ(rotation);
				transformValid = true;
			}
		}

		internal void SetBumpMapping(XScreen screen, int i, XDeviceCaps caps)
		{
			lock (SyncRoot)
			{
				NeedsValidTransform();

				// Without either capability the stage is left untouched, though the transform is
				// still rebuilt.
				if (caps.TextureOperationCaps.SupportsBumpEnvironmentMap ||
					caps.TextureOperationCaps.SupportsBumpEnvironmentMapLuminance)
				{

					XScreen.TextureState texstate = screen.DeviceState.TextureState[i];
					TextureStateManager states = screen.device.TextureState[i];

					// Each value is sent only when it differs from the one recorded for stage i,
					// and the record is updated with it so later calls compare against what the
					// device now holds.
					if (texstate.LastBumpEnvironmentLuminanceOffset != luminanceOffset)
					{
						texstate.LastBumpEnvironmentLuminanceOffset = luminanceOffset;
						states.BumpEnvironmentLuminanceOffset = luminanceOffset;
					}
					if (texstate.LastBumpEnvironmentLuminanceScale != luminanceScale)
					{
						texstate.LastBumpEnvironmentLuminanceScale = luminanceScale;
						states.BumpEnvironmentLuminanceScale = luminanceScale;
					}
					if (texstate.LastBumpEnvironmentMaterial00 != transform.M11)
					{
						texstate.LastBumpEnvironmentMaterial00 = transform.M11;
						states.BumpEnvironmentMaterial00 = transform.M11;
					}
					if (texstate.LastBumpEnvironmentMaterial01 != transform.M12)
					{
						texstate.LastBumpEnvironmentMaterial01 = transform.M12;
						states.BumpEnvironmentMaterial01 = transform.M12;
					}
					if (texstate.LastBumpEnvironmentMaterial10 != transform.M21)
					{
						texstate.LastBumpEnvironmentMaterial10 = transform.M21;
						states.BumpEnvironmentMaterial10 = transform.M21;
					}
					if (texstate.LastBumpEnvironmentMaterial11 != transform.M22)
					{
						texstate.LastBumpEnvironmentMaterial11 = transform.M22;
						states.BumpEnvironmentMaterial11 = transform.M22;
					}
				}
			}
		}

		#endregion

		#region ICloneable Members

		object ICloneable.Clone()
		{
			return this.Clone();
		}

		#endregion
	}
	#endregion
}
