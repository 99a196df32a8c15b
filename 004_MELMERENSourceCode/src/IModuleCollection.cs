/*
 * Read-only indexed view of modules, built on the non-generic ICollection.
 */
using System.Collections;

namespace MELMEREN.SourceCode {
	public interface IModuleCollection : ICollection {
		IModule this[int index] { get; }
	}
}
