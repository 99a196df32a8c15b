/*
 * Models a namespace declaration as a completion object, splitting a dotted name into a chain of
 * private PartialNamespace objects that ends in this node. The GeneralName constructor has
 * BuildPartials create one PartialNamespace per leading identifier, each linked to the next
 * through subNamespace. It keeps the last identifier as this node's name, records the outermost
 * link as TopObject and records the innermost link as explicitParent. Parent lookups run upward
 * from this node through the partials; the outermost partial, whose stored parent is this node,
 * reports this node's tree parent instead. FullName walks the same chain downward from TopObject.
 */
using System;
using System.Collections.Generic;

namespace MELMEREN.CodeCompletion // Top Namespace
{
    #region NamespaceCodeNode
    /// <summary>
    /// Represents a namespace declaration.
    /// </summary>
    public class NamespaceCodeNode : ObjectStubCodeNode, ICodeCompletionContainer
    {
        /// <summary>
        /// Holds only the last identifier of the declared name; the leading identifiers live in the
        /// PartialNamespace chain.
        /// </summary>
        private readonly string name;
        /// <summary>
        /// Outermost object of the chain: the first PartialNamespace for a dotted name, or this
        /// node itself for a single identifier.
        /// </summary>
        private readonly ICodeCompletionObject topObject;
        /// <summary>
        /// Innermost PartialNamespace, returned as Parent in place of the tree parent; null when
        /// the name has no dots.
        /// </summary>
        private readonly ICodeCompletionObject explicitParent;

        #region Initializion

        /// <summary>
        /// Initializes a new instance of <see cref="NamespaceCodeNode"/> for a specified <i>qualified-identifier</i> of a namespace declaration.
        /// </summary>
        /// <param name="name">The <i>qualified-identifier</i> (within a namespace declaration).</param>
        /// <exception cref="ArgumentNullException"><paramref name="name"/> is <see langword="null"/>.</exception>
        /// <exception cref="ArgumentException"><see cref="GeneralName.Alias"/> member of <paramref name="name"/> is not empty.</exception>
        public NamespaceCodeNode(GeneralName name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            // Only a plain qualified identifier is accepted; a name carrying an alias part is
            // rejected before any partial is built.
            if (name.Alias.Length > 0)
            {
                throw new ArgumentException("Invalid name format.", "name");
            }
            // Passing this node both as the deepest end and as the first parent makes the
            // outermost partial point back here, which PartialNamespace.Parent and Location then
            // resolve to this node's tree parent. For a chain yielding A, then B, then C: partial
            // A gets this node as parent, partial B gets A as parent, the name becomes C,
            // explicitParent is B and TopObject is A.
            topObject = PartialNamespace.BuildPartials(name, this, this, out this.name, out explicitParent);
        }

        /// <summary>
        /// Initializes a new instance of <see cref="NamespaceCodeNode"/> for a specified <i>undotted-identifier</i> of a namespace declaration.
        /// </summary>
        /// <param name="name">The <i>undotted-identifier</i> of a namespace declaration (not being nested).</param>
        /// <exception cref="ArgumentNullException"><paramref name="name"/> is <see langword="null"/>.</exception>
        public NamespaceCodeNode(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            this.name       = name;
            // A single identifier needs no partials, so the node is its own top object and Parent
            // falls back to the tree parent.
            this.topObject  = this;
            this.explicitParent = null;
        }

        #endregion Initializion

        /// <summary>
        /// Gets the composed namespace node (nested one or single one if <see cref="NamespaceCodeNode(string)"/> constructor is used) of the this composed node.
        /// </summary>
        public ICodeCompletionObject TopObject
        {
            get
            {
                return topObject;
            }
        }

        /// <summary>
        /// Gets the full namespace name as array of its single identifiers (all on the fly)
        /// </summary>
        public string[] FullName
        {
            get
            {
                // Rebuilt on each read by walking the chain, e.g. [A, B, C] for the three-part
                // example or a one-element array for an undotted name.
                return PartialNamespace.GetFullName(topObject);
            }
        }
        
        #region PartialNamespace class

        /// <summary>
        /// One leading identifier of a dotted namespace name, acting as a namespace completion
        /// object whose only member is the next link.
        /// </summary>
        private class PartialNamespace : ICodeCompletionObject, IHasCodeCompletionClassification, ICodeCompletionContainer
        {
            private readonly string name;
            private readonly ICodeCompletionObject parent;
            /// <summary>
            /// Next link, set right after construction by BuildPartials; either another partial or
            /// the owning NamespaceCodeNode.
            /// </summary>
            private ICodeCompletionObject subNamespace;

