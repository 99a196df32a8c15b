using System;
using System.Security;
using System.Windows.Forms;
using System.Threading;
using System.ComponentModel;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using MELMEREN.XUtility;

namespace MELMEREN.XSpace {
	/// <summary>
	/// A framework skybox.
	/// </summary>
	public class XSkyBox : XSprite, IXRenderable, IXRenderableMaterial, IXRenderableTransform, IXRenderablePrimitive {
		// ---- Static Data ----
		/// <summary>
		/// The Box Sprite cube vertices.
		/// </summary>
		private static readonly CustomVertex.PositionTextured[] skyboxVertices = new CustomVertex.PositionTextured[] {
			new CustomVertex.PositionTextured(  1.0f, -1.0f,  1.0f, 0, 1 ), // Right 
			new CustomVertex.PositionTextured(  1.0f,  1.0f,  1.0f, 0, 0 ), 
			new CustomVertex.PositionTextured(  1.0f, -1.0f, -1.0f, 1, 1 ), 
			new CustomVertex.PositionTextured(  1.0f,  1.0f, -1.0f, 1, 0 ), 

			new CustomVertex.PositionTextured( -1.0f, -1.0f, -1.0f, 0, 1 ), // Front 
			new CustomVertex.PositionTextured( -1.0f,  1.0f, -1.0f, 0, 0 ), 
			new CustomVertex.PositionTextured( -1.0f, -1.0f,  1.0f, 1, 1 ), 
			new CustomVertex.PositionTextured( -1.0f,  1.0f,  1.0f, 1, 0 ), 
			
			new CustomVertex.PositionTextured( -1.0f,  1.0f,  1.0f, 0, 1 ), // Up 
			new CustomVertex.PositionTextured( -1.0f,  1.0f, -1.0f, 0, 0 ), 
			new CustomVertex.PositionTextured(  1.0f,  1.0f,  1.0f, 1, 1 ), 
			new CustomVertex.PositionTextured(  1.0f,  1.0f, -1.0f, 1, 0 ), 

			new CustomVertex.PositionTextured( -1.0f, -1.0f, -1.0f, 0, 1 ), // Down 
			new CustomVertex.PositionTextured( -1.0f, -1.0f,  1.0f, 0, 0 ), 
			new CustomVertex.PositionTextured(  1.0f, -1.0f, -1.0f, 1, 1 ), 
			new CustomVertex.PositionTextured(  1.0f, -1.0f,  1.0f, 1, 0 ), 

			new CustomVertex.PositionTextured( -1.0f, -1.0f,  1.0f, 0, 1 ), // Left 
			new CustomVertex.PositionTextured( -1.0f,  1.0f,  1.0f, 0, 0 ), 
			new CustomVertex.PositionTextured(  1.0f, -1.0f,  1.0f, 1, 1 ), 
			new CustomVertex.PositionTextured(  1.0f,  1.0f,  1.0f, 1, 0 ), 

			new CustomVertex.PositionTextured(  1.0f, -1.0f, -1.0f, 0, 1 ), // Back 
			new CustomVertex.PositionTextured(  1.0f,  1.0f, -1.0f, 0, 0 ), 
			new CustomVertex.PositionTextured( -1.0f, -1.0f, -1.0f, 1, 1 ), 
			new CustomVertex.PositionTextured( -1.0f,  1.0f, -1.0f, 1, 0 )
		};

		/// <summary>
		/// The default box textures.
		/// </summary>
		private static XBoxTextures defaultBoxTextures = null;

	
		/// <summary>
		/// Gets the default textures.
		/// </summary>
		/// <value>The default textures.</value>
		public static XBoxTextures DefaultBoxTextures {
			get {	
				lock( typeof( XSkyBox )) {
					// A disposed default texture set (checked through its Right face) is rebuilt,
					// so a lost or reset device does not leave skyboxes with dead textures.
					if( defaultBoxTextures == null || defaultBoxTextures[XBoxTexture.Right].Disposed)
						defaultBoxTextures = new XBoxTextures( typeof( XSkyBox ), "RENSANIA.Images.SkyBox.jpg" );
					return defaultBoxTextures;
				}
			}
		}

