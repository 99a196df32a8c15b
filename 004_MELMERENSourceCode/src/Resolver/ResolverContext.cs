/*
 * Tracks where a resolution walk stands: a fixed root, a movable current resolver that starts at
 * the root, and the resolvers for this and base. The copy constructor and CloneRootContext both
 * put the new context back at the root, while CloneContext also carries over the current position,
 * so a lookup can branch without moving the original.
 */
namespace MELMEREN.SourceCode.Resolver
{
    public class ResolverContext
    {
        public readonly Resolver RootResolver;

        private Resolver current;
        private Resolver thisResolver;
        private Resolver baseResolver;

        /// <summary>
        /// Current is reset to the source's root, not copied from it; CloneContext copies it
        /// separately afterwards.
        /// </summary>
        public ResolverContext( ResolverContext context )
        {
            RootResolver = context.RootResolver;
            this.current = context.RootResolver;
            this.thisResolver = context.thisResolver;
            this.baseResolver = context.baseResolver;
        }

        public ResolverContext( Resolver rootResolver , Resolver thisResolver , Resolver baseResolver )
        {
            RootResolver = rootResolver;
            this.current = rootResolver;
            this.thisResolver = thisResolver;
            this.baseResolver = baseResolver;
        }

        public ResolverContext CloneContext()
        {
            ResolverContext clonedContext = new ResolverContext( this );
            clonedContext.current = this.current;
            return clonedContext;
        }

        public Resolver Current
        {
            get { return this.current; }
            set { this.current = value; }
        }

        public Resolver This
        {
            get { return this.thisResolver; }
        }

        public Resolver Base
        {
            get { return this.baseResolver; }
        }

        public ResolverContext CloneRootContext()
        {
            return new ResolverContext( RootResolver , this.thisResolver , this.baseResolver );
        }
    }
}
