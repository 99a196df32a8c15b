/*
 * Common base for sprite decorators. It tracks the one sprite a decorator is attached to, and
 * implements the decorator, material and primitive interfaces by taking the decorator's lock and
 * calling protected virtual or abstract members. Rendering starts in PutRenderable, which is
 * skipped while Visible is false and by default queues this decorator for its sprite. The queue
 * then calls Render and GetMaterial. Disposal removes the decorator from its sprite.
 */
using System;
using System.Diagnostics;
using MELMEREN.XUtility;

namespace MELMEREN.XSpace
{
	#region XSpriteDecoratorBase

	public abstract class XSpriteDecoratorBase : XDisposableObject, IXSpriteDecorator, ICloneable, IXRenderableMaterial, IXRenderablePrimitive
	{
		#region Construction and finalization

		protected XSpriteDecoratorBase(string name)
		{
			this.name = name;
		}

		#endregion Construction and finalization

		#region Attachment

		void IXSpriteDecorator.PutRenderable(XSprite sprite, XRenderQueue queue, XRenderContext context)
		{
			lock(SyncRoot)
			{
				// Hidden decorators put nothing in the queue, so overrides of PutRenderable never
				// see them.
				if(visible)
				{
					PutRenderable(sprite, queue, context);
				}
			}
		}

		protected virtual void PutRenderable(XSprite sprite, XRenderQueue queue, XRenderContext context)
		{
			// The decorator serves as both the material and the primitive for its own queue entry.
			queue.Add(this, sprite, this);
		}
		#endregion

		#region XSpace decorator

		XMaterial IXRenderableMaterial.GetMaterial()
		{
			XMaterial result;
			lock(SyncRoot)
			{
				result = GetMaterial();
			}
			return result;
		}

		void IXRenderablePrimitive.Render(XRenderContext context)
		{
			Render(context);
		}

		object IXRenderablePrimitive.RenderLock
		{
			get
			{
				return RenderLock;
			}
		}

		#endregion XSpace decorator

		#region Member Interface

		protected virtual object RenderLock
		{
			get { return this; }
		}
		
		/// <summary>
		/// Gets the name of this decorator.
		/// </summary>
		public virtual string Name
		{
			get
			{
				return name;
			}
		}

		public virtual bool Visible
		{
			get
			{
				return visible;
			}
			set
			{
				lock(SyncRoot)
				{
					visible = value;
				}
			}
		}

		protected virtual void OnAttached(XSprite sprite)
		{
			// Attaching to a different sprite first removes the decorator from the sprite it had.
			if(this.sprite != sprite)
				Remove();
			this.sprite = sprite;
		}

		protected virtual void OnDetached(XSprite sprite)
		{
			// A mismatch is only traced; the link is cleared anyway.
			if(this.sprite != sprite)
				Trace.WriteLine("XSpriteDecoratorBase.OnDetached: sprite does not match");
			this.sprite = null;
		}

		/// <summary>
		/// Removes this decorator from its sprite.
		/// </summary>
		public void Remove()
		{
			lock(SyncRoot)
			{
				if(sprite != null)
					sprite.RemoveDecorator(this);
			}
		}

		protected abstract XMaterial GetMaterial();

		protected abstract void Render(XRenderContext context);

		#endregion Member Interface

		#region Data members

		internal string name;
		internal XSprite sprite;
		
		#endregion Data members

		#region XDisposableObject Members

		protected override void Dispose(bool disposing)
		{
			try
			{
				base.Dispose (disposing);
			}
			finally
			{
				// Placed in finally so the decorator leaves its sprite even when the base disposal
				// throws.
				Remove();
			}
		}

		#endregion


		#region IXSpriteDecorator Members

		void IXSpriteDecorator.OnAttached(XSprite sprite)
		{
			lock(SyncRoot)
			{
				OnAttached(sprite);
			}
		}

		void IXSpriteDecorator.OnDetached(XSprite sprite)
		{
			lock(SyncRoot)
			{
				OnDetached(sprite);
			}
		}

		#endregion

		#region ICloneable Members

		public virtual object Clone()
		{
			lock(SyncRoot)
			{
				// Shallow copy: the name, sprite link and visibility are copied as they are.
				return this.MemberwiseClone();
			}
		}

		#endregion

		internal bool visible = true;
	}

	#endregion XSpriteDecoratorBase
}
