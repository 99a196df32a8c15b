/*
 * Gives tree nodes that are also completion objects a common set of default answers, so subclasses
 * override only what applies to them. Members that do not apply throw InvalidOperationException,
 * while Name, TypeParameters, Container, Additionals, Attributes, XmlDocumentation and
 * UnderlyingObject fall back to empty or neutral values. Parent is the nearest completion object
 * above the node in the tree. Location combines this node's Region with the compilation unit
 * segment taken from that parent, so locations resolve upward to a node that overrides Location.
 * Add also gathers type parameter children into the list returned by TypeParameters.
 */
using System.Collections.Generic;
using MELMEREN.SourceCode;
using System;
using System.Xml;

namespace MELMEREN.CodeCompletion // Top Namespace
{
    #region ObjectStubCodeNode
    /// <summary>
    /// Base for code nodes implementing <see cref="ICodeCompletionObject"/> (therefore, obviously, <see cref="ICodeCompletionReference"/>, too).
    /// </summary>
    public abstract class ObjectStubCodeNode : CodeNode, ICodeCompletionObject, IHasCodeCompletionClassification
    {
        /// <summary>
        /// An empty enumeration of <see cref="ITypeLiteral"/>s.
        /// </summary>
        protected static readonly IEnumerable<ITypeLiteral> EmptyTypeLiterals = new ITypeLiteral[0];

        #region SegmentInheritingRegion class

        /// <summary>
        /// A Location view that stores no position of its own: both properties read from the owner
        /// on every access, so later changes to Region or to the tree show up.
        /// </summary>
        private class SegmentInheritingRegion : ICompilationUnitSegmentRegion
        {
            private readonly ObjectStubCodeNode owner;

            public SegmentInheritingRegion(ObjectStubCodeNode owner)
            {
                this.owner = owner;
            }

            public ICompilationUnitSegment CompilationUnitSegment
            {
                get
                {
                    // Requires a parent; the segment is found by asking the parent's Location,
                    // which repeats up the tree until a node with a fixed Location, such as
                    // RootCodeNode, answers.
                    ICodeCompletionObject parent = owner.Parent;
                    return parent.Location.CompilationUnitSegment;
                }
            }

            public TextRegion Region
            {
                get
                {
                    return owner.Region;
                }
            }
        }

        #endregion SegmentInheritingRegion class

        /// <summary>
        /// Created on the first read of Location and reused afterwards, since it holds nothing but
        /// the owner.
        /// </summary>
        private SegmentInheritingRegion codeCompletionRegion;

        #region ParametersCollection class

        /// <summary>
        /// Null until the first type parameter child is added; until then TypeParameters reports
        /// the shared empty parameters.
        /// </summary>
        private ParametersClass typeParameters;

        /// <summary>
        /// In case you are interested in creating generic <see cref="ICodeCompletionObject"/>s. This class implements <see cref="ICodeCompletionParameters"/> for you. Create an instance and add the objects to it.
        /// </summary>
        protected class ParametersClass : AbstractCodeCompletionParameters
        {
            private readonly List<ICodeCompletionObject> list = new List<ICodeCompletionObject>();

            /// <summary>
            /// Adds a <see cref="ICodeCompletionObject"/> to this list.
            /// </summary>
            public void Add(ICodeCompletionObject ccObject)
            {
                // No checks here: null or duplicate objects are stored as given, in call order.
                list.Add(ccObject);
            }

            /// <inheritdoc/>
            public override int Count
            {
                get
                {
                    return list.Count;
                }
            }

            /// <inheritdoc/>
            public override ICodeCompletionObject this[int index]
            {
                get
                {
                    return list[index];
                }
            }
        }

        #endregion ParametersCollection class

        #region Container Functionality

        /// <inheritdoc/>
        public override void Add(CodeNode node)
        {
            // The base call runs first so that a null node, or one that already has a parent,
            // throws before it is recorded as a type parameter.
            base.Add(node);
            TypeParameterCodeNode typeParameterNode = node as TypeParameterCodeNode;
            if (typeParameterNode != null)
            {
                if (typeParameters == null)
                {
                    // Type parameters keep the order of Add calls, which becomes the index order
                    // of TypeParameters.
                    typeParameters = new ParametersClass();
                }
                typeParameters.Add(typeParameterNode);
            }
        }

