/*
 * Stores the capacity of the LRU cache algorithm. The parameterless constructor uses 64, and any
 * capacity of zero or less throws ArgumentOutOfRangeException.
 */
using System;

namespace MELMEREN.IDE.Caching {
    public partial class LRUCacheAlgorithm : ICacheAlgorithm {
        public const int DefaultCapacity = 64;

        private int capacity;

        public LRUCacheAlgorithm() : this( DefaultCapacity ) {
        }

        public LRUCacheAlgorithm( int capacity ) {
            if( capacity <= 0 ) {
                throw new ArgumentOutOfRangeException( "capacity" );
            }
            this.capacity = capacity;
        }

        public int Capacity {
            get {
                return capacity;
            }
        }
    }
}
