/*
 * Feeds using aliases and extern aliases into a DefaultCodeCompletionResolution and acts as its
 * own add controller. Every alias it adds shares one creation key fixed at construction. Names
 * this instance started can therefore keep gathering aliases, while a name first created under
 * another controller's key turns them away.
 */
namespace MELMEREN.CodeCompletion
{
    /// <summary>
    /// This type supports the CodeSmart infrastructure.
    /// </summary>
    internal sealed class ResolutionAliasesResult : ICodeCompletionResult, DefaultCodeCompletionResolution.IAddController
    {

        #region Creation

        /// <summary>
        /// Initializes a new instance of the <see cref="ResolutionAliasesResult"/> class.
        /// </summary>
        public ResolutionAliasesResult(DefaultCodeCompletionResolution resolution)
        {
            this.resolution = resolution;
        }
        private readonly DefaultCodeCompletionResolution resolution;
        private readonly object creationKey = new object();

        #endregion

        #region Methods

        public void Add(ICodeCompletionObject ccObject)
        {
            switch (ccObject.Classification)
            {

                // Only the two alias classifications get through; every other object reported to
                // this result is ignored.
                case CodeCompletionClassification.UsingAlias:
                case CodeCompletionClassification.ExternAlias:

                    this.resolution.Add(ccObject, this);
                    break;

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
            // A new name, or one created under this instance's own key, accepts the alias with the
            // empty substitution map. A name owned by another key rejects it and sets the map to
            // null.
            if (resolution == null || resolution.CreationKey == this.creationKey)
            {

                map = TypeSubstitutionMap.EmptyMap;
                return true;
            }
            map = null;
            return false;
        }

        #endregion

        #endregion
    }
}
