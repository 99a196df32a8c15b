/*
 * Combines several object resolutions into one read-only view whose items are those of the
 * non-empty inputs, in input order. The constructor reads the input sequence once through a
 * recursive helper that drops empty inputs, sizes the array to the non-empty ones, and then sums
 * their counts and decides consistency on the way back. No item list is kept afterwards: counting,
 * copying, enumeration and the representative all read through the stored parts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;


namespace MELMEREN.CodeCompletion
{
	/// <summary>
	/// Represents a simple collection which is based on an IEnumerable data structure.
	/// </summary>
	[DebuggerStepThrough]
	public sealed class UnionCodeCompletionObjectResolution : ICodeCompletionObjectResolution
	{
		/// <summary>
		/// Holds only inputs whose Count was above zero, in their original order, and has length
		/// zero when there were none.
		/// </summary>
		private readonly ICodeCompletionObjectResolution[]	objectResolutions;
		/// <summary>
		/// Total number of items across all parts, summed once during construction.
		/// </summary>
		private readonly int								count;
		private readonly bool								isClassificationConsistent;
		
		
		/// <summary>
		/// Each call takes one element from the enumerator. An empty element is skipped by
		/// recursing with the same arrayPos, while a non-empty one recurses with arrayPos + 1 and
		/// is stored at arrayPos once the deeper calls return. At the end arrayPos equals the
		/// number of non-empty elements, which sizes the array; inputs with counts 2, 0 and 3 give
		/// an array of length 2 and a count of 5. Recursion depth grows by one per input element.
		/// </summary>
		private static void InitializeObjectResolutions(IEnumerator<ICodeCompletionObjectResolution> en, int arrayPos,
		                                                CodeCompletionClassification firstClassification,
		                                                out ICodeCompletionObjectResolution[] outObjectResolutions,
		                                                out int outCount,
		                                                out bool outIsClassificationConsistent)
		{
			if (en.MoveNext()) {
				ICodeCompletionObjectResolution current = en.Current;
				int resCount = current.Count;
				
				if (resCount > 0) {
					ObjectResolutionItem representant = current.Representant;
					CodeCompletionClassification classification = representant.Object.Classification;
					// The first non-empty input's classification replaces the value passed in, so
					// the constructor's starting value is never compared.
					if (arrayPos == 0) {
						firstClassification = classification;
					}
					InitializeObjectResolutions(en, arrayPos + 1, firstClassification, out outObjectResolutions, out outCount, out outIsClassificationConsistent);
					
					outObjectResolutions[arrayPos]  = current;
					outCount += resCount;
					
					// The flag starts true at the end of the sequence and stays true only if every
					// non-empty input is consistent in itself and its representative shares the
					// first input's classification.
					if (outIsClassificationConsistent) {
						outIsClassificationConsistent = current.IsClassificationConsistent && (classification == firstClassification);
					}
					
				} else {
					InitializeObjectResolutions(en, arrayPos, firstClassification, out outObjectResolutions, out outCount, out outIsClassificationConsistent);
				}
			} else {
				// When no input had items, the shared empty array is used instead of allocating a
				// new one.
				outObjectResolutions			= arrayPos > 0 ? new ICodeCompletionObjectResolution[arrayPos] : DefaultResolutions.EmptyObjectResolutions;
				outCount						= 0;
				outIsClassificationConsistent	= true;
			}
		}
		
		public UnionCodeCompletionObjectResolution(IEnumerable<ICodeCompletionObjectResolution> objectResolutions)
		{
			if (objectResolutions == null) {
				throw new ArgumentNullException("objectResolutions");
			}
			
			// The classification argument is replaced by the first non-empty input's
			// classification before any comparison.
			InitializeObjectResolutions(objectResolutions.GetEnumerator(),
			                            0,
			                            CodeCompletionClassification.CompilationUnit,
			                            out this.objectResolutions,
			                            out count,
			                            out isClassificationConsistent);
		}
		
		public bool IsClassificationConsistent {
			get {
				return isClassificationConsistent;
			}
		}
		
		public ObjectResolutionItem Representant {
			get {
				if (objectResolutions.Length == 0) {
					throw new InvalidOperationException();
				}
				// Returns the representative of the first non-empty part, and throws when there
				// are no parts.
				return objectResolutions[0].Representant;
			}
		}
		
		public object SyncRoot {
			get {
				return this;
			}
		}
		
		public bool IsSynchronized {
			get {
				return false;
			}
		}
		
		public int Count {
			get {
				return count;
			}
		}
		
		public void CopyTo(ObjectResolutionItem[] array, int index)
		{
			// For parts holding 2 and 3 items copied at index 1, the array needs a length of at
			// least 6.
			if (index + count > array.Length) {
				throw new ArgumentOutOfRangeException("index");
			}
			for (int i = 0, n = objectResolutions.Length; i < n; ++i) {
				ICodeCompletionObjectResolution objRes = objectResolutions[i];
				
				objRes.CopyTo(array, index);
				// Advancing by each part's Count places the parts back to back in the target
				// array.
				index += objRes.Count;
			}
		}
		
		public IEnumerator<ObjectResolutionItem> GetEnumerator()
		{
			for (int i = 0, n = objectResolutions.Length; i < n; ++i) {
				ICodeCompletionObjectResolution objRes = objectResolutions[i];
				if (objRes.Count > 0) {
					foreach (ObjectResolutionItem item in objRes) {
						yield return item;
					}
				}
			}
		}
		
		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}
	}
}
