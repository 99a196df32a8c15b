/*
 * Maps type parameter names to type literals within one scope, with a chain of parent maps
 * consulted when a name is missing locally. A map built with a value map and value context can be
 * written through the indexer; one built with only a parent cannot, which makes EmptyMap and other
 * parent-only maps read-only. Substitute walks from this map up the parent chain and returns the
 * first non-null literal, together with the value map and context stored on the map where it was
 * found.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;


namespace MELMEREN.CodeCompletion
{
	/// <summary>
	/// Map of instantiated type parameters on stack frame
	/// (used in override based invocation).
	/// </summary>
	[DebuggerStepThrough]
	public class TypeSubstitutionMap
	{
		/// <summary>
		/// Created lazily on the first write that needs it; null means no entries.
		/// </summary>
		private Dictionary<string, ITypeLiteral> map;
		
		private readonly TypeSubstitutionMap scopeParentMap;
		
		/// <summary>
		/// Null exactly when the parent-only constructor was used, in which case the setter,
		/// ValueMap and ValueContext all throw.
		/// </summary>
		private readonly TypeSubstitutionMap	valueMap;
		private readonly ResolutionContext		valueContext;
		
		public TypeSubstitutionMap(TypeSubstitutionMap scopeParentMap)
		{
			this.scopeParentMap	= scopeParentMap;
			
			this.valueMap		= null;
			this.valueContext	= null;
		}
		
		public TypeSubstitutionMap(TypeSubstitutionMap scopeParentMap, TypeSubstitutionMap valueMap, ResolutionContext valueContext)
		{
			if (valueMap == null) {
				throw new ArgumentNullException("valueMap");
			}
			if (valueContext == null) {
				throw new ArgumentOutOfRangeException("valueContext");
			}
			
			this.scopeParentMap	= scopeParentMap;
			
			this.valueMap		= valueMap;
			this.valueContext	= valueContext;
		}
		
		public int Count {
			get {
				if (map == null) {
					return 0;
				}
				else {
					return map.Count;
				}
			}
		}
		
		public ITypeLiteral this[string typeParameterName] {
			get {
				if (typeParameterName == null) {
					throw new ArgumentNullException("typeParameterName");
				}
				
				if(map!=null) {
					ITypeLiteral literal;
					if (map.TryGetValue(typeParameterName, out literal)) {
						return literal;
					}
				}
				// A missing name and an entry stored as null both give null here, so lookups
				// cannot tell them apart.
				return null;
			}
			set {
				if (typeParameterName == null) {
					throw new ArgumentNullException("typeParameterName");
				}
				// Only maps that carry a value map accept writes.
				if (valueMap == null) {
					throw new InvalidOperationException();
				}
				
				// Writing null into a map without a dictionary is skipped, since a missing entry
				// already reads as null; with a dictionary the null is stored and reads treat it
				// as absent.
				if (value != null || map != null) {
					if (map == null) {
						map = new Dictionary<string, ITypeLiteral>();
					}
					map[typeParameterName] = value;
				}
			}
		}
		
		public TypeSubstitutionMap ScopeParentMap {
			get {
				return scopeParentMap;
			}
		}
		
		public TypeSubstitutionMap ValueMap {
			get {
				if (valueMap == null) {
					throw new InvalidOperationException();
				}
				return valueMap;
			}
		}
		
		public ResolutionContext ValueContext {
			get {
				if (valueContext == null) {
					throw new InvalidOperationException();
				}
				return valueContext;
			}
		}
		
		public ITypeLiteral Substitute(GeneralName name, out TypeSubstitutionMap outMap, out ResolutionContext outContext)
		{
			if (name == null) {
				throw new ArgumentNullException("name");
			}
			
			// Only a name with an empty alias, no tail and no type arguments is looked up;
			// anything else returns null with both outputs null.
			if (name.Alias.Length == 0 && name.Tail == null) {
				SimpleName simpleName = name.Name;
				if (simpleName.TypeArguments.Count == 0) {
					return Substitute(simpleName.Identifier, out outMap, out outContext);
				}
			}
			
			outMap		= null;
			outContext	= null;
			return null;
		}
		
		public ITypeLiteral Substitute(string identifier, out TypeSubstitutionMap outMap, out ResolutionContext outContext)
		{
			if (identifier == null) {
				throw new ArgumentNullException("identifier");
			}
			
			// If this map lacks T but its parent maps it, the parent's literal comes back with the
			// parent's value map and context, not this map's.
			TypeSubstitutionMap map = this;
			do {
				// Reads through the indexer, so entries stored as null are skipped and the search
				// continues upward.
				ITypeLiteral res = map[identifier];
				if (res != null) {
					outMap			= map.valueMap;
					outContext		= map.valueContext;
					return res;
				}
				map = map.scopeParentMap;
			} while (map != null);
			
			outMap		= null;
			outContext	= null;
			return null;
		}
		
		/// <summary>
		/// Has no parent and no value map, so lookups in it always return null and writes to it
		/// throw.
		/// </summary>
		public static readonly TypeSubstitutionMap EmptyMap = new TypeSubstitutionMap(null);
	}
}
