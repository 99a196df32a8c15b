/*
 * Gathers accessible indexers into a DefaultCodeCompletionResolution and acts as the controller
 * that decides which of them stay. Add checks accessibility and forwards the object, and the
 * resolution then asks AddControl, passing any existing entry for the name. Overloads with
 * distinct parameter lists accumulate, while an indexer matching an already collected signature is
 * turned away. Key, scope map and resolver are held in the base class and can be swapped through
 * CollectAnotherTypeDeclaration when moving on to another type declaration.
 */
using System;
using MELMEREN.CodeCompletion;

namespace MELMEREN.CodeCompletion
{
    /// <summary>
    /// This type supports the NSDoc infrastructure.
    /// </summary>
    internal sealed class ResolutionIndexerLookupResult : ResolutionAbstractMemberLookupResult, DefaultCodeCompletionResolution.IAddController
    {

        #region Creation

        /// <summary>
        /// Initializes a new instance of the <see cref="ResolutionIndexerLookupResult"/> class.
        /// </summary>
        public ResolutionIndexerLookupResult(DefaultCodeCompletionResolution resolution, object initialCreationKey, TypeSubstitutionMap typeScopeMap, IAccessibilityResolver accessibilityResolver)
            : this(resolution)
        {
            // This overwrites the nulls that the one-argument constructor handed to the base
            // class.
            this.creationKey = initialCreationKey;
            this.typeScopeMap = typeScopeMap;
            this.accessibilityResolver = accessibilityResolver;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResolutionIndexerLookupResult"/> class.
        /// </summary>
        public ResolutionIndexerLookupResult(DefaultCodeCompletionResolution resolution)
            : base(resolution, null, null, null)
        {
        }

        #endregion

        #region Methods

        public override void Add(ICodeCompletionObject ccObject)
        {
            // When built with only the resolution, accessibilityResolver is null until
            // CollectAnotherTypeDeclaration supplies one, and it must be set before Add runs.
            if (accessibilityResolver.IsAccessible(ccObject))
                this.resolution.Add(ccObject, this);
        }

        #endregion

        #region Interface Members

        #region IAddController

        public object CreationKey
        {
            get { return this.creationKey; }
        }

        /// <summary>
        /// The creation key is not consulted here, so indexers collected under different keys can
        /// share one name as long as their signatures differ. Each accepted indexer gets its own
        /// map built on typeScopeMap.
        /// </summary>
        public bool AddControl(ICodeCompletionObject ccObject, DefaultCodeCompletionNameResolution resolution, out TypeSubstitutionMap map)
        {
            switch (ccObject.Classification)
            {

                // Indexers.
                case CodeCompletionClassification.Indexer:

                    // Generate substitution map.
                    map = new TypeSubstitutionMap(this.typeScopeMap);

                    // Determine if the signature collides with another indexer.
                    if (resolution != null && resolution.Count > 0)
                        foreach (ICodeCompletionObjectResolution nameResolution in resolution)
                        {
                            foreach (ObjectResolutionItem or in nameResolution)
                            {
                                if (or.Object.Classification == CodeCompletionClassification.Indexer)
                                {
                                    var fp = ccObject.FormalParameters;
                                    var rfp = or.Object.FormalParameters;
                                    // Two indexers collide only when their parameter counts match
                                    // and TypeParametersEquals finds the parameter types equal
                                    // under each side's map. For example, this[int] and
                                    // this[string] both stay, but a second this[int] is rejected.
                                    if (fp.Count == rfp.Count &&
                                        Utility.TypeParametersEquals(fp, map, new ResolutionContext(ccObject), rfp, or.SubstitutionMap, new ResolutionContext(or.Object)))
                                    {
                                        goto failure;
                                    }
                                }
                            }
                        }

                    break;

                // Invalid objects.
                case CodeCompletionClassification.Field:
                case CodeCompletionClassification.Method:
                case CodeCompletionClassification.Property:
                case CodeCompletionClassification.Event:
                case CodeCompletionClassification.TypeParameter:
                case CodeCompletionClassification.Parameter:
                case CodeCompletionClassification.LocalVariable:
                case CodeCompletionClassification.SymbolOperator:
                case CodeCompletionClassification.CastOperator:
                case CodeCompletionClassification.Constructor:
                case CodeCompletionClassification.Destructor:
                case CodeCompletionClassification.TypeInitializer:
                    goto failure;

                // Only Indexer can succeed, because every other classification, listed or not,
                // goes to failure.
                default:
                    goto failure;

            }
            return true;
            // Both rejection paths meet here, so the caller receives a null map with false.
            failure:
            map = null;
            return false;
        }

        #endregion

        #endregion

    }
}