		/// <summary>
		/// The default box skybox material
		/// </summary>
		private static XMaterial defaultMaterial = null;

		/// <summary>
		/// Gets the default box skybox material.
		/// </summary>
		/// <value>The default sky box material.</value>
		public static XMaterial DefaultMaterial {
			get {	
				lock( typeof( XSkyBox )) {
					// The shared default material is built once; each skybox clones it, so changes
					// to one skybox's material never reach the defaults.
					if( defaultMaterial == null) {
						defaultMaterial = new XMaterial( "<XSkyBox default>" );
						defaultMaterial.Lighting = false;
						// Depth test and depth writes are off so the box, drawn in the background
						// group, never hides the scene drawn after it, whatever its real size.
						defaultMaterial.DepthCheck = false;
						defaultMaterial.DepthWrite = false;
						defaultMaterial.Blending = XBlending.None;
						defaultMaterial.TextureFiltering = XTextureFiltering.Anisotropic;
						// The layer holds no texture of its own; the six face textures are bound
						// per face when rendering.
						XTextureLayer layer = new XTextureLayer( null );
						layer.Operation = XTextureLayerOperation.ColorReplace;
						defaultMaterial.AddLayer( layer );
					}
					return defaultMaterial;
				}
			}
		}

		// ---- Data ----
		/// <summary>
		/// The vertex buffer.
		/// </summary>
		private VertexBuffer vertexBuffer = null;

		/// <summary>
		/// The box scale (internal)
		/// </summary>
		internal float boxScale = 1.0f;

		/// <summary>
		/// The skybox material.
		/// </summary>
		internal XMaterial material = null;

		/// <summary>
		/// The skybox textures.
		/// </summary>
		internal XBoxTextures textures = null;

		// ---- Construction ----
		/// <summary>
		/// Creates a sky box.
		/// </summary>
		public XSkyBox( XBoxTextures textures) : base() {
			// consistency checks
			if( textures == null) throw new ArgumentNullException( "textures");

			// Initialize properties
			Textures = textures;

			// Initalize misc data
			material = DefaultMaterial.Clone();

			// Configure sprite attributes
			Attributes[typeof( XSkyBox)] = typeof( XSkyBox);
		}

		/// <summary>
		/// Creates a sky box
		/// </summary>
		/// <remarks>Uses the default textures, see <see cref="DefaultBoxTextures"/></remarks>
		public XSkyBox() : this( DefaultBoxTextures) {}

		/// <summary>
		/// Creates a sky box
		/// </summary>
		/// <param name="textureBaseFileName">Name of the textures base file.</param>
		public XSkyBox( string textureBaseFileName) : this( new XBoxTextures( textureBaseFileName) ) {}

		/// <summary>
		/// Creates a sky box
		/// </summary>
		/// <param name="manifestType">Type of the manifest.</param>
		/// <param name="textureBaseName">Name of the texture base.</param>
		public XSkyBox( Type manifestType, string textureBaseName) : this( new XBoxTextures( manifestType, textureBaseName)) {}

	
		// ---- Methods ----
		/// <summary>
		/// Finds the first skybox sprite in a chain.
		/// </summary>
		/// <param name="sprite">The top sprite.</param>
		/// <returns>The skybox sprite or <c>null</c></returns>
		public static XSkyBox FindSkyBox( XSprite sprite) {
			// Consistency Checks
			if( sprite == null) throw new ArgumentNullException( "sprite");

			// Find and return
			return( XSkyBox)sprite.FindSprite( typeof( XSkyBox), typeof( XSkyBox));
		}
	
		/// <summary>
		/// Puts the renderable to the queue. 
		/// </summary>
		/// <param name="queue">The queue.</param>
		/// <param name="context">The context.</param>
		[EditorBrowsable( EditorBrowsableState.Advanced)]
		protected override void PutRenderable( XRenderQueue queue, XRenderContext context) {
			// Enable texture layer
			material.layers[0].IsTextureLayerDisabled = false;

			// Put to queue
			queue.Add( this, XRenderGroup.Background );
		}


