using System;
using System.IO;

namespace MELMEREN.XUtility
{
	/// <summary>
	/// Where a resource such as a mesh, texture or model is loaded from. Locations serve as keys
	/// of the resource pools, so implementations compare equal when they name the same resource.
	/// </summary>
	public interface IXResourceLocation
	{
		/// <summary>
		/// The name of the resource in its container, such as a file name.
		/// </summary>
		string Name { get; }

		/// <summary>
		/// The full name of the resource, such as the full path of a file.
		/// </summary>
		string FullName { get; }

		/// <summary>
		/// True when the resource is there to be opened.
		/// </summary>
		bool Exists { get; }

		/// <summary>
		/// A new stream of the resource's content, or null when it cannot be opened. The caller
		/// closes it.
		/// </summary>
		Stream ResourceStream { get; }

		/// <summary>
		/// The container the resource is in.
		/// </summary>
		IXResourceContainer Container { get; }

		/// <summary>
		/// The location of the resource <paramref name="name"/> in the same container.
		/// </summary>
		IXResourceLocation GetSiblingResourceLocation(string name);
	}
}
