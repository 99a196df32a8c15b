using System;

namespace MELMEREN.CodeCompletion // Top Namespace
{
    #region AbstractAliasCodeNode
    /// <summary>
    /// Base class for using alias and extern alias nodes.
    /// </summary>
    public abstract class AbstractAliasCodeNode : ObjectStubCodeNode
    {
        /// <inheritdoc/>
        public override ICodeCompletionAttributeSet Attributes
        {
            get
            {
                // Alias directives carry no attributes, so both alias kinds throw instead of
                // returning the empty set.
                throw new InvalidOperationException(string.Format("Not valid for '{0}'.", this));
            }
        }
    }
    #endregion AbstractAliasCodeNode

    #region UsingAliasCodeNode
    /// <summary>
    /// Represents a using alias directive.
    /// </summary>
    public class UsingAliasCodeNode : AbstractAliasCodeNode
    {
        private readonly string alias;
        private readonly GeneralName namespaceOrTypeName;

        #region Initializion

        /// <summary>
        /// Initializes a new instance of <see cref="UsingAliasCodeNode"/> for specified <paramref name="alias"/> and <i>namespace-or-type-name</i> of a using alias directive.
        /// </summary>
        /// <param name="alias">The alias to introduce.</param>
        /// <param name="namespaceOrTypeName">The namespace-or-type-name to alias.</param>
        /// <exception cref="ArgumentNullException"><paramref name="alias"/> or <paramref name="namespaceOrTypeName"/> is <c>null</c>.</exception>
        public UsingAliasCodeNode(string alias, GeneralName namespaceOrTypeName)
        {
            if (alias == null)
            {
                throw new ArgumentNullException("alias");
            }
            if (namespaceOrTypeName == null)
            {
                throw new ArgumentNullException("namespaceOrTypeName");
            }
            this.alias             = alias;
            this.namespaceOrTypeName = namespaceOrTypeName;
        }

        #endregion Initializion

        #region Further ObjectStubCodeNode Members

        /// <inheritdoc/>
        public override CodeCompletionClassification Classification
        {
            get
            {
                return CodeCompletionClassification.UsingAlias;
            }
        }

        /// <inheritdoc/>
        public override string Name
        {
            get
            {
                // The alias is the name that ListAliases compares against its filter.
                return alias;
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

        #endregion Further ObjectStubCodeNode Members
    }
    #endregion UsingAliasCodeNode

    #region ExternAliasCodeNode
    /// <summary>
    /// Represents an extern alias directive.
    /// </summary>
    public class ExternAliasCodeNode : AbstractAliasCodeNode
    {
        /// <summary>
        /// An extern alias only introduces a name, so unlike a using alias it has no
        /// NamespaceOrTypeName and keeps the base behaviour of throwing.
        /// </summary>
        private readonly string alias;

        #region Initializion

        /// <summary>
        /// Initializes a new instance of <see cref="ExternAliasCodeNode"/> for a specified <paramref name="alias"/> of an extern alias directive.
        /// </summary>
        /// <param name="alias">The alias to introduce.</param>
        /// <exception cref="ArgumentNullException"><paramref name="alias"/> is <c>null</c>.</exception>
        public ExternAliasCodeNode(string alias)
        {
            if (alias == null)
            {
                throw new ArgumentNullException("alias");
            }
            this.alias = alias;
        }

        #endregion Initializion

        #region Further ObjectStubCodeNode Members

        /// <inheritdoc/>
        public override CodeCompletionClassification Classification
        {
            get
            {
                return CodeCompletionClassification.ExternAlias;
            }
        }

        /// <inheritdoc/>
        public override string Name
        {
            get
            {
                return alias;
            }
        }

        #endregion Further ObjectStubCodeNode Members
    }
    #endregion ExternAliasCodeNode
}
