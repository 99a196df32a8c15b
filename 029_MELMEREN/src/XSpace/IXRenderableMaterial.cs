/*
 * Renderable element that supplies its XMaterial through GetMaterial.
 */
namespace MELMEREN.XSpace
{
	public interface IXRenderableMaterial
	{
		XMaterial GetMaterial();
	}
}
