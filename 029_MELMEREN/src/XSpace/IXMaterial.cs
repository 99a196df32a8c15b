/*
 * Material contract with settable diffuse, ambient and specular colors, held as
 * System.Drawing.Color values.
 */
using System.Drawing;
namespace MELMEREN.XSpace
{
	public interface IXMaterial
	{
		Color DiffuseColor {get; set;}
		Color AmbientColor {get; set;}
		Color SpecularColor {get; set;}
	}
}
