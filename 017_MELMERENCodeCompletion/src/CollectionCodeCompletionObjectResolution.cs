/*
 * Copies the resolution items of an enumerable into a fixed snapshot once, then answers count,
 * copy, enumeration and representative queries over that snapshot. The constructor does all the
 * work: it stores the items, takes the first one as representative, and checks whether every item
 * shares that item's classification. An empty input leaves no list at all, so every member treats
 * a null list as zero items.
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
	public sealed class CollectionCodeCompletionObjectResolution : ICodeCompletionObjectResolution
	{
		/// <summary>
		/// Null when the constructor received an empty sequence; Count, CopyTo and GetEnumerator
		/// rely on that to report nothing.
		/// </summary>
		private readonly List<ObjectResolutionItem>	data;
		private readonly bool						isClassificationConsistent;
		private readonly ObjectResolutionItem		representant;
		
		public CollectionCodeCompletionObjectResolution(IEnumerable<ObjectResolutionItem> resolutionItems)
		{
			if (resolutionItems == null) {
				throw new ArgumentNullException("resolutionItems");
			}
			isClassificationConsistent = true;
			IEnumerator<ObjectResolutionItem> en = resolutionItems.GetEnumerator();
			// A list is created only when at least one item exists; the do-while adds the current
			// item before advancing.
			if (en.MoveNext()) {
				data = new List<ObjectResolutionItem>();
				do {
					data.Add(en.Current);
				} while (en.MoveNext());
				
				representant = data[0];
				CodeCompletionClassification classification = representant.Object.Classification;
				// Starts at 1 because item 0 is the reference; for classifications A, A, B the
				// loop stops at index 2 and clears the flag.
				for (int i = 1, n = data.Count; i < n; ++i) {
					if (data[i].Object.Classification != classification) {
						isClassificationConsistent = false;
						break;
					}
				}
			} else {
				data = null;
				representant = null;
			}
		}
		
		public bool IsClassificationConsistent {
			get {
				return isClassificationConsistent;
			}
		}
		
		public ObjectResolutionItem Representant {
			get {
				if (representant != null) {
					return representant;
				} else {
					// An empty snapshot has no representative, so callers must check Count first.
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
				for (int i = 0, n = data.Count; i < n; ++i) {
					yield return data[i];
				}
			}
		}
		
		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}
	}
}
