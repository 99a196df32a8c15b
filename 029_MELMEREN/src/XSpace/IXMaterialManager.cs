/*
 * Material registry contract: add materials, find one by name, generate the next free name, and
 * hold defaults for filtering, cull mode, material and mipmaps.
 */
namespace MELMEREN.XSpace
{
	public interface IXMaterialManager
  {
		void AddMaterial(XMaterial material);
    XMaterial FindMaterial(string name);
		string GenerateNextMaterialName();
		XTextureFiltering DefaultTextureFiltering {get; set;}
		XMaterialCullMode DefaultCullMode {get; set;}
		XMaterial DefaultMaterial {get; set;}
		bool AutoGenerateMipMap {get; set;}
  }
}
