/*
 * Primitive drawn by Render with an XRenderContext, which also exposes a RenderLock object for
 * callers to lock on.
 */
namespace MELMEREN.XSpace
{
	public interface IXRenderablePrimitive
	{
		void Render(XRenderContext context);
		object RenderLock{get;}
	}
}
