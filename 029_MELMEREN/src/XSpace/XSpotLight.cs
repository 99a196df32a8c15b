/*
 * Extends the point light with a cone. The cone angles are kept in radians in the Light record and
 * are also exposed in degrees, and the direction is kept relative to the sprite. Drawing runs the
 * point light step for position and attenuation, then rotates the direction into world space.
 */
namespace MELMEREN.XSpace
{
	public class XSpotLight : XPointLight
	{
		#region Construction
		public XSpotLight( Microsoft.DirectX.Vector3 direction ) : base()
		{
			// Outer is set before inner because the inner setter clamps to the current outer
			// angle. In the reverse order, the inner angle would be clamped to whatever the fresh
			// record holds.
			this.OuterConeAngleDgr= 30f;
			this.InnerConeAngleDgr= 15f;
			this.Falloff= 1f;
			this.Direction= direction;
			light.Type= Microsoft.DirectX.Direct3D.LightType.Spot;
		}
		public XSpotLight() : this( XSpaceUtility.AxisZ )
		{
		}
		#endregion

		#region Public properties
		public float Falloff
		{
			get
			{
				return light.Falloff;
			}
			set
			{
				lock( this.SyncRoot )
					light.Falloff= value;
			}
		}
		public float InnerConeAngle
		{
			get
			{
				return light.InnerConeAngle;
			}
			set
			{
				lock( this.SyncRoot )
				{
					if( value < 0f )
						value = 0f;
					if( value > light.OuterConeAngle )
						value = light.OuterConeAngle;
					light.InnerConeAngle= value;
				}
			}
		}
		public float InnerConeAngleDgr
		{
			get
			{
				return MELMEREN.XUtility.XMath.RadianToDegree( this.InnerConeAngle );
			}
			set
			{
				this.InnerConeAngle= MELMEREN.XUtility.XMath.DegreeToRadian( value );
			}
		}
		public float OuterConeAngle
		{
			get
			{
				return light.OuterConeAngle;
			}
			set
			{
				lock( this.SyncRoot )
				{
					if( value < 0f )
						value = 0f;
					if( value > 3.1415926535897931f )
						value= 3.1415915536326063f;
					// Shrinking the outer angle pulls the inner angle down with it, so inner never
					// exceeds outer. For an inner angle of 0.5 and a new outer angle of 0.3, both
					// end at 0.3.
					if( light.InnerConeAngle > value )
						light.InnerConeAngle= value;
					light.OuterConeAngle= value;
				}
			}
		}
		public float OuterConeAngleDgr
		{
			get
			{
				return MELMEREN.XUtility.XMath.RadianToDegree( this.OuterConeAngle );
			}
			set
			{
				this.OuterConeAngle= MELMEREN.XUtility.XMath.DegreeToRadian( value );
			}
		}
		internal Microsoft.DirectX.Vector3 _direction;
		[System.ComponentModel.TypeConverter( typeof( MELMEREN.XSpace.Design.Vector3Converter ) )]
		public Microsoft.DirectX.Vector3 Direction
		{
			get
			{
				return _direction;
			}
			set
			{
				lock( this.SyncRoot )
				{
					this._direction= value;
				}
			}
		}
		#endregion

		#region Protected internal methods
		[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Advanced )]
		protected override void RenderLight( Microsoft.DirectX.Direct3D.Light light )
		{
			base.RenderLight( light );
			light.Direction= XSpaceUtility.Vector3Rotate( _direction, this.WorldOrientation );
		}
		#endregion
	}
}
