/*
 * Gathers the using-namespace directives reported to it, in the order they arrive, without writing
 * to any resolution. The caller can then check IsEmpty and enumerate them.
 */
using System.Collections.Generic;

namespace MELMEREN.CodeCompletion
{
    /// <summary>
    /// This type supports the CodeSmart infrastructure.
    /// </summary>
    internal sealed class ResolutionUsingNamespacesResult : ICodeCompletionResult
    {

        /// <summary>
        /// The list is created on the first match, and null means nothing has matched yet. IsEmpty
        /// and ToEnumerable both treat null as empty.
        /// </summary>
        private List<ICodeCompletionObject> result;

        #region Methods

        /// <summary>
        /// Gets a value indicating whether this method has matched any object.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                if (this.result == null)
                    return true;
                return this.result.Count == 0;
            }
        }

        public void Add(ICodeCompletionObject ccObject)
        {
            switch (ccObject.Classification)
            {

                case CodeCompletionClassification.UsingNamespace:
                    {
                        // Other classifications never allocate the list.
                        if (this.result == null)
                            this.result = new List<ICodeCompletionObject>();
                        this.result.Add(ccObject);
                        break;
                    }

            }
        }

        public IEnumerable<ICodeCompletionObject> ToEnumerable()
        {
            if (this.result != null)
            {
                // The count is read once when enumeration starts, so directives added during
                // iteration are not yielded.
                for (int i = 0, n = this.result.Count; i < n; i++)
                {
                    yield return this.result[i];
                }
            }
        }

        #endregion

    }
}
