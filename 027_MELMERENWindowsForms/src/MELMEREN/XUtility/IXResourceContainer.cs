using System;

namespace MELMEREN.XUtility
{
	/// <summary>
	/// A place that holds resources by name, such as a folder; a mesh's texture names are
	/// resolved in the container of the mesh.
	/// </summary>
	public interface IXResourceContainer
	{
		/// <summary>
		/// The location of the resource <paramref name="name"/> in this container.
		/// </summary>
		IXResourceLocation GetResourceLocation(string name);
	}
}
