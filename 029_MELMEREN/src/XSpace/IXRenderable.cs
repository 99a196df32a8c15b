namespace MELMEREN.XSpace
{
	/// <summary>
	/// Something a render queue can draw by itself: it gives its material, its transformation
	/// and its primitive.
	/// </summary>
	public interface IXRenderable : IXRenderableMaterial, IXRenderableTransform, IXRenderablePrimitive
	{
	}
}
