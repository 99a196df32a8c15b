/*
 * Animation callback that receives the sprite, the current time and the time difference, all as
 * doubles.
 */
namespace MELMEREN.XSpace
{
	public delegate void XSpriteAnimateHandler(XSprite sender, double time, double timeDiff);
}
