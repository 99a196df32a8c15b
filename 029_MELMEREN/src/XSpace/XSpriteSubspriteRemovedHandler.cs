/*
 * Callback giving the parent sprite and the subsprite that was removed from it.
 */
namespace MELMEREN.XSpace
{
	public delegate void XSpriteSubspriteRemovedHandler(XSprite sender, XSprite removedSprite);
}