		/// <summary>
		/// Updates the box vertices from the textures dimensions.
		/// </summary>
		[EditorBrowsable( EditorBrowsableState.Advanced)]
		protected void UpdateBox() {
			//  Lock
			lock( vertexBuffer) {
				//  Copy vertex arrays
				CustomVertex.PositionTextured[] pv = (CustomVertex.PositionTextured[])vertexBuffer.Lock( 0, 0);
				// The buffer is always refilled from the unscaled unit cube, so patching and
				// scaling are applied once per update and never pile up across calls.
				int count = skyboxVertices.Length;
				try {
					// Copy vertices
					Array.Copy( skyboxVertices, 0, pv, 0, count);

					// Patch vertices with texel centers
					float u = 0.5f / textures.Width;
					// Half a texel in each direction pulls every edge coordinate onto a texel
					// center, so with linear or anisotropic filtering the face borders don't
					// sample the neighbour edge and show seams. Example: a 512-wide texture gives
					// u = 0.5/512 ≈ 0.00098, so 0 becomes 0.00098 and 1 becomes 0.99902.
					float v = 0.5f / textures.Height;
					for( int i=0;i<count;i++) {
						// Patch to texel centers
						if( pv[i].Tu == 0.0f) pv[i].Tu += u; else  pv[i].Tu -= u;
						// Coordinates are exactly 0 or 1 in the static table, so the test only
						// separates the two edges; it relies on the copy from skyboxVertices made
						// just above, never on vertices patched before.
						if( pv[i].Tv == 0.0f) pv[i].Tv += v; else  pv[i].Tv -= v;

						// Scale according to absolute box scaling
						pv[i].X *= boxScale;
						// Corners sit at ±1, so a scale of s puts each face s units from the
						// center; e.g. s = 500 gives a cube 1000 units across.
						pv[i].Y *= boxScale;
						pv[i].Z *= boxScale;
					}
				}
				finally {
					// Unlock
					vertexBuffer.Unlock();
				}
			}
		}

		
		/// <summary>
		/// Sets the box scaling.
		/// </summary>
		/// <param name="absScale">The absolute scale.</param>
		/// <remarks>Called prior to rendering in order to scale the box viewport on-the-fly</remarks>
		[EditorBrowsable( EditorBrowsableState.Advanced)]
		protected void RescaleBox( float absScale) {
			// Unchanged? Skip
			if( absScale == boxScale) return;
			// The box is rebuilt only when the scale actually changes; the exact float compare
			// skips the vertex buffer lock on every frame with an unchanged camera.
			boxScale = absScale;

			// Scale box
			UpdateBox();
		}


		/// <summary>
		/// Gets or sets the skybox textures
		/// </summary>
		/// <value>The textures.</value>
		public XBoxTextures Textures {
			get {	return textures; }
			set { 
				// States check
				if( value == null) throw new ArgumentNullException( "value");
				// Textures and the vertex buffer change together under the sprite lock, which is
				// also the render lock, so rendering never sees a half-updated box.
				lock( SyncRoot) {
					// Store properties
					textures = value;
			
					// Create vertex buffer
					int count = skyboxVertices.Length;
					// The buffer is created once and reused when the textures change; only its
					// contents are refreshed by UpdateBox below.
					if( vertexBuffer == null) {
						// Check device
						XScreen screen = XSpace.DefaultScreen;
						// Creating a vertex buffer needs a prepared device, so a skybox cannot be
						// built before the default screen is ready.
						screen.CheckDevicePrepared();

						// Create vertex buffer
						this.vertexBuffer = XSpace.CreateVertexBuffer( screen, typeof( CustomVertex.PositionTextured),  count, CustomVertex.PositionTextured.Format, Pool.Managed);
					}

					// Copy to buffer
					UpdateBox();
				}
			}
		}
	
		/// <summary>
		/// Gets or sets the texture filtering of the skybox material.
		/// </summary>
		/// <value>The texture filtering.</value>
		public XTextureFiltering TextureFiltering {
			get {	return material.TextureFiltering; }
			// Only the per-instance clone is changed; the default material keeps its filtering.
			set { lock( SyncRoot) material.TextureFiltering = value; }
		}


		#region Implemented Interfaces and Their Methods
		// ---- IXRenderableMaterial ----
		/// <summary>
		/// Gets the renderable material.
		/// </summary>
		/// <returns>The XMaterial.</returns>
		XMaterial IXRenderableMaterial.GetMaterial() { return material;}

