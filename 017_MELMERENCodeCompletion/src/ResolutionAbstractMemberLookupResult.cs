namespace MELMEREN.CodeCompletion
{
    /// <summary>
    /// This type supports the CodeSmart infrastructure.
    /// </summary>
    internal abstract class ResolutionAbstractMemberLookupResult : ICodeCompletionResult
    {

        #region Creation

        /// <summary>
        /// Initializes a new instance of the <see cref="ResolutionAbstractMemberLookupResult"/> class.
        /// </summary>
        public ResolutionAbstractMemberLookupResult(DefaultCodeCompletionResolution resolution, object initialCreationKey, TypeSubstitutionMap typeScopeMap, IAccessibilityResolver accessibilityResolver)
        {
            this.resolution = resolution;
            // Derived constructors may pass null for the key, map and resolver and set them
            // afterwards; Add must not run before these are set, since it uses the accessibility
            // resolver.
            this.creationKey = initialCreationKey;
            this.typeScopeMap = typeScopeMap;
            this.accessibilityResolver = accessibilityResolver;
        }
        protected readonly DefaultCodeCompletionResolution resolution;
        protected object creationKey;
        protected TypeSubstitutionMap typeScopeMap;
        protected IAccessibilityResolver accessibilityResolver;
        
        #endregion

        #region Methods

        /// <summary>
        /// Adds a member.
        /// </summary>
        /// <param name="ccObject">The <see cref="ICodeCompletionObject"/> to add.</param>
        public abstract void Add(ICodeCompletionObject ccObject);
        
        #endregion

        #region Properties

        /// <summary>
        /// Gets the result <see cref="DefaultCodeCompletionResolution"/>.
        /// </summary>
        public DefaultCodeCompletionResolution Resolution
        {
            get { return this.resolution; }
        }

        /// <summary>
        /// Gets the accessibility resolver.
        /// </summary>
        public IAccessibilityResolver AccessibilityResolver
        {
            get { return this.accessibilityResolver; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Collects another type declaration. This allows reusing instances of this class.
        /// </summary>
        public void CollectAnotherTypeDeclaration(TypeSubstitutionMap typeScopeMap, IAccessibilityResolver accessibilityResolver)
        {
            // A fresh key per collected type makes members of the newly collected type count as a
            // different owner from those already stored, which the member controllers use to let
            // earlier types hide later ones.
            this.creationKey = new object();
            this.typeScopeMap = typeScopeMap;
            this.accessibilityResolver = accessibilityResolver;
        }

        #endregion

    }
}
