using System;
using System.Collections.Generic;
using MELMEREN.SourceCode;

namespace MELMEREN.CodeCompletion // Top Namespace
{
    #region CodeNode
    /// <summary>
    /// Base of all code node classes.
    /// </summary>
    public abstract class CodeNode
    {
        /// <summary>
        /// Starts as TextRegion.Empty, so a node whose region is never set only matches Find at the
        /// coordinates of that empty region.
        /// </summary>
        private TextRegion region = TextRegion.Empty;

        #region Regions

        /// <summary>
        /// Gets or sets the <see cref="TextRegion"/> of the code node.
        /// </summary>
        public TextRegion Region
        {
            get
            {
                return region;
            }
            set
            {
                region = value;
            }
        }

        #endregion Regions

        #region Container Functionality

        /// <summary>
        /// Created lazily by Add, so a node without children costs no list, and every reader must
        /// treat null as "no children".
        /// </summary>
        List<CodeNode> subNodes;
        /// <summary>
        /// Set only by Add and never cleared, so a node can be attached to a parent just once.
        /// </summary>
        CodeNode       parentNode;

        /// <summary>
        /// Gets the enclosing (direct parent) <see cref="CodeNode"/> (or <see langword="null"/> if the node is not a member of another).
        /// </summary>
        public CodeNode ParentNode
        {
            get
            {
                return parentNode;
            }
        }

        /// <summary>
        /// Gets the nearest enclosing <see cref="ICodeCompletionObject"/> (or <see langword="null"/> if the node is not a member of another).
        /// </summary>
        public abstract ICodeCompletionObject NearestCCObject
        {
            get;
        }

        /// <summary>
        /// Adds a <see cref="CodeNode"/> to the list of member nodes.
        /// </summary>
        /// <remarks>
        /// <para>The node may not be a member of another <see cref="CodeNode"/> when calling this method.</para>
        /// </remarks>
        public virtual void Add(CodeNode node)
        {
            if (node == null)
            {
                throw new ArgumentNullException("node");
            }
            // Checking the parent first keeps the tree a strict tree: one node under two parents
            // would make ParentNode and the Find walk disagree.
            if (node.parentNode != null)
            {
                throw new ArgumentException("CodeNode already a member of another CodeNode", "node");
            }
            (subNodes ?? (subNodes = new List<CodeNode>(4))).Add(node);
            // The parent is set after the list insert, so a node is linked only once its parent
            // really holds it.
            node.parentNode = this;
        }

        /// <summary>
        /// Gets the number of member nodes.
        /// </summary>
        public int Count
        {
            get
            {
                // With no children yet, Count is 0 rather than throwing.
                if (subNodes == null)
                {
                    return 0;
                }
                return subNodes.Count;
            }
        }

        /// <summary>
        /// Gets the member node with the specified index.
        /// </summary>
        public CodeNode this[int index]
        {
            get
            {
                // With no children there is no list to index into, so any index fails the same way
                // an out-of-range index does.
                if (subNodes == null)
                {
                    throw new IndexOutOfRangeException();
                }
                return subNodes[index];
            }
        }

        /// <summary>
        /// Finds a node at the specified <paramref name="coordinates"/>.
        /// </summary>
        /// <seealso cref="FindExcludesRegionEnd"/>
        /// <seealso cref="Region"/>
        public CodeNode Find(TextCoordinates coordinates)
        {
            // A node matches only when the coordinates fall inside its region; the end bound is
            // inclusive unless FindExcludesRegionEnd says otherwise.
            if (coordinates >= region.Start.Coordinates)
            {
                if (FindExcludesRegionEnd ? coordinates < region.End.Coordinates : coordinates <= region.End.Coordinates)
                {
                    if (subNodes != null)
                    {
                        // Children are tried in insertion order and the first hit wins, so with
                        // overlapping child regions the earlier child takes the position.
                        foreach (CodeNode childNode in subNodes)
                        {
                            CodeNode foundNode = childNode.Find(coordinates);
                            if (foundNode != null)
                            {
                                return foundNode;
                            }
                        }
                    }
                    // No child covers the coordinates, so the deepest match is this node itself.
                    return this;
                }
            }
            // Coordinates outside the region give null, which lets the parent go on to its next
            // child.
            return null;
        }

