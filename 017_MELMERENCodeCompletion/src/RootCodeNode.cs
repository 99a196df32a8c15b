/*
 * Forms the top of the code node tree as a completion object classified as a compilation unit. It
 * holds the references given at construction in a private read-only collection. It supplies a
 * fixed Location, so the segment lookups that nodes below resolve through their parents end here.
 * It reports itself as public and as its own container.
 */
using System;
using System.Collections.Generic;

namespace MELMEREN.CodeCompletion // Top Namespace
{
    #region RootCodeNode
    /// <summary>
    /// Root node of the helper node tree.
    /// </summary>
    public class RootCodeNode : ObjectStubCodeNode, ICodeCompletionContainer
    {
        #region PrivateReferenceCollection class

        /// <summary>
        /// Counted, enumerate-only wrapper, so callers of References cannot change the stored
        /// array.
        /// </summary>
        private class PrivateReferenceCollection : ICountedEnumerable<ICodeCompletionReference>
        {
            private readonly ICodeCompletionReference[] references;

            public PrivateReferenceCollection(ICodeCompletionReference[] references)
            {
                this.references = references;
            }

            #region ICountedEnumerable Members

            public int Count
            {
                get
                {
                    return this.references.Length;
                }
            }

            public IEnumerator<ICodeCompletionReference> GetEnumerator()
            {
                // Yields the elements one by one rather than handing out the array.
                ICodeCompletionReference[] references = this.references;
                for (int i = 0, n = references.Length; i < n; i++)
                {
                    yield return references[i];
                }
            }

            #endregion ICountedEnumerable Members

            #region IEnumerable Members

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return this.GetEnumerator();
            }

            #endregion IEnumerable Members
        }

        #endregion PrivateReferenceCollection class

        private readonly PrivateReferenceCollection references;
        /// <summary>
        /// One shared empty collection for every root created without references.
        /// </summary>
        private static readonly PrivateReferenceCollection EmptyReferences = new PrivateReferenceCollection(new ICodeCompletionReference[0]);

        #region Initialization

        /// <summary>
        /// Initializes a new instance of <see cref="RootCodeNode"/>, providing a specified collection of <see cref="ICodeCompletionReference"/>s.
        /// </summary>
        /// <param name="references">The references this node tree may depend on.</param>
        public RootCodeNode(params ICodeCompletionReference[] references)
        {
            // Null arrives only when a caller passes a null array explicitly; calling with no
            // arguments gives an empty array instead.
            if (references == null)
            {
                throw new ArgumentNullException("references");
            }
            if (references.Length > 0)
            {
                var cloneRefs = new ICodeCompletionReference[references.Length];
                // Copying means later changes to the caller's array do not affect this tree's
                // references.
                references.CopyTo(cloneRefs, 0);
                this.references = new PrivateReferenceCollection(cloneRefs);
            }
            else
            {
                this.references = RootCodeNode.EmptyReferences;
            }
        }

        #endregion Initialization

        #region ICodeCompletionObject Members

        /// <summary>
        /// A new empty compilation unit with an empty region; the segment lookups that nodes below
        /// run through their parents end at this location.
        /// </summary>
        private readonly ICompilationUnitSegmentRegion location = new DefaultCompilationUnitSegmentRegion(new DefaultCompilationUnitSegment(new DefaultCompilationUnit()), TextRegion.Empty);
        
        /// <inheritdoc/>
        public override ICompilationUnitSegmentRegion Location
        {
            get
            {
                return location;
            }
        }

        /// <inheritdoc/>
        public override CodeCompletionClassification Classification
        {
            get
            {
                return CodeCompletionClassification.CompilationUnit;
            }
        }

        /// <inheritdoc/>
        public override ICodeCompletionContainer Container
        {
            get
            {
                // The root serves as its own container for member searches.
                return this;
            }
        }

        /// <inheritdoc/>
        public override CodeCompletionAdditionals Additionals
        {
            get
            {
                // Adds public visibility to whatever the base reports.
                return base.Additionals | CodeCompletionAdditionals.VisibilityPublic;
            }
        }

        /// <inheritdoc/>
        public override ICountedEnumerable<ICodeCompletionReference> References
        {
            get
            {
                return references;
            }
        }

        #endregion ICodeCompletionObject Members
    }
    #endregion RootCodeNode
}
