/*
 * Wraps a key, which must not be null, and an optional value in an immutable pair. The constructor
 * throws ArgumentNullException on a null key, but default(CachedObject) still has a null key.
 */
namespace MELMEREN.IDE.Caching {
    using System;

    public struct CachedObject {
        private object value;
        private object key;

        public object Key {
            get {
                return key;
            }
        }

        public object Value {
            get {
                return value;
            }
        }

        public CachedObject( object key, object value ) {
            if( key == null ) {
                throw new ArgumentNullException( "key" );
            }

            this.key = key;
            this.value = value;
        }
    }
}
