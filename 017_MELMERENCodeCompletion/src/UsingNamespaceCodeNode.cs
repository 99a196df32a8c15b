using System;

namespace MELMEREN.CodeCompletion // Top Namespace
{
    #region UsingNamespaceCodeNode
    /// <summary>
    /// Represents a using namespace or type directive.
    /// </summary>
    public class UsingNamespaceCodeNode : ObjectStubCodeNode
    {
        private readonly GeneralName namespaceOrTypeName;

        #region Initializion

        /// <summary>
        /// Initializes a new instance of <see cref="UsingNamespaceCodeNode"/> for a specified <i>namespace-or-type-name</i> of a using namespace or type directive.
        /// </summary>
        /// <param name="namespaceOrTypeName">The namespace-or-type-name to open in scope.</param>
        /// <exception cref="ArgumentNullException"><paramref name="namespaceOrTypeName"/> is <see langword="null"/>.</exception>
        public UsingNamespaceCodeNode(GeneralName namespaceOrTypeName)
        {
            if (namespaceOrTypeName == null)
            {
                throw new ArgumentNullException("namespaceOrTypeName");
            }
            this.namespaceOrTypeName = namespaceOrTypeName;
        }

        #endregion Initializion

        #region Further ObjectStubCodeNode Members

        /// <inheritdoc/>
        public override CodeCompletionClassification Classification
        {
            get
            {
                // The name is not exposed; a directive is told apart by NamespaceOrTypeName, and
                // Name stays empty.
                return CodeCompletionClassification.UsingNamespace;
            }
        }

        /// <inheritdoc/>
        public override GeneralName NamespaceOrTypeName
        {
            get
            {
                return namespaceOrTypeName;
            }
        }

        /// <inheritdoc/>
        public override ICodeCompletionAttributeSet Attributes
        {
            get
            {
                // A using directive carries no attributes, so it throws instead of returning the
                // empty attribute set that the base class gives.
                throw new InvalidOperationException(string.Format("Not valid for '{0}'.", this));
            }
        }

        #endregion Further ObjectStubCodeNode Members
    }
    #endregion UsingNamespaceCodeNode
}