        /// <summary>
        /// For some kind of node, may be overridden to return <c>true</c>.
        /// Defaults to <c>false</c>.
        /// </summary>
        /// <remarks>
        /// This will mainly have an effect on the <c>Find</c> method.
        /// </remarks>
        protected virtual bool FindExcludesRegionEnd
        {
            get
            {
                // An inclusive end lets a caret sitting just after a node's last character still
                // find that node.
                return false;
            }
        }

        #region Find Member

        #region UsingNamespace

        /// <summary>
        /// Finds all <see cref="ICodeCompletionObject"/>s that are <see cref="CodeCompletionClassification.UsingNamespace"/>s.
        /// </summary>
        /// <exception cref="ArgumentNullException"><paramref name="result"/> is <c>null</c>.</exception>
        public virtual void ListUsingNamespaces(ICodeCompletionResult result)
        {
            if (subNodes != null)
            {
                foreach (CodeNode childNode in subNodes)
                {
                    ExtensionCodeNode localExtension = childNode as ExtensionCodeNode;
                    // Extension children are searched through instead of being reported, so what
                    // they hold counts as if it sat directly in this node.
                    if (localExtension != null)
                    {
                        localExtension.ListUsingNamespaces(result);
                    }
                    else
                    {
                        UsingNamespaceCodeNode usingNamespace = childNode as UsingNamespaceCodeNode;
                        if (usingNamespace != null)
                        {
                            // Null results are not checked here, so a null result throws
                            // NullReferenceException only once a matching child is found; with no
                            // children nothing throws.
                            result.Add(usingNamespace);
                        }
                    }
                }
            }
        }

        #endregion UsingNamespace

        #region Alias

        /// <summary>
        /// Finds all <see cref="ICodeCompletionObject"/>s that are <see cref="CodeCompletionClassification.UsingAlias"/>es or <see cref="CodeCompletionClassification.ExternAlias"/>es.
        /// </summary>
        /// <exception cref="ArgumentNullException"><paramref name="result"/> is <c>null</c>.</exception>
        public virtual void ListAliases(string nameFilter, ICodeCompletionResult result)
        {
            if (subNodes != null)
            {
                foreach (CodeNode childNode in subNodes)
                {
                    ExtensionCodeNode localExtension = childNode as ExtensionCodeNode;
                    if (localExtension != null)
                    {
                        localExtension.ListAliases(nameFilter, result);
                    }
                    else
                    {
                        AbstractAliasCodeNode alias = childNode as AbstractAliasCodeNode;
                        if (alias != null)
                        {
                            // A null filter lists every alias; otherwise the name must match
                            // exactly, including case.
                            if (nameFilter == null || nameFilter == alias.Name)
                            {
                                result.Add(alias);
                            }
                        }
                    }
                }
            }
        }

        #endregion Alias

        #region TypeParameter

        /// <summary>
        /// Finds all <see cref="ICodeCompletionObject"/>s that are <see cref="CodeCompletionClassification.TypeParameter"/>s.
        /// </summary>
        /// <exception cref="ArgumentNullException"><paramref name="result"/> is <c>null</c>.</exception>
        public virtual void ListTypeParameters(string nameFilter, ICodeCompletionResult result)
        {
            if (subNodes != null)
            {
                // Unlike the other List methods, extension children are not searched here, so type
                // parameters count only when they are direct children.
                foreach (CodeNode childNode in subNodes)
                {
                    TypeParameterCodeNode typeParameter = childNode as TypeParameterCodeNode;
                    if (typeParameter != null)
                    {
                        if (nameFilter == null || nameFilter == typeParameter.Name)
                        {
                            result.Add(typeParameter);
                        }
                    }
                }
            }
        }

        #endregion TypeParameter

        #region Namespace

