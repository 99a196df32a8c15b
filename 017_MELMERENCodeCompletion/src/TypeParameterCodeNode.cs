/*
 * Represents a formal type parameter by name and serves as its own constraint set, so Constraints
 * returns the node itself. The constraint kind and the constructor flag are plain settable values.
 * Constraint types are added one at a time through AddConstraintType, which accepts only built-in
 * or named type literals. When the node is added as a child of another ObjectStubCodeNode, that
 * node also lists it in its TypeParameters, while an ExtensionCodeNode refuses it.
 */
using System.Collections.Generic;
using System;

namespace MELMEREN.CodeCompletion // Top Namespace
{
    #region TypeParameterCodeNode
    /// <summary>
    /// Represents a formal type parameter of a namespace or type declaration.
    /// </summary>
    public class TypeParameterCodeNode : ObjectStubCodeNode, ICodeCompletionConstraints
    {
        private readonly string name;
        /// <summary>
        /// Left at the default value of TypeConstraint until set.
        /// </summary>
        private TypeConstraint typeConstraint;

        #region Initializion

        /// <summary>
        /// Initializes a new instance of <see cref="TypeParameterCodeNode"/> for a specified type parameter name of a namespace or type declaration.
        /// </summary>
        /// <param name="name">The type parameter name.</param>
        /// <exception cref="ArgumentNullException"><paramref name="name"/> is <see langword="null"/>.</exception>
        public TypeParameterCodeNode(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            this.name = name;
            // Created once here; the list inside it is allocated only when the first constraint
            // type is added.
            constraintTypes = new PrivateConstraintTypes();
        }

        #endregion Initializion

        #region ICodeCompletionConstraints Members

        #region Type Constraint

        /// <inheritdoc/>
        public TypeConstraint TypeConstraint
        {
            get
            {
                return typeConstraint;
            }
            set
            {
                typeConstraint = value;
            }
        }

        #endregion Type Constraint

        #region Constraint Types

        /// <inheritdoc/>
        public ICountedEnumerable<ITypeLiteral> ConstraintTypes
        {
            get
            {
                // Returns the same live object every time, so types added later also show up
                // through earlier references.
                return constraintTypes;
            }
        }

        #region PrivateConstraintTypes class

        private class PrivateConstraintTypes : ICountedEnumerable<ITypeLiteral>
        {
            /// <summary>
            /// Null while no constraint type has been added; filled directly by AddConstraintType.
            /// </summary>
            internal List<ITypeLiteral> types;

            public int Count
            {
                get
                {
                    // Count is 0 until the first constraint type is added.
                    return types == null ? 0 : types.Count;
                }
            }

            #region IEnumerable<ITypeLiteral> Members
            
            public System.Collections.Generic.IEnumerator<ITypeLiteral> GetEnumerator()
            {
                // With no list yet, enumeration uses the shared empty array from
                // ObjectStubCodeNode, so the enumerator is never null.
                return types == null ? ObjectStubCodeNode.EmptyTypeLiterals.GetEnumerator() : types.GetEnumerator();
            }

            #endregion

            #region IEnumerable Members
            
            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            #endregion
        }

        #endregion PrivateConstraintTypes class

        private readonly PrivateConstraintTypes constraintTypes;

        /// <summary>
        /// Adds an <see cref="ITypeLiteral"/> to the <see cref="ConstraintTypes"/> enumeration.
        /// </summary>
        /// <exception cref="ArgumentNullException"><paramref name="constraintType"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="constraintType"/> is not of <see cref="TypeLiteralCategory.Builtin"/> or <see cref="TypeLiteralCategory.Name"/>.</exception>
        public void AddConstraintType(ITypeLiteral constraintType)
        {
            if (constraintType == null)
            {
                throw new ArgumentNullException("constraintType");
            }
            // Only built-in and named type literals are stored, in call order; duplicates are not
            // checked.
            switch (constraintType.Category)
            {
                case TypeLiteralCategory.Builtin:
                case TypeLiteralCategory.Name:
                    (constraintTypes.types ?? (constraintTypes.types = new List<ITypeLiteral>())).Add(constraintType);
                    return;
                default:
                    // Any other category is refused, and nothing is added.
                    throw new ArgumentOutOfRangeException("constraintType");
            }
        }

        #endregion Constraint Types

        #region Constructor Constraint

        /// <summary>
        /// False until set; nothing here ties it to the other constraints.
        /// </summary>
        private bool constructorConstraint;

        /// <inheritdoc/>
        public bool ConstructorConstraint
        {
            get
            {
                return constructorConstraint;
            }
            set
            {
                constructorConstraint = value;
            }
        }

        #endregion Constructor Constraint

        #endregion ICodeCompletionConstraints Members

        #region Further ObjectStubCodeNode Members

        /// <inheritdoc/>
        public override CodeCompletionClassification Classification
        {
            get
            {
                return CodeCompletionClassification.TypeParameter;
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
        public override ICodeCompletionConstraints Constraints
        {
            get
            {
                // The node implements the constraint interface itself, so the parameter and its
                // constraint data are one object.
                return this;
            }
        }

        #endregion Further ObjectStubCodeNode Members
    }
    #endregion TypeParameterCodeNode
}
