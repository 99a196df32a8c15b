/*
 * Keeps one SearchCache per root namespace in a Hashtable and routes searches and searching or
 * building flags to those caches. Every member locks on the manager, so lookups, replacements and
 * iterations never overlap.
 */
using System.Collections;
using MELMEREN.SourceCode;

namespace MELMEREN.Documentation {
	public class SearchCacheManager {
		protected Hashtable _root2Cache = null;
		
		/// <summary>
		/// The getter returns null for a root that has no cache. The setter builds a new cache from
		/// root through Add.
		/// </summary>
		public SearchCache this[ IRootNamespace root ]
		{
			get
			{
				return GetCache( root );
			}
			set
			{
				// always set a new one because root has changed
				Add( root );
			}
		}
		
		public SearchCacheManager() {
			_root2Cache = new Hashtable();
		}
		
		public SearchCache GetCache( IRootNamespace root )
		{
			lock( this )
			{
				return (SearchCache)_root2Cache[ root ];
			}
		}
		
		/// <summary>
		/// Replaces any cache already stored for root.
		/// </summary>
		public void Add( IRootNamespace root )
		{
			lock( this )
			{
				_root2Cache[ root ] = new SearchCache( root );
			}
		}
		
		public void SetSearchingForAll( bool searching )
		{
			lock( this )
			{
				foreach( SearchCache cache in _root2Cache.Values )
				{
					cache.Searching = searching;
				}
			}
		}
		
		public void SetBuildingForAll( bool building )
		{
			lock( this )
			{
				foreach( SearchCache cache in _root2Cache.Values )
				{
					cache.Building = building;
				}
			}
		}
		
		/// <summary>
		/// Only resets both flags on every cache; the caches stay in the table.
		/// </summary>
		public void DisposeManager()
		{
			lock( this )
			{
				foreach( SearchCache cache in _root2Cache.Values )
				{
					cache.Searching = false;
					cache.Building = false;
				}
			}
		}
		
		/// <summary>
		/// An unknown root is ignored; a known root's cache is cleared before it is removed.
		/// </summary>
		public void Remove( IRootNamespace root )
		{
			lock( this )
			{
				SearchCache cache = (SearchCache)_root2Cache[ root ];
				
				if( cache != null )
				{
					cache.Clear();
					_root2Cache.Remove( root );
				}
			}
		}
		
		public void Search( IRootNamespace root, string findName, SearchOptions options )
		{
			lock( this )
			{
				SearchCache cache = (SearchCache)_root2Cache[ root ];
				cache.Search( findName, options );
			}
		}
		
		/// <summary>
		/// Runs the same search on each stored cache in turn while the lock is held.
		/// </summary>
		public void SearchGlobal( string findName, SearchOptions options )
		{
			lock( this )
			{
				foreach( SearchCache cache in _root2Cache.Values )
				{
					cache.Search( findName, options );
				}
			}
		}
	}
}
