/*
 * Specializes the sprite controller for a camera and exposes the controlled sprite typed as
 * XCamera.
 */
using System.Windows.Forms;
using System.ComponentModel;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using MELMEREN.XUtility;

namespace MELMEREN.XSpace
{
	[EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
	public class XCameraController: XSpriteController{

		public XCameraController(XCamera camera) : base(camera)
		{
		}

		public XCamera Camera {
			get {
				// The cast throws if a sprite that is not an XCamera was assigned through the base
				// Sprite property.
				return (XCamera)Sprite;
			}
			set {
				Sprite = value;
			}
		}
	}
}
