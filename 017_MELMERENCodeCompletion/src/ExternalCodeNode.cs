using System;

namespace MELMEREN.CodeCompletion // Top Namespace
{
    #region StaticParentObjectProvider
    /// <summary>
    /// Provides an implementation of <see cref="IParentObjectProvider"/> where the contained parent object is static.
    /// </summary>
    public sealed class StaticParentObjectProvider : IParentObjectProvider
    {
        private readonly ICodeCompletionObject parentObject;

        /// <summary>
        /// Initializes an instance of <see cref="StaticParentObjectProvider"/> with a specified parent object.
        /// </summary>
        /// <param name="parentObject">The <see cref="ICodeCompletionObject"/> that functions as parent object. May not be <c>null</c>.</param>
        /// <exception cref="ArgumentNullException"><paramref name="parentObject"/> is <c>null</c>.</exception>
        public StaticParentObjectProvider(ICodeCompletionObject parentObject)
        {
            // Rejected here so that ParentObject never returns null later.
            if (parentObject == null)
            {
                throw new ArgumentNullException("parentObject");
            }
            this.parentObject = parentObject;
        }

        /// <inheritdoc/>
        public ICodeCompletionObject ParentObject
        {
            get
            {
                return parentObject;
            }
        }
    }
    #endregion StaticParentObjectProvider

    #region ExternalParentNode
    /// <summary>
    /// Extension node serving as an external parent to an <see cref="IContained"/> tree.
    /// </summary>
    /// <seealso cref="IParentObjectProvider"/>
    public class ExternalParentCodeNode : ExtensionCodeNode
    {
        /// <summary>
        /// The provider is asked on each request, so a non-static provider can hand out a different
        /// parent over time.
        /// </summary>
        private readonly IParentObjectProvider parentObjectProvider;

        /// <summary>
        /// Initializes an instance of <see cref="ExternalParentCodeNode"/> giving an <see cref="IParentObjectProvider"/>.
        /// </summary>
        /// <param name="parentObjectProvider">The <see cref="IParentObjectProvider"/>. May not be <c>null</c>.</param>
        /// <exception cref="ArgumentNullException"><paramref name="parentObjectProvider"/> is <c>null</c>.</exception>
        public ExternalParentCodeNode(IParentObjectProvider parentObjectProvider)
        {
            if (parentObjectProvider == null)
            {
                throw new ArgumentNullException("parentObjectProvider");
            }
            this.parentObjectProvider = parentObjectProvider;
        }

        /// <summary>
        /// Initializes an instance of <see cref="ExternalParentCodeNode"/> giving an <see cref="ICodeCompletionObject"/> that has to be provided as parent to the linked <see cref="IContained"/>.
        /// </summary>
        /// <param name="parentObject">The <see cref="ICodeCompletionObject"/>, to be used on request of external parent. May not be <c>null</c>.</param>
        /// <exception cref="ArgumentNullException"><paramref name="parentObject"/> is <c>null</c>.</exception>
        public ExternalParentCodeNode(ICodeCompletionObject parentObject)
            : this(new StaticParentObjectProvider(parentObject))
        {
        }

        /// <inheritdoc/>
        public override ICodeCompletionObject NearestCCObject
        {
            get
            {
                // This returns the provider's object instead of asking ParentNode, so a tree hung
                // under this node sees the external parent as its nearest object, even if this
                // node is attached elsewhere.
                return parentObjectProvider.ParentObject;
            }
        }
    }
    #endregion ExternalParentNode

    #region ExternalContainerCodeNode
    /// <summary>
    /// Extension node serving as an external container to other head nodes.
    /// </summary>
    public class ExternalContainerCodeNode : ExtensionCodeNode
    {
        /// <summary>
        /// May be null and may be swapped at any time through the setter; every List method copies
        /// the field first and tests that copy.
        /// </summary>
        private IContainerExtension containerExtension;

        /// <summary>
        /// Initializes an instance of <see cref="ExternalContainerCodeNode"/>.
        /// </summary>
        /// <param name="containerExtension">An <see cref="IContainerExtension"/> providing the container services.</param>
        public ExternalContainerCodeNode(IContainerExtension containerExtension)
        {
            // Null is accepted here, and then only this node's own children are listed.
            this.containerExtension = containerExtension;
        }

        /// <summary>
        /// Gets or sets the <see cref="IContainerExtension"/> providing the container services.
        /// </summary>
        public IContainerExtension ContainerExtension
        {
            get
            {
                return containerExtension;
            }
            set
            {
                containerExtension = value;
            }
        }

        #region Find Member Overrides

        #region UsingNamespace

        /// <inheritdoc/>
        public override void ListUsingNamespaces(ICodeCompletionResult result)
        {
            // Own children are listed before those of the external container, so results keep that
            // order.
            base.ListUsingNamespaces(result);
            // Reading the field once means a concurrent setter cannot slip a null between the test
            // and the call.
            IContainerExtension containerSnapshot = this.containerExtension;
            if (containerSnapshot != null)
            {
                containerSnapshot.ListUsingNamespaces(result);
            }
        }

        #endregion UsingNamespace

        #region Alias

        /// <inheritdoc/>
        public override void ListAliases(string nameFilter, ICodeCompletionResult result)
        {
            base.ListAliases(nameFilter, result);
            IContainerExtension containerSnapshot = this.containerExtension;
            if (containerSnapshot != null)
            {
                containerSnapshot.ListAliases(nameFilter, result);
            }
        }

        #endregion Alias

        #region Namespace

        /// <inheritdoc/>
        public override void ListNamespaces(string nameFilter, ICodeCompletionResult result)
        {
            base.ListNamespaces(nameFilter, result);
            IContainerExtension containerSnapshot = this.containerExtension;
            if (containerSnapshot != null)
            {
                containerSnapshot.ListNamespaces(nameFilter, result);
            }
        }

        #endregion Namespace

        #region NamespaceOrType

        /// <inheritdoc/>
        public override void ListTypes(string nameFilter, ICodeCompletionResult result)
        {
            base.ListTypes(nameFilter, result);
            IContainerExtension containerSnapshot = this.containerExtension;
            if (containerSnapshot != null)
            {
                containerSnapshot.ListTypes(nameFilter, result);
            }
        }

        #endregion NamespaceOrType

        #region NontypeMember

        /// <inheritdoc/>
        public override void ListNontypeMembers(string nameFilter, ICodeCompletionResult result)
        {
            base.ListNontypeMembers(nameFilter, result);
            IContainerExtension containerSnapshot = this.containerExtension;
            if (containerSnapshot != null)
            {
                containerSnapshot.ListNontypeMembers(nameFilter, result);
            }
        }

        #endregion NontypeMember

        #region Variable

        /// <inheritdoc/>
        public override void ListVariables(string nameFilter, ICodeCompletionResult result)
        {
            base.ListVariables(nameFilter, result);
            IContainerExtension containerSnapshot = this.containerExtension;
            if (containerSnapshot != null)
            {
                containerSnapshot.ListVariables(nameFilter, result);
            }
        }

        #endregion Variable

        #endregion Find Member Overrides
    }
    #endregion ExternalContainerCodeNode
}
