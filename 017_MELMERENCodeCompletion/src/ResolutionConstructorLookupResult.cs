/*
 * Gathers accessible constructors into a DefaultCodeCompletionResolution and serves as the add
 * controller that decides which of them to keep. Add filters by accessibility and hands the object
 * to the resolution, which calls back into AddControl with any entry that already exists for the
 * name. AddControl accepts only constructors whose formal parameter list does not match one
 * already collected. The creation key, scope map and accessibility resolver live in the base
 * class, where CollectAnotherTypeDeclaration can replace them, so one instance can sweep several
 * type declarations in turn.
 */
using System;
using MELMEREN.CodeCompletion;

namespace MELMEREN.CodeCompletion
{
    /// <summary>
    /// This type supports the NSDoc infrastructure.
    /// </summary>
    internal sealed class ResolutionConstructorLookupResult : ResolutionAbstractMemberLookupResult, DefaultCodeCompletionResolution.IAddController
    {

        #region Creation

        /// <summary>
        /// Initializes a new instance of the <see cref="ResolutionConstructorLookupResult"/> class.
        /// </summary>
        public ResolutionConstructorLookupResult(DefaultCodeCompletionResolution resolution, object initialCreationKey, TypeSubstitutionMap typeScopeMap, IAccessibilityResolver accessibilityResolver) : this(resolution)
        {
            // These assignments overwrite the null values that the chained constructor passed to
            // the base class.
            this.creationKey = initialCreationKey;
            this.typeScopeMap = typeScopeMap;
            this.accessibilityResolver = accessibilityResolver;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResolutionConstructorLookupResult"/> class.
        /// </summary>
        public ResolutionConstructorLookupResult(DefaultCodeCompletionResolution resolution) :
            base(resolution, null, null, null)
        {
        }

        #endregion

        #region Methods

        public override void Add(ICodeCompletionObject ccObject)
        {
            // The single-argument constructor leaves accessibilityResolver null, so the resolver
            // must come from the four-argument constructor or from CollectAnotherTypeDeclaration
            // before Add is called.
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
        /// Each accepted constructor gets a fresh map derived from the current typeScopeMap. A
        /// candidate fails when a constructor already under the name has the same parameter count
        /// and equal parameter types after substitution. For example, of two constructors each
        /// taking one int, whichever arrives first stays and the second is rejected.
        /// </summary>
        public bool AddControl(ICodeCompletionObject ccObject, DefaultCodeCompletionNameResolution resolution, out TypeSubstitutionMap map)
        {
            switch (ccObject.Classification)
            {

                // Constructors.
                case CodeCompletionClassification.Constructor:

                    // Generate substitution map.
                    map = new TypeSubstitutionMap(this.typeScopeMap);

                    // Determine if the signature collides with another constructor.
                    if (resolution != null && resolution.Count > 0)
                        foreach (ICodeCompletionObjectResolution nameResolution in resolution)
                        {
                            foreach (ObjectResolutionItem or in nameResolution)
                            {
                                if (or.Object.Classification == CodeCompletionClassification.Constructor)
                                {
                                    var fp = ccObject.FormalParameters;
                                    var rfp = or.Object.FormalParameters;
                                    // Counts are compared first, so the pairwise type comparison
                                    // runs only on lists of equal length. Each side is compared
                                    // under its own substitution map and its own resolution
                                    // context.
                                    if (fp.Count == rfp.Count && Utility.TypeParametersEquals(fp, map, new ResolutionContext(ccObject), rfp, or.SubstitutionMap, new ResolutionContext(or.Object)))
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
                case CodeCompletionClassification.Indexer:
                case CodeCompletionClassification.TypeParameter:
                case CodeCompletionClassification.Block:
                case CodeCompletionClassification.Parameter:
                case CodeCompletionClassification.LocalVariable:
                case CodeCompletionClassification.SymbolOperator:
                case CodeCompletionClassification.CastOperator:
                case CodeCompletionClassification.Destructor:
                case CodeCompletionClassification.TypeInitializer:
                    goto failure;

                // Every classification other than Constructor, listed above or not, ends at
                // failure.
                default:
                    goto failure;

            }
            return true;
            // On rejection the out map is cleared, so the caller receives null together with
            // false.
            failure:
            map = null;
            return false;
        }

        #endregion

        #endregion
    }
}
