/*
 * Notification delegate carrying only the sprite whose local transformation changed.
 */
namespace MELMEREN.XSpace
{
	public delegate void XSpriteLocalTransformationChangedHandler(XSprite sender);
}
