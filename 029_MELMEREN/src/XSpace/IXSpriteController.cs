/*
 * Contract for controlling a sprite: the controlled XSprite, flags from XSpriteControllerMode,
 * relative moves, yaw, pitch and roll turns whose Dgr variants take degrees, an orientation reset,
 * and a position and orientation that can be set.
 */
using Microsoft.DirectX;

namespace MELMEREN.XSpace
{
	public interface IXSpriteController
	{
		XSprite Sprite {get; set;}
		XSpriteControllerMode Mode {get; set;}

		void Move(float dx, float dy, float dz);
		void Move(Vector3 delta);

		void Yaw(float angleDelta);
		void YawDgr(float angleDeltaDgr);
		void Pitch(float angleDelta);
		void PitchDgr(float angleDeltaDgr);
		void Roll(float angleDelta);
		void RollDgr(float angleDeltaDgr);
		void ResetOrientation();

		Vector3 Position {get; set;}
		Quaternion Orientation {get; set;}
	}
}
