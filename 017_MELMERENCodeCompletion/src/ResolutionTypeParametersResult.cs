/*
 * Collects type parameters into a DefaultCodeCompletionResolution under a creation key supplied by
 * the caller. Add passes on only TypeParameter objects. AddControl then keeps each name within one
 * key to parameters sharing one parent, so a same-named parameter of a different declaration is
 * refused.
 */
using System;

namespace MELMEREN.CodeCompletion
{
    /// <summary>
    /// This type supports the CodeSmart infrastructure.
    /// </summary>
    internal sealed class ResolutionTypeParametersResult : ICodeCompletionResult, DefaultCodeCompletionResolution.IAddController
    {

        #region Creation

        /// <summary>
        /// Initializes a new instance of the <see cref="ResolutionTypeParametersResult"/> class.
        /// </summary>
        public ResolutionTypeParametersResult(DefaultCodeCompletionResolution resolution, object creationKey, TypeSubstitutionMap scopeParentMap)
        {
            this.resolution = resolution;
            this.creationKey = creationKey;
            this.scopeParentMap = scopeParentMap;
        }
        private readonly DefaultCodeCompletionResolution resolution;
        private readonly object creationKey;
        private readonly TypeSubstitutionMap scopeParentMap;

        #endregion

        #region Methods

        public void Add(ICodeCompletionObject ccObject)
        {
            var classification = ccObject.Classification;
            if (!(classification == CodeCompletionClassification.TypeParameter))
                return;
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
            // A name seen for the first time is accepted outright.
            if (resolution == null)
                return accept(out map);
            // A name created under another key, compared by reference, is closed to these
            // parameters.
            if (resolution.CreationKey != this.creationKey)
                return reject(out map);
            // A name entry that holds nothing yet accepts the parameter as well.
            if (resolution.Count == 0)
                return accept(out map);
            var r = resolution.Representant;
            if (r.Count == 0)
                return accept(out map);
            // The candidate's Parent is compared by reference with the Parent of the name's
            // representant item, so only parameters declared by that same parent join.
            if (r.Representant.Object.Parent != ccObject.Parent)
                return reject(out map);
            return accept(out map);
        }

        /// <summary>
        /// Each accepted parameter gets a fresh map on scopeParentMap.
        /// </summary>
        private bool accept(out TypeSubstitutionMap map)
        {
            map = new TypeSubstitutionMap(this.scopeParentMap);
            return true;
        }

        /// <summary>
        /// Rejection always returns false with a null map.
        /// </summary>
        private bool reject(out TypeSubstitutionMap map)
        {
            map = null;
            return false;
        }

        #endregion

        #endregion
    }
}
