/*
 * Accumulates resolution items one Add at a time, each pairing a code completion object with its
 * type substitution map, and exposes them as a counted, copyable, enumerable collection. The first
 * Add creates the list and records that object's classification. Each later Add compares against
 * the stored value, so the consistency flag turns false on the first mismatch and never becomes
 * true again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;


namespace MELMEREN.CodeCompletion
{
	/// <summary>
	/// Represents the result of a name resolution task.
	/// </summary>
	[DebuggerStepThrough]
	public class DefaultCodeCompletionObjectResolution : ICodeCompletionObjectResolution
	{
		/// <summary>
		/// Null until the first Add; every reader treats null as an empty collection.
		/// </summary>
		private List<ObjectResolutionItem>	data;
		
		private CodeCompletionClassification firstClassification;
		private bool isClassificationConsistent = true;
		
		public void Add(ICodeCompletionObject ccObject, TypeSubstitutionMap substitutionMap)
		{
			if (ccObject == null) {
				throw new ArgumentNullException("ccObject");
			}
			if (substitutionMap == null) {
				throw new ArgumentNullException("substitutionMap");
			}
			if (data == null) {
				data = new List<ObjectResolutionItem>();
				firstClassification = ccObject.Classification;
			} else {
				// For classifications A, A, B added in order, the flag reads true, true, then
				// false.
				isClassificationConsistent &= ccObject.Classification == firstClassification;
			}
			
			data.Add(new ObjectResolutionItem(ccObject, substitutionMap));
		}
		
		public bool IsClassificationConsistent {
			get {
				return isClassificationConsistent;
			}
		}
		
		public ObjectResolutionItem Representant {
			get {
				if (data != null) {
					// The first item ever added serves as representative; with nothing added the
					// getter throws instead.
					return data[0];
				} else {
					throw new InvalidOperationException();
				}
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
				if (data == null) {
					return 0;
				}
				
				return data.Count;
			}
		}
		
		public void CopyTo(ObjectResolutionItem[] array, int index)
		{
			if (data != null) {
				data.CopyTo(array, index);
			}
		}
		
		public IEnumerator<ObjectResolutionItem> GetEnumerator()
		{
			if (data != null) {
				foreach (ObjectResolutionItem item in data) {
					yield return item;
				}
			}
		}
		
		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}
	}
}