        /// <inheritdoc/>
        public override ICodeCompletionObject NearestCCObject
        {
            get
            {
                // This node is itself a completion object, so children asking for their nearest
                // one stop here.
                return this;
            }
        }

        #endregion Container Functionality

        #region ICodeCompletionObject, ICodeCompletionReference Members

        /// <inheritdoc/>
        public abstract CodeCompletionClassification Classification
        {
            get;
        }

        /// <inheritdoc/>
        public virtual ICompilationUnitSegmentRegion Location
        {
            get
            {
                return codeCompletionRegion ?? (codeCompletionRegion = new SegmentInheritingRegion(this));
            }
        }

        /// <inheritdoc/>
        public virtual ICodeCompletionObject Parent
        {
            get
            {
                CodeNode parentNode = ParentNode;
                // Asking the parent node for its nearest completion object skips extension
                // placeholder nodes, which pass the question on upward or answer with an external
                // object.
                return parentNode == null ? null : parentNode.NearestCCObject;
            }
        }

        /// <inheritdoc/>
        public virtual string Name
        {
            get
            {
                return string.Empty;
            }
        }

        /// <inheritdoc/>
        public virtual ICodeCompletionParameters TypeParameters
        {
            get
            {
                return typeParameters ?? AbstractCodeCompletionParameters.EmptyParameters;
            }
        }

        /// <inheritdoc/>
        public virtual GeneralName ExplicitlyImplementedInterface
        {
            get
            {
                // Members with no meaning for the node kind throw rather than return null;
                // subclasses override the ones that apply.
                throw new InvalidOperationException(string.Format("Not valid for '{0}'.", this));
            }
        }

        /// <inheritdoc/>
        public virtual ICodeCompletionBaseTypes BaseTypes
        {
            get
            {
                throw new InvalidOperationException(string.Format("Not valid for '{0}'.", this));
            }
        }

        /// <inheritdoc/>
        public virtual ICodeCompletionContainer Container
        {
            get
            {
                return null;
            }
        }

        /// <inheritdoc/>
        public virtual GeneralName NamespaceOrTypeName
        {
            get
            {
                throw new InvalidOperationException(string.Format("Not valid for '{0}'.", this));
            }
        }

        /// <inheritdoc/>
        public virtual ITypeLiteral Type
        {
            get
            {
                throw new InvalidOperationException(string.Format("Not valid for '{0}'.", this));
            }
        }

        /// <inheritdoc/>
        public virtual ICodeCompletionParameters FormalParameters
        {
            get
            {
                throw new InvalidOperationException(string.Format("Not valid for '{0}'.", this));
            }
        }

        /// <inheritdoc/>
        public virtual ICodeCompletionConstraints Constraints
        {
            get
            {
                throw new InvalidOperationException(string.Format("Not valid for '{0}'.", this));
            }
        }

        /// <inheritdoc/>
        public virtual CodeCompletionAdditionals Additionals
        {
            get
            {
                // Subclasses add their own flags to this empty set, as NamespaceCodeNode and
                // RootCodeNode do with public visibility.
                return CodeCompletionAdditionals.None;
            }
        }

        /// <inheritdoc/>
        public virtual ICodeCompletionBoundary VisibleTo
        {
            get
            {
                throw new InvalidOperationException(string.Format("Not valid for '{0}'.", this));
            }
        }

        /// <inheritdoc/>
        public virtual ICodeCompletionAttributeSet Attributes
        {
            get
            {
                return AbstractCodeCompletionAttributeSet.EmptyAttributeSet;
            }
        }

        /// <inheritdoc/>
        public virtual ICountedEnumerable<ICodeCompletionReference> References
        {
            get
            {
                throw new InvalidOperationException(string.Format("Not valid for '{0}'.", this));
            }
        }

        /// <inheritdoc/>
        public virtual XmlReader XmlDocumentation
        {
            get
            {
                return null;
            }
        }

        /// <inheritdoc/>
        public virtual object UnderlyingObject
        {
            get
            {
                // The node is its own underlying object unless a subclass overrides this.
                return this;
            }
        }

        #endregion ICodeCompletionObject, ICodeCompletionReference Members
    }
    #endregion ObjectStubCodeNode
}
