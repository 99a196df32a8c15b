/*
 * Keeps a light whose rays all share one direction. The direction is stored relative to the sprite
 * and turned into world space only when the light is drawn. The parameterless constructor adds a
 * fixed default direction and grey and white colors on top of the base defaults.
 */
namespace MELMEREN.XSpace
{
	public class XDirectionalLight : XLight
	{
		#region Construction
		public XDirectionalLight( Microsoft.DirectX.Vector3 direction ) : base()
		{
			this.Direction= direction;
			light.Type= Microsoft.DirectX.Direct3D.LightType.Directional;
		}
		public XDirectionalLight() : this( new Microsoft.DirectX.Vector3( 0.46f, -0.41f, 0.79f ) )
		{
			this.DiffuseColor= System.Drawing.Color.FromArgb( 255, 200, 200, 200 );
			this.SpecularColor= System.Drawing.Color.White;
			this.AmbientColor= System.Drawing.Color.FromArgb( 255, 80, 80, 80 );
		}
		#endregion

		#region Public properties
		[System.ComponentModel.TypeConverter( typeof( MELMEREN.XSpace.Design.Vector3Converter ) )]
		public Microsoft.DirectX.Vector3 Direction
		{
			get
			{
				return direction;
			}
			set
			{
				lock( this.SyncRoot )
					direction= value;
			}
		}
		internal Microsoft.DirectX.Vector3 direction;
		#endregion

		#region Protected internal methods
		protected override void RenderLight( Microsoft.DirectX.Direct3D.Light light )
		{
			// Rotating the stored direction by the world orientation at draw time means that
			// turning the sprite or any parent turns the light with it.
			light.Direction= XSpaceUtility.Vector3Rotate( this.direction, this.WorldOrientation );
		}
		#endregion
	}
}
