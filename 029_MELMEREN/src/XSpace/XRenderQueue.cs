using System;
using System.Collections.Generic;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// What a frame draws, collected from the sprites of a world and drawn group by group (see
	/// <see cref="XRenderGroup"/>): cameras first, then lights, background, the scene, and text
	/// last. Within a transparent group the farthest item is drawn first.
	/// </summary>
	public class XRenderQueue
	{
		private const int GroupCount = (int)XRenderGroup.Max + 1;
		private readonly List<IXRenderable>[] groups = new List<IXRenderable>[GroupCount];
		/// <summary>Items made for material/transform/primitive triples, reused from frame to frame.</summary>
		private readonly List<XRenderableItem> itemPool = new List<XRenderableItem>();
		private int itemsUsed;

		/// <summary>Creates an empty queue.</summary>
		public XRenderQueue()
		{
			for (int i = 0; i < GroupCount; i++)
				groups[i] = new List<IXRenderable>();
		}

		/// <summary>Queues <paramref name="item"/> in <paramref name="group"/>.</summary>
		public void Add(IXRenderable item, XRenderGroup group)
		{
			if (item == null) throw new ArgumentNullException("item");
			if (group < XRenderGroup.Min || group > XRenderGroup.Max) throw new ArgumentOutOfRangeException("group");
			lock (groups) {
				groups[(int)group].Add(item);
			}
		}

		/// <summary>
		/// Queues <paramref name="item"/> in the main group, or the main transparent group when
		/// its material is transparent.
		/// </summary>
		public void Add(IXRenderable item)
		{
			if (item == null) throw new ArgumentNullException("item");
			XMaterial material = item.GetMaterial();
			Add(item, material != null && material.IsTransparent ? XRenderGroup.MainTransparent : XRenderGroup.Main);
		}

		/// <summary>
		/// Queues a primitive drawn with <paramref name="material"/> at <paramref name="transform"/>.
		/// </summary>
		public void Add(IXRenderableMaterial material, IXRenderableTransform transform, IXRenderablePrimitive primitive)
		{
			if (transform == null) throw new ArgumentNullException("transform");
			if (primitive == null) throw new ArgumentNullException("primitive");
			XRenderableItem item;
			lock (groups) {
				if (itemsUsed == itemPool.Count) itemPool.Add(new XRenderableItem());
				item = itemPool[itemsUsed++];
			}
			item.Material = material;
			item.Transform = transform;
			item.Primitive = primitive;
			Add(item);
		}

		/// <summary>
		/// Draws the queued items in group order and empties the queue.
		/// </summary>
		public void Render(XRenderContext context)
		{
			lock (groups) {
				XCameraCullMode cull = context.Camera != null ? context.Camera.CullMode : XCamera.DefaultCullMode;
				for (int g = 0; g < GroupCount; g++) {
					List<IXRenderable> group = groups[g];
					if (g >= (int)XRenderGroup.G1 + (int)XRenderGroup.TransparentOffset && g <= (int)XRenderGroup.G3 + (int)XRenderGroup.TransparentOffset && context.Camera != null) {
						XCamera camera = context.Camera;
						group.Sort(delegate(IXRenderable a, IXRenderable b) { return b.GetViewDepthSq(camera).CompareTo(a.GetViewDepthSq(camera)); });
					}
					foreach (IXRenderable item in group)
						RenderItem(context, item, cull);
				}
				Clear();
			}
		}

		private static void RenderItem(XRenderContext context, IXRenderable item, XCameraCullMode cull)
		{
			lock (item.RenderLock ?? item) {
				XMaterial material = item.GetMaterial();
				if (material != null) material.SetMaterial(context.Screen, cull);
				Device device = context.Device;
				if (device != null) device.RenderState.FillMode = item.GetDetailMode();
				for (int i = 0, n = item.GetTransformMatrixCount(); i < n; i++) {
					if (device != null) device.SetTransform(TransformType.World, item.GetTransformMatrix(context, i));
					item.Render(context);
				}
			}
		}

		private void Clear()
		{
			foreach (List<IXRenderable> group in groups) group.Clear();
			for (int i = 0; i < itemsUsed; i++) itemPool[i].Clear();
			itemsUsed = 0;
		}

		/// <summary>
		/// Forgets what was queued for <paramref name="screen"/>, whose device was reset and lost
		/// the resources the items referred to.
		/// </summary>
		public void RenderReset(XScreen screen)
		{
			lock (groups) {
				Clear();
				itemPool.Clear();
			}
		}
	}
}
