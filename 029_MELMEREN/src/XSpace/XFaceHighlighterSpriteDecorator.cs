/*
 * Draws one face of a face array as a highlight by wrapping a face primitive and passing
 * rendering, the render lock and the material through to it. Every constructor chains to the first
 * one, which stores the array and index, sets the material and copies that face's vertices into
 * the primitive. SetFace later points the primitive at another face or empties it. The default
 * material is built once and shared by all instances created without a material of their own.
 */
namespace MELMEREN.XSpace
{
	public class XFaceHighlighterSpriteDecorator : XSpriteDecoratorBase
	{
		#region Construction
		public XFaceHighlighterSpriteDecorator( string name, IXFaceArray faces, int faceIndex, XMaterial material ) : base( name )
		{
			this.faces= faces;
			this.faceIndex= faceIndex;
			this.Material= material;
			this.face.SetVertices( faces, faceIndex );
		}
		public XFaceHighlighterSpriteDecorator( IXFaceArray faces, int faceIndex, XMaterial material ) : this( DefaultName, faces, faceIndex, material )
		{
		}
		public XFaceHighlighterSpriteDecorator( IXFaceArray faces, int faceIndex ) : this( faces, faceIndex, DefaultMaterial )
		{
		}
		public XFaceHighlighterSpriteDecorator( string name, IXFaceArray faces, int faceIndex ) : this( name, faces, faceIndex, DefaultMaterial )
		{
		}
		public XFaceHighlighterSpriteDecorator( string name ) : this( name, null, 0 )
		{
		}
		#endregion

		#region Static members
		public static readonly string DefaultName= typeof( XFaceHighlighterSpriteDecorator ).FullName;

		private static XMaterial defaultMaterial;

		public static XMaterial DefaultMaterial
		{
			get
			{
				// Locking on the type means the shared material is built only once, even when
				// several threads ask for it at the same time.
				lock( typeof( XFaceHighlighterSpriteDecorator ) )
				{
					if( defaultMaterial == null )
					{
						defaultMaterial= new XMaterial( "<XFaceHighlighterSpriteDecorator default>" );
						// With no culling and no depth test, the face shows from either side and
						// through geometry in front of it. Black diffuse, ambient and specular
						// leave the emissive color as the only color, and it is added onto what is
						// already drawn.
						defaultMaterial.CullMode= XMaterialCullMode.None;
						defaultMaterial.DepthCheck= false;
						defaultMaterial.DiffuseColor= defaultMaterial.AmbientColor= defaultMaterial.SpecularColor= System.Drawing.Color.Black;
						defaultMaterial.EmissiveColor= System.Drawing.Color.Tomato;
						defaultMaterial.Blending= XBlending.Add;
					}
					return defaultMaterial;
				}
			}
		}
		#endregion

		#region Private fields
		internal IXFaceArray faces;
		internal int faceIndex;
		internal XFacePrimitive face= new XFacePrimitive();
		#endregion

		#region Public properties
		public XMaterial Material
		{
			get
			{
				return this.face.Material;
			}
			set
			{
				lock( this.SyncRoot )
					this.face.Material= value;
			}
		}
		public bool IsEmpty
		{
			get
			{
				return this.face.IsEmpty;
			}
			set
			{
				lock( this.SyncRoot )
					this.face.IsEmpty= value;
			}
		}
		#endregion

		#region Public methods
		public void SetFace( IXFaceArray faces, int faceIndex )
		{
			lock( this.SyncRoot )
			{
				// A null array marks the primitive empty instead of reading vertices, so the
				// highlight stops drawing until a face is set again.
				if( faces != null )
					this.face.SetVertices( faces, faceIndex );
				else
					this.IsEmpty= true;
			}
		}
		#endregion

		#region Overrides
		protected override void Dispose( bool disposing )
		{
			try
			{
				base.Dispose( disposing );
			}
			finally
			{
				// The face is released in finally so that it goes even if the base disposal
				// throws. Nulling it keeps a second dispose from reaching it.
				if( disposing && this.face != null )
				{
					this.face.Dispose();
					this.face= null;
				}
			}
		}
		protected override XMaterial GetMaterial()
		{
			return this.Material;
		}
		protected override void Render( XRenderContext context )
		{
			( (IXRenderablePrimitive)this.face ).Render( context );
		}
		protected override object RenderLock
		{
			get
			{
				return ( (IXRenderablePrimitive)this.face ).RenderLock;
			}
		}
		public override object Clone()
		{
			lock( this.SyncRoot )
			{
				XFaceHighlighterSpriteDecorator clone= (XFaceHighlighterSpriteDecorator)base.Clone();
				// The copy gets its own face primitive instead of sharing this one, so later
				// SetFace or Material calls on either decorator do not reach the other.
				clone.face= (XFacePrimitive)this.face.Clone();
				return clone;
			}
		}
		#endregion
	}
}
