using System;
using System.Collections;

namespace MELMEREN.IDE.Caching {
    /// <summary>
    /// The store of the cache: a list ordered from the most to the least recently used entry and
    /// a table from key to the entry's list node. Reading an entry moves it to the front; adding
    /// beyond Capacity drops the entry at the back.
    /// </summary>
    public partial class LRUCacheAlgorithm {
        private readonly System.Collections.Generic.LinkedList<CachedObject> order = new System.Collections.Generic.LinkedList<CachedObject>();
        private readonly Hashtable nodes = new Hashtable();

        /// <summary>
        /// Returns the value cached under the key, or null when it is not cached; a hit makes the
        /// entry the most recently used.
        /// </summary>
        public object GetObject( object key ) {
            System.Collections.Generic.LinkedListNode<CachedObject> node = Find( key );
            if( node == null ) {
                return null;
            }
            order.Remove( node );
            order.AddFirst( node );
            return node.Value.Value;
        }

        public bool IsObjectCached( object key ) {
            return Find( key ) != null;
        }

        public void Remove( object key ) {
            System.Collections.Generic.LinkedListNode<CachedObject> node = Find( key );
            if( node != null ) {
                order.Remove( node );
                nodes.Remove( key );
            }
        }

        /// <summary>
        /// Adding a key that is cached already replaces its value. The new entry is the most
        /// recently used; the least recently used ones go while the count exceeds Capacity.
        /// </summary>
        public void Add( object key, object value ) {
            CachedObject entry = new CachedObject( key, value );
            Remove( key );
            nodes[key] = order.AddFirst( entry );
            while( order.Count > capacity ) {
                System.Collections.Generic.LinkedListNode<CachedObject> last = order.Last;
                order.RemoveLast();
                nodes.Remove( last.Value.Key );
            }
        }

        /// <summary>
        /// The entries from the most to the least recently used.
        /// </summary>
        public CachedObject[] GetObjects() {
            CachedObject[] result = new CachedObject[order.Count];
            order.CopyTo( result, 0 );
            return result;
        }

        public void Clear() {
            order.Clear();
            nodes.Clear();
        }

        private System.Collections.Generic.LinkedListNode<CachedObject> Find( object key ) {
            if( key == null ) {
                throw new ArgumentNullException( "key" );
            }
            return (System.Collections.Generic.LinkedListNode<CachedObject>) nodes[key];
        }
    }
}
