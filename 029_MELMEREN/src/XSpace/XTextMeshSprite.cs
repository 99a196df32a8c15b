using System;
using System.Drawing;

using MELMEREN.XUtility;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// Summary description for XTextMeshSprite.
	/// </summary>
	[Serializable]
	public class XTextMeshSprite : XMeshSprite
	{
		/// <summary>
		/// Creates and a new default XTextMeshSprite
		/// </summary>
		public XTextMeshSprite()
		{
		}


		/// <summary>
		/// Schedules itself for rendering
		/// </summary>
		/// <param name="queue">The queue to put the renderables in</param>
		/// <param name="context">The render context</param>
		protected override void PutRenderable( XRenderQueue queue, XRenderContext context )
		{
			// Empty or whitespace text only has the placeholder mesh, so nothing is queued for
			// drawing.
			if ( Text == null || Text.Trim().Length  == 0 ) // looking for empty text
			{
				return; 
			}
			base.PutRenderable (queue, context);
		}

		/// <summary>
		/// Creates and initializes a new instance of XTextMeshSprite
		/// </summary>
		/// <param name="mesh">The text mesh of the sprite</param>
		public XTextMeshSprite( XTextMesh mesh)
			: base( mesh )
		{
		}
		/// <summary>
		/// Whether the bounding is empty
		/// </summary>
		internal override bool cdIsBoundingEmpty
		{
			get
			{
				// A zero scale on any axis collapses the bounds, so they count as empty.
				if (Scale.X == 0f || Scale.Y == 0f || Scale.Z == 0f)
				{
					return true;
				}
				// Unlike PutRenderable, this does not trim, so whitespace-only text still has
				// bounds.
				return ( Text == null || Text.Length == 0 ) ;
			}
		}

		/// <summary>
		/// Mesh
		/// </summary>
		public new XTextMesh Mesh
		{
			get
			{
				return ( XTextMesh ) base.Mesh; 
			}
			set
			{
				base.Mesh = value; 
			}
		}
		/// <summary>
		/// Text
		/// </summary>
		public override string Text
		{
			get
			{
				lock ( SyncRoot )
				{
					// These properties forward to the text mesh; setting them rebuilds that mesh.
					return Mesh.Text; 
				}
			}
			set
			{
				lock ( SyncRoot )
				{
					Mesh.Text = value;
				}
			}
		}
		/// <summary>
		/// Extrusion of the mesh
		/// </summary>
		public float Extrusion
		{
			get
			{
				lock ( SyncRoot )
				{
					return Mesh.Extrusion; 
				}
			}
			set
			{
				lock ( SyncRoot )
				{
					Mesh.Extrusion = value; 
				}
			}
		}
		/// <summary>
		/// Deviation of the mesh
		/// </summary>
		public float Deviation
		{
			get
			{
				lock ( SyncRoot )
				{
					return Mesh.Deviation;
				}
			}
			set
			{
				lock ( SyncRoot )
				{
					Mesh.Deviation = value;
				}
			}
		}
		/// <summary>
		/// Text's font
		/// </summary>
		public Font Font
		{
			get
			{
				lock ( SyncRoot )
				{
					return Mesh.Font;
				}
			}
			set
			{
				lock ( SyncRoot )
				{
					Mesh.Font = value; 
				}
			}
		}
	}
}
