/*
 * Presents a single object resolution as a name resolution, so one set of resolved objects can be
 * used where a per-name result is expected. The wrapped resolution sits in a one-element array and
 * every member reads index 0. Type parameter count and generics are judged only from the wrapped
 * resolution's representative item.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace MELMEREN.CodeCompletion
{
	/// <summary>
	/// Represents a code completion name resolution for one code completion object.
	/// This Resolution is for instance build up by a standalone extension method invoke expression.
	/// </summary>
	public sealed class ObjectCodeCompletionNameResolution : ICodeCompletionNameResolution
	{
		private readonly ICodeCompletionObjectResolution[] objectResolution;
		
		public ObjectCodeCompletionNameResolution(ICodeCompletionObjectResolution objectResolution)
		{
			if (objectResolution == null) {
				throw new ArgumentNullException("objectResolution");
			}
			this.objectResolution = new ICodeCompletionObjectResolution[] {objectResolution};
		}
		
		public int Count {
			get {
				// Counts object resolutions, not items, so the result is only ever 0 or 1.
				return objectResolution[0].Count > 0 ? 1 : 0;
			}
		}
		
		public bool IsClassificationConsistent {
			get {
				return objectResolution[0].IsClassificationConsistent;
			}
		}
		
		public ICodeCompletionObjectResolution Representant {
			get {
				if (objectResolution[0].Count == 0) {
					throw new InvalidOperationException();
				}
				return objectResolution[0];
			}
		}
		
		public ICodeCompletionObjectResolution this[int typeParameterCount] {
			get {
				ICodeCompletionObjectResolution result = objectResolution[0];
				// Count is checked first so that Representant is read only when an item exists.
				if (result.Count > 0) {
					ObjectResolutionItem representant = result.Representant;
					// If the representative has one type parameter, this[1] returns the wrapped
					// resolution and this[0] returns the empty one.
					if (representant.Object.TypeParameters.Count == typeParameterCount) {
						return result;
					}
				}
				
				return DefaultResolutions.EmptyObjectResolution;
			}
		}
		
		public bool GenericsPresent {
			get {
				ICodeCompletionObjectResolution result = objectResolution[0];
				if (result.Count > 0) {
					ObjectResolutionItem representant = result.Representant;
					return representant.Object.TypeParameters.Count > 0;
				}
				return false;
			}
		}
		
		public IEnumerator<ICodeCompletionObjectResolution> GetEnumerator()
		{
			// Yields the wrapped resolution whether or not it holds items.
			for (int i = 0, n = objectResolution.Length; i < n; ++i) {
				yield return objectResolution[i];
			}
		}
		
		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}
	}
}
