/*
 * Callback giving the parent sprite and the subsprite that was just inserted into it.
 */
namespace MELMEREN.XSpace
{
	public delegate void XSpriteSubspriteInsertedHandler(XSprite sender, XSprite insertedSprite);
}