        /// <summary>
        /// Finds all <see cref="ICodeCompletionObject"/>s that are <see cref="CodeCompletionClassification.Namespace"/>s.
        /// </summary>
        /// <exception cref="ArgumentNullException"><paramref name="result"/> is <c>null</c>.</exception>
        public virtual void ListNamespaces(string nameFilter, ICodeCompletionResult result)
        {
            if (subNodes != null)
            {
                foreach (CodeNode childNode in subNodes)
                {
                    ExtensionCodeNode localExtension = childNode as ExtensionCodeNode;
                    if (localExtension != null)
                    {
                        localExtension.ListNamespaces(nameFilter, result);
                    }
                    else
                    {
                        NamespaceCodeNode nsCCNode = childNode as NamespaceCodeNode;
                        if (nsCCNode != null)
                        {
                            // The reported object is the namespace's TopObject, so for a dotted
                            // declaration the outermost partial is listed and compared by its
                            // first identifier.
                            ICodeCompletionObject topObject = nsCCNode.TopObject;
                            if (nameFilter == null || nameFilter == topObject.Name)
                            {
                                result.Add(topObject);
                            }
                        }
                    }
                }
            }
        }

        #endregion Namespace

        #region NamespaceOrType

        /// <summary>
        /// Finds all <see cref="ICodeCompletionObject"/>s that are type declarations (<see cref="TypeCodeNode"/>s).
        /// </summary>
        /// <exception cref="ArgumentNullException"><paramref name="result"/> is <c>null</c>.</exception>
        public virtual void ListTypes(string nameFilter, ICodeCompletionResult result)
        {
            if (subNodes != null)
            {
                foreach (CodeNode childNode in subNodes)
                {
                    ExtensionCodeNode localExtension = childNode as ExtensionCodeNode;
                    if (localExtension != null)
                    {
                        localExtension.ListTypes(nameFilter, result);
                    }
                    else
                    {
                        TypeCodeNode typeCCNode = childNode as TypeCodeNode;
                        if (typeCCNode != null)
                        {
                            if (nameFilter == null || nameFilter == typeCCNode.Name)
                            {
                                result.Add(typeCCNode);
                            }
                        }
                    }
                }
            }
        }

        #endregion NamespaceOrType

        #region NontypeMember

        /// <summary>
        /// Finds all <see cref="ICodeCompletionObject"/>s that are members but no <see cref="NamespaceCodeNode"/> or <see cref="TypeCodeNode"/>.
        /// </summary>
        /// <exception cref="ArgumentNullException"><paramref name="result"/> is <c>null</c>.</exception>
        public virtual void ListNontypeMembers(string nameFilter, ICodeCompletionResult result)
        {
            if (subNodes != null)
            {
                foreach (CodeNode childNode in subNodes)
                {
                    ExtensionCodeNode localExtension = childNode as ExtensionCodeNode;
                    if (localExtension != null)
                    {
                        localExtension.ListNontypeMembers(nameFilter, result);
                    }
                    else
                    {
                        // Only AbstractNontypeMemberCodeNode children count, so namespaces and
                        // types stay out of this list.
                        AbstractNontypeMemberCodeNode member = childNode as AbstractNontypeMemberCodeNode;
                        if (member != null)
                        {
                            if (nameFilter == null || nameFilter == member.Name)
                            {
                                result.Add(member);
                            }
                        }
                    }
                }
            }
        }

        #endregion NontypeMember

        #region Variable

        /// <summary>
        /// Finds all <see cref="ICodeCompletionObject"/>s that are <see cref="CodeCompletionClassification.Variable"/>s.
        /// </summary>
        /// <exception cref="ArgumentNullException"><paramref name="result"/> is <c>null</c>.</exception>
        public virtual void ListVariables(string nameFilter, ICodeCompletionResult result)
        {
            if (subNodes != null)
            {
                foreach (CodeNode childNode in subNodes)
                {
                    ExtensionCodeNode localExtension = childNode as ExtensionCodeNode;
                    if (localExtension != null)
                    {
                        localExtension.ListVariables(nameFilter, result);
                    }
                    else
                    {
                        AbstractVariableCodeNode variable = childNode as AbstractVariableCodeNode;
                        if (variable != null)
                        {
                            if (nameFilter == null || nameFilter == variable.Name)
                            {
                                result.Add(variable);
                            }
                        }
                    }
                }
            }
        }

        #endregion Variable

        #endregion Find Member

        #endregion Container Functionality
    }
    #endregion CodeNode
}
