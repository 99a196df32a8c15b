/*
 * Collects the parameters and local variables visible at a given text location into a
 * DefaultCodeCompletionResolution. Parameters are always passed on. A local is passed on only when
 * the location is after its start and, if it has an end of visibility, before that end or at it
 * when the end is inclusive. AddControl accepts a name only if it is new or was started under this
 * instance's own key, so a variable cannot join a name another controller already holds.
 */
namespace MELMEREN.CodeCompletion
{
    /// <summary>
    /// This type supports the CodeSmart infrastructure.
    /// </summary>
    internal sealed class ResolutionVariablesResult : ICodeCompletionResult, DefaultCodeCompletionResolution.IAddController
    {

        #region Creation

        /// <summary>
        /// Initializes a new instance of the <see cref="ResolutionVariablesResult"/> class.
        /// </summary>
        public ResolutionVariablesResult(DefaultCodeCompletionResolution resolution, TextLocation resolutionLocation, TypeSubstitutionMap scopeParentMap, TypeSubstitutionMap valueMap)
        {
            this.resolution = resolution;
            this.resolutionLocation = resolutionLocation;
            this.scopeParentMap = scopeParentMap;
            this.valueMap = valueMap;
        }
        private readonly DefaultCodeCompletionResolution resolution;
        private readonly TextLocation resolutionLocation;
        private readonly TypeSubstitutionMap scopeParentMap;
        private readonly TypeSubstitutionMap valueMap;
        private readonly object creationKey = new object();

        #endregion

        #region Methods

        public void Add(ICodeCompletionObject ccObject)
        {

            switch (ccObject.Classification)
            {

                // Parameters skip the location checks and go straight to the resolution.
                case CodeCompletionClassification.Parameter:
                    {
                        this.resolution.Add(ccObject, this);
                        break;
                    }

                // The start test is strict. For a local starting at position 50, a resolution
                // location of 51 passes, while 50 and 40 do not.
                case CodeCompletionClassification.LocalVariable:
                    {
                        // Determine if the variable is visible at this location.

                        // Check begin of variable.
                        if (TextLocation.Compare(this.resolutionLocation, ccObject.Location.Region.Start) > 0)
                        {
                            // Check end of variable visibility.
                            var visibleTo = ccObject.VisibleTo;
                            // A null VisibleTo sets no upper bound, so every location after the
                            // start qualifies.
                            if (visibleTo == null)
                            {
                                this.resolution.Add(ccObject, this);
                            }
                            else
                            {
                                // With an end at position 90, location 90 is admitted only when
                                // Including is true, and location 89 is admitted either way.
                                if ((visibleTo.Including ?
                                    TextLocation.Compare(this.resolutionLocation, visibleTo.Location) <= 0 :
                                    TextLocation.Compare(this.resolutionLocation, visibleTo.Location) < 0))
                                {
                                    this.resolution.Add(ccObject, this);
                                }
                            }
                        }

                        break;
                    }

            }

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
            // Accepted variables get a fresh map on scopeParentMap, and a name owned by another
            // key yields false with a null map.
            if (resolution == null || resolution.CreationKey == this.creationKey)
            {
                map = new TypeSubstitutionMap(this.scopeParentMap);
                return true;
            }
            map = null;
            return false;
        }

        #endregion

        #endregion
    }
}
