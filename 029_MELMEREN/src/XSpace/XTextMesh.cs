using System;
using System.Drawing;
using System.Diagnostics;
using System.ComponentModel;
using System.Globalization;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Font = System.Drawing.Font;

using MELMEREN;
using MELMEREN.XUtility;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// Summary description for TextMesh.
	/// </summary>
	[Serializable]
	public class XTextMesh : XMaterialMesh
	{
		/// <summary>
		/// The font scale factor
		/// </summary>
		private static float fontScaleFactor = 10;
		/// <summary>
		/// Returns the font scale factor
		/// </summary>
		[DefaultValue( (float)10 )]
		public static float FontScaleFactor
		{
			get
			{
				// The font height is divided by this value to get the size in world units. With
				// the default of 10, a font 20 pixels high gives a text height of 2.
				return fontScaleFactor;
			}
			set
			{
				if (value <= 0)
				{
					throw new ArgumentOutOfRangeException("value", value, string.Empty );
				}
				fontScaleFactor = value;
			}
		}
		/// <summary>
		/// Text of the mesh
		/// </summary>
		private string text;
		/// <summary>
		/// Gets the text heght for the specified font
		/// </summary>
		/// <param name="font">The font to get the height for</param>
		/// <returns>The scaled height of the font</returns>
		public static float GetTextHeight( Font font )
		{
			if (font == null)
			{
				throw new ArgumentNullException("font");
			}
			// This uses the same scale as RescaleMesh, so the value matches the height of the
			// built mesh.
			return font.GetHeight() / FontScaleFactor;
		}
		/// <summary>
		/// Deviation of the mesh
		/// </summary>
		private float deviation;
		/// <summary>
		/// Extrustion of the mesh
		/// </summary>
		private float extrusion;
		/// <summary>
		/// Text deviation
		/// </summary>
		public float Deviation
		{
			get
			{
				return deviation; 
			}
			set
			{
				// Every setter checks, assigns and rebuilds under SyncRoot, so the mesh never
				// mixes old and new parameters.
				lock ( SyncRoot )
				{
					// The mesh is rebuilt only when the value actually changes, because rebuilding
					// is costly.
					if ( value != deviation )
					{
						if ( value <= 0 )
						{
							throw new ArgumentOutOfRangeException( 
								"value", 
								value, 
								RENSANIA.AssemblyResources.GetString( CultureInfo.CurrentUICulture, "Common.PositiveValueError" )
								);
						}
						deviation = value;
						RecreateMesh();
					}
				}
			}
		}
		/// <summary>
		/// Text extrusion
		/// </summary>
		public float Extrusion
		{
			get
			{
				return extrusion; 
			}
			set
			{
				lock ( SyncRoot )
				{
					if ( value != extrusion )
					{
						if ( value <= 0 )
						{
							throw new ArgumentOutOfRangeException( 
								"value", 
								value, 
								RENSANIA.AssemblyResources.GetString( CultureInfo.CurrentUICulture, "Common.PositiveValueError" )
								);
						}
						extrusion = value;
						RecreateMesh();
					}
				}
			}
		}
		/// <summary>
		/// Font
		/// </summary>
		private Font font;


		/// <summary>
		/// Font
		/// </summary>
		public Font Font
		{
			get
			{
				return font; 
			}
			set
			{
				lock ( SyncRoot )
				{
					if ( value != font )
					{
						if ( value == null )
						{
							throw new ArgumentNullException( "value" );
						}
						font = value;
						RecreateMesh();
					}
				}
			}
		}

		/// <summary>
		/// Text
		/// </summary>
		public string Text
		{
			get
			{
				return text; 
			}
			set
			{
				lock ( SyncRoot )
				{
					if ( value != text )
					{
						if ( value == null )
						{
							// A null text is stored as empty, so the getter never returns null
							// once a value has been set.
							value = string.Empty;
						}
						text = value;
						// direct x cannot handle 0 text
						text = text.Replace("\0", string.Empty );
						RecreateMesh();
					}
				}
			}
		}
		/// <summary>
		/// Creates the mesh for the text
		/// </summary>
		/// <param name="screen">The screen whose device creates the mesh</param>
		/// <param name="font">The font for the text</param>
		/// <param name="text">The text of the mesh</param>
		/// <param name="deviation">The deviation (0 = more vertices)</param>
		/// <param name="extrusion">The extrusion level of the text</param>
		private static Mesh CreateMesh( XScreen screen, Font font, string text, 
			float deviation, float extrusion )
		{
			if ( extrusion <= 0 )
			{
				throw new ArgumentOutOfRangeException( 
					"extrusion", 
					extrusion, 
					RENSANIA.AssemblyResources.GetString( CultureInfo.CurrentUICulture, "Common.PositiveValueError" )
					);
			}
			if ( deviation <= 0 )
			{
				throw new ArgumentOutOfRangeException( 
					"deviation", 
					deviation, 
					RENSANIA.AssemblyResources.GetString( CultureInfo.CurrentUICulture, "Common.PositiveValueError" )
					);
			}
			if (screen == null)
			{
				throw new ArgumentNullException("screen");
			}
			screen.CheckDevicePrepared();
			// direct x cannot handle 0 text
			Device device = screen.Device;
			if ( text != null )
			{
				text = text.Replace("\0", string.Empty );
				// Text that is empty or only whitespace gives a small placeholder mesh instead of
				// a call to TextFromFont.
				if ( text.Trim().Length != 0 )
				{ 
					try
					{
						return RescaleMesh( font, 
							Mesh.TextFromFont( device, font, text, deviation, extrusion ) );
					}
					catch (Exception e)
					{
						// The failure is logged with its inputs and then rethrown, so the caller
						// still sees the exception.
						ErrorReportingLogger.ReportNonfatalException(e);
						Trace.WriteLine( "Cannot create text mesh" );
						Trace.Indent();
						Trace.WriteLine( string.Format("Font = {0}", font.ToString() ));
						Trace.WriteLine( string.Format("Text = {0}", text ));
						Trace.WriteLine( string.Format("Deviation = {0}", deviation ));
						Trace.WriteLine( string.Format("Extrusion = {0}", extrusion));
						Trace.Unindent();
						throw ;
					}
				}
			}
			// This placeholder has 1 face and 3 vertices with no data written. The sprite skips
			// drawing it because the text is empty.
			return new Mesh( 1, 3,
				screen.MeshCreationFlags,
				VertexFormats.Position | VertexFormats.Normal, 
				device );
		}
		/// <summary>
		/// Creates a new instance of XTextMesh
		/// </summary>
		/// <param name="font">The font for the text</param>
		/// <param name="text">The text of the mesh</param>
		/// <param name="deviation">The deviation (0 = more vertices)</param>
		/// <param name="extrusion">The extrusion level of the text</param>
		public XTextMesh( Font font, string text, 
			float deviation, float extrusion )
			: base( CreateMesh( XSpace.DefaultScreen, font, text, deviation, extrusion ) )
		{
			// Fields are set after the base constructor has already built the mesh from the raw
			// arguments.
			this.font = font;
			if ( text == null ) text = string.Empty;
			this.text = text.Replace("\0", string.Empty );
			this.deviation = deviation; 
			this.extrusion = extrusion;
			UsingProgressiveMesh = true;
		}
		/// <summary>
		/// Creates a new instance of XTextMesh
		/// </summary>
		/// <param name="font">The font for the text</param>
		/// <param name="text">The text of the mesh</param>
		/// <param name="deviation">The deviation (0 = more vertices)</param>
		/// <param name="extrusion">The extrusion level of the text</param>
		/// <param name="material">The material of the mesh</param>
		public XTextMesh( Font font, string text, float deviation, float extrusion, 
			XMaterial material )
			: base( CreateMesh( XSpace.DefaultScreen, font, text, deviation, extrusion ), material, 1 )
		{
			this.font = font;
			if ( text == null ) text = string.Empty;
			this.text = text.Replace("\0", string.Empty );
			this.deviation = deviation; 
			this.extrusion = extrusion;
			UsingProgressiveMesh = true;
		}
		/// <summary>
		/// Rescales a mesh to screen resultion
		/// </summary>
		/// <param name="font">The font the mesh was created with</param>
		/// <param name="mesh">The mesh to rescale</param>
		/// <returns>The rescaled mesh</returns>
		private static Mesh RescaleMesh( Font font, Mesh mesh )
		{
			if (font == null)
			{
				throw new ArgumentNullException("font");
			}
			if (mesh == null)
			{
				throw new ArgumentNullException("mesh");
			}
			// TextFromFont output is scaled uniformly by fontHeight / FontScaleFactor.
			float scale = font.GetHeight() / FontScaleFactor;
			Matrix matrix = Matrix.Scaling( scale, scale, scale ) ;
			XSpaceUtility.VertexBufferTransformPosition( mesh.VertexBuffer, 0 , 
				mesh.NumberVertices,
				mesh.VertexFormat, 
				matrix );
			return mesh;
		}

		/// <summary>
		/// Clones this instance of a mesh
		/// </summary>
		/// <returns>The cloned mesh</returns>
		public override XMaterialMesh Clone()
		{
			// The text parameters are copied, so later setters on the clone rebuild with the same
			// values.
			XTextMesh result = (XTextMesh) base.Clone();
			result.deviation = deviation;
			result.font = font; 
			result.extrusion = extrusion;
			result.text = text;
			return result;
		}
		/// <summary>
		/// Recreates the mesh after a change
		/// </summary>
		private void RecreateMesh()
		{
			lock ( SyncRoot )
			{
				// The old mesh is disposed under its own lock before being replaced, so anything
				// locking on it cannot use it half-disposed.
				XSpace.DefaultScreen.CheckDevicePrepared();
				Mesh newMesh = CreateMesh( XSpace.DefaultScreen, font, text, deviation, extrusion );
				if ( Mesh != null && !Mesh.Disposed )
				{
					lock ( Mesh )
					{
						Mesh.Dispose();
					}
				}
				SetMesh( newMesh );
			}
		}
		/// <summary>
		/// Gets the default texture mapping algorithm
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected override IXTextureMappingAlgorithm DefaultTextureMappingAlgorithm
		{
			get
			{
				return XTextureMapping.BillboardAlgorithm;
			}
		}

	}
}
