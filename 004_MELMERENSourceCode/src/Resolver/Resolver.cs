/*
 * Forms the base of a name-resolution chain. Each resolver looks up a child by name through
 * FindResolver, and GetResolver wraps that lookup so that a miss raises the static ResolverNull
 * event before null is returned. Subclasses report their kind through Type and can claim indexer
 * support. EmptyResolver never finds anything, so every GetResolver call on it raises the event.
 */
using System;

namespace MELMEREN.SourceCode.Resolver
{
    public delegate void ResolverNullHandler();

    public abstract class Resolver
    {
        #region Static Members

        /// <summary>
        /// Static, so a handler hears about misses from every resolver instance; with no arguments,
        /// it cannot tell which name or resolver failed.
        /// </summary>
        public static event ResolverNullHandler ResolverNull;

        #endregion

        #region Virutal Methods

        protected virtual void OnResolverNull()
        {
            if( ResolverNull != null )
                ResolverNull();
        }

        #endregion

        #region Abstract Member

        public abstract ResolverType Type { get; }

        protected abstract Resolver FindResolver( string name );

        #endregion

        #region Virtual Indexer
        public virtual bool HasIndexer
        {
            get { return false; }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Callers go through this rather than FindResolver so that misses are reported; null is
        /// still returned after the event runs.
        /// </summary>
        public Resolver GetResolver( string name )
        {
            Resolver ret = this.FindResolver( name );
            if( ret == null )
                OnResolverNull();
            return ret;
        }

        #endregion

        #region ResolverType

        public enum ResolverType
        {
            Namespace,
            Type,
            Variable,
            Field,
            Property,
            Event,
            Method,
            Argument,
        }

        #endregion
    }

    public class EmptyResolver : Resolver
    {
        #region Indexer
        public override bool HasIndexer
        {
            get { return false; }
        }
        #endregion

        #region Type
        public override ResolverType Type
        {
            get { return ResolverType.Namespace; }
        }
        #endregion

        #region FindResolver
        protected override Resolver FindResolver( string name )
        {
            return null;
        }
        #endregion
    }
}
