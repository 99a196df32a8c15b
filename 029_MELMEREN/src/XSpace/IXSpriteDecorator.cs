/*
 * Named sprite decorator, disposable and cloneable, that is told when it is attached or detached
 * and puts renderables into a render queue.
 */
using System;

namespace MELMEREN.XSpace
{
	public interface IXSpriteDecorator:
		IDisposable,
		ICloneable
	{
		string Name {get;}
		void PutRenderable(XSprite sprite, XRenderQueue queue, XRenderContext context);
		void OnAttached(XSprite sprite);
		void OnDetached(XSprite sprite);
	}
}
