/*
 * Provides shared, stateless empty results for the overall, per-name and per-object resolution
 * levels, plus a zero-length array of object resolutions. Each empty type hands out the empty
 * instance of the level below, so a chained lookup starting at EmptyResolution, such as indexing
 * by a name and then by a type parameter count, ends in EmptyObjectResolution and not in null. The
 * private constructor prevents instances of the holder class, leaving only its static fields in
 * use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;


namespace MELMEREN.CodeCompletion
{
	/// <summary>
	/// Please notice the following general rule of this implementation:
	/// If a null reference is returned in an interface method the concrete Resolution
	/// class could not be determined (e.g. because of ambigous types).
	/// EmptyResolution should be returned in cases where no result shall be indicated,
	/// but also the actual resolution class (and the classification) is clear.
	/// </summary>
	[DebuggerStepThrough]
	public sealed class DefaultResolutions
	{
		public static readonly ICodeCompletionResolution EmptyResolution
			= new _EmptyResolution();
		
		public static readonly ICodeCompletionNameResolution EmptyNameResolution
			= new _EmptyNameResolution();
		
		public static readonly ICodeCompletionObjectResolution EmptyObjectResolution
			= new _EmptyObjectResolution();
		
		/// <summary>
		/// One shared zero-length array, used by the union resolution when none of its inputs hold
		/// items, so no new empty array is allocated.
		/// </summary>
		internal static readonly ICodeCompletionObjectResolution[] EmptyObjectResolutions
			= new ICodeCompletionObjectResolution[0];
		
		private DefaultResolutions()
		{}
		
		[DebuggerStepThrough]
		private class _EmptyResolution : ICodeCompletionResolution
		{
			public int Count {
				get {
					return 0;
				}
			}
			
			public ICodeCompletionNameResolution Representant {
				get {
					return DefaultResolutions.EmptyNameResolution;
				}
			}
			
			public ICodeCompletionNameResolution this[string name] {
				get {
					// A null name is rejected, even though every other name yields the empty name
					// resolution.
					if (name == null) {
						throw new ArgumentNullException("name");
					}
					return DefaultResolutions.EmptyNameResolution;
				}
			}
			
			public IEnumerator<ICodeCompletionNameResolution> GetEnumerator() {yield break;}

			IEnumerator IEnumerable.GetEnumerator() {
				return GetEnumerator();
			}
		}
		
		[DebuggerStepThrough]
		private class _EmptyNameResolution : ICodeCompletionNameResolution
		{
			
			public int Count {
				get {
					return 0;
				}
			}
			
			/// <summary>
			/// Reports true because an empty result has no items whose classifications could
			/// disagree.
			/// </summary>
			public bool IsClassificationConsistent {
				get {
					return true;
				}
			}
			
			public ICodeCompletionObjectResolution Representant {
				get {
					return DefaultResolutions.EmptyObjectResolution;
				}
			}
			
			public ICodeCompletionObjectResolution this[int typeParameterCount] {
				get {
					return DefaultResolutions.EmptyObjectResolution;
				}
			}
			
			public bool GenericsPresent {
				get {
					return false;
				}
			}
			
			public IEnumerator<ICodeCompletionObjectResolution> GetEnumerator() {yield break;}

			IEnumerator IEnumerable.GetEnumerator() {
				return GetEnumerator();
			}
		}
		
		[DebuggerStepThrough]
		private class _EmptyObjectResolution : ICodeCompletionObjectResolution
		{
			
			public bool IsClassificationConsistent {
				get {
					return true;
				}
			}
			
			public ObjectResolutionItem Representant {
				get {
					// Always throws because there is no item; callers are expected to check Count,
					// which is 0, first.
					throw new InvalidOperationException();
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
					return 0;
				}
			}
			
			/// <summary>
			/// Copies nothing and checks no arguments, since there are no items.
			/// </summary>
			public void CopyTo(ObjectResolutionItem[] array, int index) {}
			
			public IEnumerator<ObjectResolutionItem> GetEnumerator() {yield break;}

			IEnumerator IEnumerable.GetEnumerator() {
				return GetEnumerator();
			}
		}

	}
}
