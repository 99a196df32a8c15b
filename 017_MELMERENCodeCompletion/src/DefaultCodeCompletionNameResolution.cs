/*
 * Collects code completion objects for one name and groups them into one object resolution per
 * number of type parameters, so objects with 0, 1 and 2 type parameters land in buckets keyed 0, 1
 * and 2. Callers fill it with Add and then read it through the indexer, enumeration and flags.
 * Until the first Add the dictionary stays null and every read reports an empty result. The bucket
 * created by the first Add becomes the representative, and the consistency and generics flags are
 * updated on every Add.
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
	public class DefaultCodeCompletionNameResolution : ICodeCompletionNameResolution
	{
		private readonly object						creationKey;
		
		private bool								isClassificationConsistent = true;
		
		private bool								genericsPresent;
		
		private Dictionary<int, DefaultCodeCompletionObjectResolution>  data;
		/// <summary>
		/// Starts as the shared empty resolution so that reading it before any Add does not fail.
		/// </summary>
		private ICodeCompletionObjectResolution	representant = DefaultResolutions.EmptyObjectResolution;
		
		public DefaultCodeCompletionNameResolution(object creationKey)
		{
			this.creationKey = creationKey;
		}
		
		public void Add(ICodeCompletionObject ccObject, TypeSubstitutionMap map)
		{
			if (ccObject == null) {
				throw new ArgumentNullException("ccObject");
			}
			
			int typeParamCount = ccObject.TypeParameters.Count;
			
			DefaultCodeCompletionObjectResolution  objRes;
			
			if (data != null) {			
				// TryGetValue leaves objRes null when no bucket exists for this count, which
				// triggers creation below.
				data.TryGetValue(typeParamCount, out objRes);
				if (objRes == null) {
					objRes = new DefaultCodeCompletionObjectResolution();
					data.Add(typeParamCount, objRes);
				}
			} else {
				data = new Dictionary<int, DefaultCodeCompletionObjectResolution>();
				objRes = new DefaultCodeCompletionObjectResolution();
				data.Add(typeParamCount, objRes);
				// Only the very first bucket becomes the representative; later buckets never
				// replace it.
				representant = objRes;
			}
			
			// The bucket's Add rejects a null map, so map must be non-null here.
			objRes.Add(ccObject, map);
			
			// Folds in only the consistency inside the bucket just added to; once false, the flag
			// stays false.
			isClassificationConsistent &= objRes.IsClassificationConsistent;
			genericsPresent |= typeParamCount > 0;
		}
		
	  public object CreationKey {
			get { 
				return creationKey; 
			}
		}
		
		
		/// <summary>
		/// Counts buckets, not objects: two non-generic objects and one generic object give 2.
		/// </summary>
		public int Count {
			get {
				if (data == null) {
					return 0;
				}
				
				return data.Count;
			}
		}
		
		public bool IsClassificationConsistent {
			get {
				return isClassificationConsistent;
			}
		}
		
		public ICodeCompletionObjectResolution Representant {
			get {
				return representant;
			}
		}
		
		public ICodeCompletionObjectResolution this[int typeParameterCount] {
			get {
				if (data == null) {
					return DefaultResolutions.EmptyObjectResolution;
				}
				
				DefaultCodeCompletionObjectResolution  result;
				if (!data.TryGetValue(typeParameterCount, out result)) {
					return DefaultResolutions.EmptyObjectResolution;
				}
				return result;
			}
		}
		
		public bool GenericsPresent {
			get {
				return genericsPresent;
			}
		}
		
		public IEnumerator<ICodeCompletionObjectResolution> GetEnumerator()
		{
			if (data != null) {
				foreach (DefaultCodeCompletionObjectResolution objRes in data.Values) {
					yield return objRes;
				}
			}
		}
		
		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}
	}
}
