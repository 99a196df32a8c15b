using System.Collections;

namespace MELMEREN.Baltie4.IconCode {
	/// <summary>
	///   Exposes the registered constant prototypes as an
	///   object that supports IEnumerable.</summary>
	public class ConstantPrototypeManagerEnumerable : IEnumerable {
		#region IEnumerable Members
		/// <summary>
		///   Returns an enumerator over the registered
		///   constant prototypes.</summary>
		public IEnumerator GetEnumerator() {
			// Each call returns a fresh enumerator over the static list.
			return ConstantPrototypeManager.GetEnumerator;
		}
		#endregion
	}
}