            private PartialNamespace(string name, ICodeCompletionObject parent)
            {
                this.name = name;
                this.parent = parent;
            }

            public static ICodeCompletionObject BuildPartials(QualName name, ICodeCompletionObject deepest, ICodeCompletionObject parent, out string deepestName, out ICodeCompletionObject explicitParent)
            {
                SimpleName simpleName = name.Name;
                // Generic arguments are refused anywhere in a namespace name; each recursion level
                // checks its own identifier.
                if (simpleName.TypeArguments.Count > 0)
                {
                    throw new ArgumentException("Invalid name format.", "name");
                }
                QualName tail = name.Tail;
                // End of the name: the identifier goes to the deepest node, and explicitParent
                // stays null so the level above can claim it.
                if (tail == null)
                {
                    deepestName = simpleName.Identifier;
                    explicitParent = null;
                    return deepest;
                }
                PartialNamespace partial = new PartialNamespace(simpleName.Identifier, parent);
                // The new partial is passed as parent for the rest of the name, so each link's
                // parent is the one before it.
                partial.subNamespace = PartialNamespace.BuildPartials(tail, deepest, partial, out deepestName, out explicitParent);
                // Only the level directly above the end finds explicitParent still null, so it
                // ends up as the innermost partial; outer levels keep that value.
                if (explicitParent == null)
                {
                    explicitParent = partial;
                }
                return partial;
            }

            public static string[] GetFullName(ICodeCompletionObject topObj)
            {
                List<string> names = null;
                while (true)
                {
                    // Collects identifiers from the outermost partial downward until the first
                    // object that is not a partial, which is the NamespaceCodeNode.
                    PartialNamespace partial = topObj as PartialNamespace;
                    if (partial == null)
                    {
                        break;
                    }
                    if (names == null)
                    {
                        names = new List<string>();
                    }
                    names.Add(partial.name);
                    topObj = partial.subNamespace;
                }
                // The loop stops on the deepest node, whose identifier always comes last in the
                // array.
                NamespaceCodeNode nsNode = topObj as NamespaceCodeNode;
                if (names == null)
                {
                    return new string[] { nsNode.name };
                }
                names.Add(nsNode.name);
                return names.ToArray();
            }

            #region ICodeCompletionObject Members

            public ICompilationUnitSegmentRegion Location
            {
                get
                {
                    // Only the outermost partial stores a NamespaceCodeNode as parent. That
                    // partial takes its location from the node's tree parent, because the node's
                    // own Location asks its Parent, which leads back into this chain and would
                    // recurse without end. Inner partials use the location of the partial above.
                    NamespaceCodeNode nsNode = parent as NamespaceCodeNode;
                    if (nsNode == null)
                    {
                        return parent.Location;
                    }
                    ICodeCompletionObject nsParent = nsNode.RegularParent;
                    if (nsParent == null)
                    {
                        // A namespace node with no enclosing object cannot supply a location for
                        // its chain.
                        throw new InvalidOperationException();
                    }
                    return nsParent.Location;
                }
            }

            public ICodeCompletionObject Parent
            {
                get
                {
                    NamespaceCodeNode nsNode = parent as NamespaceCodeNode;
                    // Same redirection as Location, so walking Parent upward from the deepest node
                    // passes through every partial and then leaves the chain at the declaration's
                    // enclosing object.
                    return nsNode == null ? parent : nsNode.RegularParent;
                }
            }

            public CodeCompletionClassification Classification
            {
                get
                {
                    return CodeCompletionClassification.Namespace;
                }
            }

            public string Name
            {
                get
                {
                    return name;
                }
            }

            public ICodeCompletionParameters TypeParameters
            {
                get
                {
                    return AbstractCodeCompletionParameters.EmptyParameters;
                }
            }

            public GeneralName ExplicitlyImplementedInterface
            {
                get
                {
                    // Members that do not apply to a namespace throw, as the defaults of
                    // ObjectStubCodeNode do.
                    throw new InvalidOperationException(string.Format("Not valid for '{0}'.", this));
                }
            }

            public ICodeCompletionBaseTypes BaseTypes
            {
                get
                {
                    throw new InvalidOperationException(string.Format("Not valid for '{0}'.", this));
                }
            }

            public ICodeCompletionContainer Container
            {
                get
                {
                    // A partial serves as its own container for the member searches below.
                    return this;
                }
            }

