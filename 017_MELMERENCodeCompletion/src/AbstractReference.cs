using System.Reflection;

namespace MELMEREN.CodeCompletion // Top Namespace
{
    #region AbstractReference
    /// <summary>
    /// Base class for implementation of <see cref="ICodeCompletionReference"/>, supporting different <see cref="CodeCompletionReferenceCategory"/>.
    /// </summary>
    public abstract class AbstractReference : ICodeCompletionReference
    {
        /// <summary>
        /// Initializes a new instance of <see cref="AbstractReference"/>.
        /// </summary>
        protected AbstractReference()
        {
        }

        #region ICodeCompletionReference Members

        /// <inheritdoc/>
        public abstract CodeCompletionReferenceCategory Category
        {
            get;
        }

        /// <inheritdoc/>
        public abstract AssemblyName AssemblyName
        {
            get;
        }

        #endregion
    }
    #endregion AbstractReference
}
