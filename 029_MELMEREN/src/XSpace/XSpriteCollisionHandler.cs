/*
 * Collision callback that receives the sprite, the sprite it collided with, the time and the
 * XCollisionInfo details.
 */
namespace MELMEREN.XSpace
{
	public delegate void XSpriteCollisionHandler(XSprite sender, XSprite collision, double time, XCollisionInfo collisionInfo);
}
