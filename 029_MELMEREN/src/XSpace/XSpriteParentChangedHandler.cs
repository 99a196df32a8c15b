/*
 * Callback for a parent change, giving the sprite together with its old and new parent sprites.
 */
namespace MELMEREN.XSpace
{
	public delegate void XSpriteParentChangedHandler(XSprite sender, XSprite oldParent, XSprite newParent);
}