            public GeneralName NamespaceOrTypeName
            {
                get
                {
                    throw new InvalidOperationException(string.Format("Not valid for '{0}'.", this));
                }
            }

            public ITypeLiteral Type
            {
                get
                {
                    throw new InvalidOperationException(string.Format("Not valid for '{0}'.", this));
                }
            }

            public ICodeCompletionParameters FormalParameters
            {
                get
                {
                    throw new InvalidOperationException(string.Format("Not valid for '{0}'.", this));
                }
            }

            public ICodeCompletionConstraints Constraints
            {
                get
                {
                    throw new InvalidOperationException(string.Format("Not valid for '{0}'.", this));
                }
            }

            public CodeCompletionAdditionals Additionals
            {
                get
                {
                    // Namespace links are always reported as public.
                    return CodeCompletionAdditionals.VisibilityPublic;
                }
            }

            public ICodeCompletionBoundary VisibleTo
            {
                get
                {
                    throw new InvalidOperationException(string.Format("Not valid for '{0}'.", this));
                }
            }

            public ICodeCompletionAttributeSet Attributes
            {
                get
                {
                    throw new InvalidOperationException(string.Format("Not valid for '{0}'.", this));
                }
            }

            ICountedEnumerable<ICodeCompletionReference> ICodeCompletionObject.References
            {
                get
                {
                    throw new InvalidOperationException(string.Format("Not valid for '{0}'.", this));
                }
            }

            public System.Xml.XmlReader XmlDocumentation
            {
                get
                {
                    return null;
                }
            }

            public object UnderlyingObject
            {
                get
                {
                    return this;
                }
            }

            #endregion ICodeCompletionObject Members

            #region Member Finding

            /// <summary>
            /// A partial holds no directives, aliases, type parameters, types, members or
            /// variables, so these searches add nothing.
            /// </summary>
            public void ListUsingNamespaces(ICodeCompletionResult result)
            {
            }

            public void ListAliases(string nameFilter, ICodeCompletionResult result)
            {
            }

            public void ListTypeParameters(string nameFilter, ICodeCompletionResult result)
            {
            }

            public void ListNamespaces(string nameFilter, ICodeCompletionResult result)
            {
                // The only member of a partial is its next link, filtered by that link's name; for
                // A.B.C, partial A yields B and partial B yields the node named C.
                if (nameFilter == null || nameFilter == subNamespace.Name)
                {
                    result.Add(subNamespace);
                }
            }

            public void ListTypes(string nameFilter, ICodeCompletionResult result)
            {
            }

            public void ListNontypeMembers(string nameFilter, ICodeCompletionResult result)
            {
            }

            public void ListVariables(string nameFilter, ICodeCompletionResult result)
            {
            }

            #endregion Member Finding
        }

        #endregion PartialNamespace class

        #region Further ObjectStubCodeNode Members

        /// <summary>
        /// The tree parent, bypassing the explicitParent redirection; partials use it to step out
        /// of the chain.
        /// </summary>
        private ICodeCompletionObject RegularParent
        {
            get
            {
                return base.Parent;
            }
        }

        /// <inheritdoc/>
        public override ICodeCompletionObject Parent
        {
            get
            {
                // Lets the deepest node report its innermost partial as parent, so the dotted name
                // forms a nested chain for callers.
                return this.explicitParent ?? base.Parent;
            }
        }

        /// <inheritdoc/>
        public override CodeCompletionClassification Classification
        {
            get
            {
                return CodeCompletionClassification.Namespace;
            }
        }

        /// <inheritdoc/>
        public override string Name
        {
            get
            {
                return name;
            }
        }

        /// <inheritdoc/>
        public override ICodeCompletionContainer Container
        {
            get
            {
                return this;
            }
        }

        /// <inheritdoc/>
        public override CodeCompletionAdditionals Additionals
        {
            get
            {
                // Keeps any flags from the base and adds public visibility.
                return base.Additionals | CodeCompletionAdditionals.VisibilityPublic;
            }
        }

        /// <inheritdoc/>
        public override ICodeCompletionAttributeSet Attributes
        {
            get
            {
                // Namespace declarations expose no attribute set, unlike the empty set that
                // ObjectStubCodeNode returns by default.
                throw new InvalidOperationException(string.Format("Not valid for '{0}'.", this));
            }
        }

        #endregion Further ObjectStubCodeNode Members
    }
    #endregion NamespaceCodeNode
}
