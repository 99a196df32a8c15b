/*
 * Collects accessible namespaces and types for a simple name into a
 * DefaultCodeCompletionResolution, using a private creation key to control additions. AddControl
 * accepts only when the name is new or was started by this instance. Namespaces and types found
 * through it therefore pile up together, while a name already taken by another controller blocks
 * them. Type arguments written on the name are bound to the matching type's parameters in a map
 * built on scopeParentMap.
 */
using System;

namespace MELMEREN.CodeCompletion
{
    /// <summary>
    /// This type supports the CodeSmart infrastructure.
    /// </summary>
    internal sealed class ResolutionNamespacesOrTypesResult : ICodeCompletionResult, DefaultCodeCompletionResolution.IAddController
    {

        #region Creation

        /// <summary>
        /// Initializes a new instance of the <see cref="ResolutionNamespacesOrTypesResult"/> class.
        /// </summary>
        public ResolutionNamespacesOrTypesResult(DefaultCodeCompletionResolution resolution, SimpleName.TypeArgumentCollection typeArguments, TypeSubstitutionMap scopeParentMap, TypeSubstitutionMap valueMap, ResolutionContext valueMapContext, IAccessibilityResolver accessibilityResolver)
        {
            this.resolution = resolution;
            this.typeArguments = typeArguments;
            this.scopeParentMap = scopeParentMap;
            this.valueMap = valueMap;
            this.valueMapContext = valueMapContext;
            this.accessibilityResolver = accessibilityResolver;
        }
        private readonly DefaultCodeCompletionResolution resolution;
        private readonly SimpleName.TypeArgumentCollection typeArguments;
        private readonly TypeSubstitutionMap scopeParentMap;
        private readonly TypeSubstitutionMap valueMap;
        private readonly ResolutionContext valueMapContext;
        private readonly IAccessibilityResolver accessibilityResolver;
        /// <summary>
        /// A fresh object for each instance, compared by reference, marks which names this instance
        /// created.
        /// </summary>
        private readonly object creationKey = new object();

        #endregion

        #region Methods

        public void Add(ICodeCompletionObject ccObject)
        {
            // Inaccessible objects are dropped before the resolution or AddControl ever sees them.
            if (this.accessibilityResolver.IsAccessible(ccObject))
                this.resolution.Add(ccObject, this);
        }

        #endregion

        #region Interface Members

        #region IAddController

        object DefaultCodeCompletionResolution.IAddController.CreationKey
        {
            get { return this.creationKey; }
        }

        bool DefaultCodeCompletionResolution.IAddController.AddControl(ICodeCompletionObject ccObject, DefaultCodeCompletionNameResolution resolution, out TypeSubstitutionMap map)
        {
            // A name created under any other key skips the switch entirely and goes to failure.
            if (resolution == null || resolution.CreationKey == this.creationKey)
            {
                switch (ccObject.Classification)
                {

                    case CodeCompletionClassification.Namespace:
                        {

                            // A namespace never takes type arguments, so N<int> fails while plain
                            // N is accepted.
                            if (this.typeArguments != null && this.typeArguments.Count > 0)
                                goto failure;

                            // Namespaces get a map on scopeParentMap alone, since they have no
                            // parameters of their own to bind.
                            map = new TypeSubstitutionMap(this.scopeParentMap);

                            break;
                        }


                    // Anything that is neither a namespace nor a type declaration fails here.
                    default:
                        {

                            // Determine whether the type makes sense of type arguments.
                            if (!Utility.IsTypeDeclaration(ccObject.Classification))
                                goto failure;

                            // Find type parameters for later.
                            var ccTypeParameters = ccObject.TypeParameters;

                            // Resolve the supplied type arguments.
                            if (this.typeArguments != null)
                            {

                                // Check type argument count.
                                if (this.typeArguments.Count != ccTypeParameters.Count)
                                    goto failure;

                                // Generate type arguments.
                                map = new TypeSubstitutionMap(this.scopeParentMap, this.valueMap, this.valueMapContext);
                                // For List<int> against List<T>, the counts are 1 and 1 and T
                                // becomes int. An empty, non-null collection reaches this point
                                // only for types with zero type parameters.
                                for (int i = 0, n = ccTypeParameters.Count; i < n; i++)
                                {
                                    var typeArgument = this.typeArguments[i];
                                    // A null type argument leaves its parameter unbound in the
                                    // map.
                                    if (typeArgument != null)
                                        map[ccTypeParameters[i].Name] = typeArgument;
                                }

                            }
                            else
                            {

                                // With no type arguments at all, the type's parameters stay
                                // unbound on scopeParentMap.
                                map = new TypeSubstitutionMap(this.scopeParentMap);

                            }

                            break;
                        }

                }
                return true;
            }
            // The label lies outside the key check, so a foreign key and a failed classification
            // check both end with a null map and false.
            failure:
            map = null;
            return false;
        }

        #endregion

        #endregion
    }
}