		/// <summary>
		/// Calls <see cref="XSprite.AutoAnimate"/> and automatically calls the animator of the skybox material.
		/// </summary>
		/// <seealso cref="XSprite.AutoAnimate"/>
		[EditorBrowsable( EditorBrowsableState.Advanced)]
		protected override void AutoAnimate( double time, double timeDiff) {
			// Do XSprite sub object animation
			base.AutoAnimate( time, timeDiff);

			// Animate material
			if( material != null) material.OnAutoAnimate( time, timeDiff);
		}
	

		// ---- IXRenderablePrimitive ----
		/// <summary>
		/// Renders the sprite.
		/// </summary>
		/// <param name="context">The context.</param>
		void IXRenderablePrimitive.Render( XRenderContext context) {
			// Rescale box
			RescaleBox( context.Camera.ZFarPlane / 2.0f);

			// Lock
			lock( this.vertexBuffer) {
				// Access device and cache
				Device device = context.Device;
				// The texture is set through the device state cache so the cached state stays in
				// step with the device.
				XScreen.DeviceStateCache cache = context.Screen.DeviceState;

				// Restore non-shader pipeline
				if( device.VertexShader != null) 
					device.VertexShader = null;
				// Vertex shader and format are only assigned when they differ, which avoids
				// redundant device state changes.
				if( device.VertexFormat != CustomVertex.PositionTextured.Format)
					device.VertexFormat = CustomVertex.PositionTextured.Format;
	
				// Set vertex source
				device.SetStreamSource( 0, vertexBuffer, 0);

				// Setup texture
				if( material != null)
					material.Layers[0].SetRenderTexture( context.Screen, 0, context.Caps);

				// Set faces
				for( int face=0;face<6;face++) {
					// Fetch primary texture
					Texture texture = textures[(XBoxTexture)face];
					// A face with no texture is skipped, so its statistics are not counted and it
					// is not drawn.
					if( texture == null) continue;
					lock( texture) {

						// Change texture
						cache.SetTexture( device, 0, texture);
												
						// Stats hook
						const int faceCount=2, vertexCount=4;
						context.NumberOfRenderedFaces += faceCount;
						context.NumberOfRenderedVertices += vertexCount;
		
						// Draw primitive
						try {
							// Each face uses 4 consecutive vertices as a 2-triangle strip, so face
							// n starts at vertex 4n; the face order in the table must match the
							// XBoxTexture index order.
							device.DrawPrimitives( PrimitiveType.TriangleStrip, face*vertexCount, faceCount);
						}
						catch( Exception exception) {
							// The failure is reported to the screen and then rethrown, so callers
							// still see the exception.
							context.Screen.ReportDrawPrimitivesFailed( exception, 1);
							throw;
						}
					}
				}
		
				// Stats hook
				cache.LastTextureCount = 6;
			}
		}


		/// <summary>
		/// Gets the render lock.
		/// </summary>
		object IXRenderablePrimitive.RenderLock { get { return SyncRoot; } }


		// ---- IXRenderableTransform ----
		/// <summary>
		/// Gets the view depth squared, i.e., the squared depth (distance in z direction) of the primitive from the camera (always 0).
		/// </summary>
		/// <param name="camera">The camera.</param>
		/// <returns>The view depth squared.</returns>
		float IXRenderableTransform.GetViewDepthSq( XCamera camera) { return 0.0f; }
		
		
		/// <summary>
		/// Gets the number of current transformation matrices.
		/// </summary>
		/// <returns>One.(1)</returns>
		int IXRenderableTransform.GetTransformMatrixCount() { return 1; }


		/// <summary>
		/// Gets the current transformation matrix.
		/// </summary>
		/// <param name="context">Current render context.</param>
		/// <param name="index">Transform index</param>
		/// <returns>the current transform</returns>
		Matrix IXRenderableTransform.GetTransformMatrix( XRenderContext context, int index) {
			// Load current transform as modelview matrix
			Matrix view = this.WorldTransformation;

			// Get camera position
			XSpaceUtility.MatrixCopyTranslation( context.Camera.WorldTransformation, ref view);

			// Done
			return view;
		}
		#endregion
	}
}
