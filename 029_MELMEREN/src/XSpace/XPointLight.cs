/*
 * Models a light that radiates from a point, placed at the sprite's world position when drawn. Its
 * range and three attenuation factors live in the Light record, and the setters clamp negative
 * values to zero.
 */
namespace MELMEREN.XSpace
{
	public class XPointLight : XLight
	{
		#region Construction
		public XPointLight() : base()
		{
			this.Range= 1000f;
			this.Attenuation0= 0f;
			this.Attenuation1= 1f;
			this.Attenuation2= 0f;
			this.light.Type= Microsoft.DirectX.Direct3D.LightType.Point;
		}
		#endregion

		#region Public properties
		public float Range
		{
			get
			{
				return light.Range;
			}
			set
			{
				lock( this.SyncRoot )
				{
					if( value < 0f )
						value = 0f;
					if( value > 1e19f )
						value= 1.8e19f;
					light.Range= value;
				}
			}
		}
		public float Attenuation0
		{
			get
			{
				return light.Attenuation0;
			}
			set
			{
				lock( this.SyncRoot )
				{
					if( value < 0f )
						value = 0f;
					light.Attenuation0= value;
				}
			}
		}
		public float Attenuation1
		{
			get
			{
				return light.Attenuation1;
			}
			set
			{
				lock( this.SyncRoot )
				{
					if( value < 0f )
						value = 0f;
					light.Attenuation1= value;
				}
			}
		}
		public float Attenuation2
		{
			get
			{
				return light.Attenuation2;
			}
			set
			{
				lock( this.SyncRoot )
				{
					if( value < 0f )
						value = 0f;
					light.Attenuation2= value;
				}
			}
		}
		#endregion

		#region Protected internal methods
		protected override void RenderLight( Microsoft.DirectX.Direct3D.Light light )
		{
			light.Position= this.WorldPosition;
			// If all three attenuation factors are zero, or the constant factor and the range are
			// both zero, Attenuation0 is raised to 0.001 both on this light and on the device
			// copy. The change persists, so later reads of Attenuation0 return 0.001.
			if( this.Attenuation0 == 0f && this.Attenuation1 == 0f && this.Attenuation2 == 0f )
			{
				this.Attenuation0= 0.001f;
				light.Attenuation0= this.Attenuation0;
			}
			if( this.Attenuation0 == 0f && this.Range == 0f )
			{
				this.Attenuation0= 0.001f;
				light.Attenuation0= this.Attenuation0;
			}
		}
		#endregion
	}
}
