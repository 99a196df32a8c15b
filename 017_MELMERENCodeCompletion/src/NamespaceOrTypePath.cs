using System;
using System.Collections.Generic;

namespace MELMEREN.CodeCompletion
{
    /// <summary>
    /// Represents a namespace or type path using two or more <see cref="ICodeCompletionObject"/> objects in combination
    /// with a <see cref="TypeSubstitutionMap"/> for each object.
    /// </summary>
    public sealed class NamespaceOrTypePath
    {

        #region Creation

        /// <summary>
        /// Creates a new <see cref="NamespaceOrTypePath"/> object.
        /// </summary>
        /// <param name="ccObject">The non-<c>null</c> <see cref="ICodeCompletionObject"/> to carry out the resolution with.</param>
        /// <param name="compilationUnit">The non-<c>null</c> <see cref="ICompilationUnit"/> where the name is located.</param>
        /// <param name="scopeMap">The <see cref="TypeSubstitutionMap"/> that values outer names with type literals.</param>
        /// <param name="compilationUnitProvider">The non-<c>null</c> <see cref="ICompilationUnitProvider"/> to
        /// use for resolving referenced namespaces and types.</param>
        public static NamespaceOrTypePath Create(ICodeCompletionObject ccObject, ICompilationUnit compilationUnit, TypeSubstitutionMap scopeMap, ICompilationUnitProvider compilationUnitProvider)
        {
            if (ccObject == null)
                throw new ArgumentNullException("ccObject");
            if (compilationUnit == null)
                throw new ArgumentNullException("compilationUnit");
            if (compilationUnitProvider == null)
                throw new ArgumentNullException("compilationUnitProvider");
            return CreateInternal(ccObject, compilationUnit, scopeMap, compilationUnitProvider);
        }

        /// <summary>
        /// Creates a new <see cref="NamespaceOrTypePath"/> object.
        /// </summary>
        internal static NamespaceOrTypePath CreateInternal(ICodeCompletionObject ccObject, ICompilationUnit compilationUnit, TypeSubstitutionMap scopeMap, ICompilationUnitProvider compilationUnitProvider)
        {
            // A root object yields its own item plus one per reference the provider can supply; a
            // nested object is looked up by name in every container its parent path resolved to.
            var parentObject = ccObject.Parent;
            if (parentObject != null)
            {
                // The scope map is walked up one level per parent so each path segment is matched
                // against the map of its own enclosing scope.
                var parent = CreateInternal(parentObject, compilationUnit, scopeMap == null ? null : scopeMap.ScopeParentMap, compilationUnitProvider);
                // Only namespaces, and types with the same type parameter count and classification
                // as this object, survive the filter in the result collector.
                var methodResult = new NamespaceOrTypePathResult(compilationUnit, ccObject.TypeParameters.Count, ccObject.Classification, scopeMap);
                // If the parent resolved to nothing, this segment also resolves to nothing; the
                // empty list is still wrapped in a path.
                foreach (var item in parent.Objects)
                {
                    var container = item.Object.Container;
                    container.ListNamespaces(ccObject.Name, methodResult);
                    container.ListTypes(ccObject.Name, methodResult);
                }
                return new NamespaceOrTypePath(parent, ccObject, methodResult.ToEnumerable());
            }
            else
            {
                // A missing map becomes the empty map so every item carries a non-null map.
                var scopeMap2 = (scopeMap == null ? TypeSubstitutionMap.EmptyMap : scopeMap);
                var resolver = new ReferenceResolver(compilationUnitProvider, scopeMap2, ccObject.References);
                // Slot 0 is reserved for the object itself; the resolver fills slots 1 and up with
                // the references that resolved.
                var result = resolver.Resolve(1);
                // Written after Resolve because the array is only allocated at the deepest
                // recursion step.
                result[0] = new ObjectResolutionItem(ccObject, scopeMap2);
                return new NamespaceOrTypePath(null, ccObject, result);
            }
        }

        /// <summary>
        /// Creates a new <see cref="NamespaceOrTypePath"/> object.
        /// </summary>
        /// <param name="parent">The parent <see cref="NamespaceOrTypePath"/> object.</param>
        /// <param name="primaryObject">The <see cref="ICodeCompletionObject"/> that is the value of
        /// the <see cref="PrimaryObject"/> property.</param>
        /// <param name="objects">The <see cref="ObjectResolutionItem"/>s that are the value of
        /// the <see cref="Objects"/> property.</param>
        private NamespaceOrTypePath(NamespaceOrTypePath parent, ICodeCompletionObject primaryObject, IEnumerable<ObjectResolutionItem> objects)
        {
            this.parent = parent;
            this.primaryObject = primaryObject;
            this.objects = objects;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the parent <see cref="NamespaceOrTypePath"/> object, or <c>null</c> if it has not been specified.
        /// </summary>
        public NamespaceOrTypePath Parent
        {
            get { return this.parent; }
        }
        private readonly NamespaceOrTypePath parent;

        /// <summary>
        /// Gets the non-<c>null</c> <see cref="ICodeCompletionObject"/> to carry out the resolution with.
        /// </summary>
        public ICodeCompletionObject PrimaryObject
        {
            get { return this.primaryObject; }
        }
        private readonly ICodeCompletionObject primaryObject;

        /// <summary>
        /// Gets the <see cref="ObjectResolutionItem"/>s that represent the resolution of the name.
        /// </summary>
        public IEnumerable<ObjectResolutionItem> Objects
        {
            get { return this.objects; }
        }
        private readonly IEnumerable<ObjectResolutionItem> objects;

        #endregion

        /// <summary>
        /// This type supports the CodeSmart infrastructure.
        /// </summary>
        private struct ReferenceResolver
        {

            /// <summary>
            /// Initializes a new instance of the <see cref="ReferenceResolver"/> struct.
            /// </summary>
            public ReferenceResolver(ICompilationUnitProvider compilationUnitProvider, TypeSubstitutionMap map, IEnumerable<ICodeCompletionReference> references)
            {
                this.compilationUnitProvider = compilationUnitProvider;
                this.map = map;
                // The enumerator is shared by all recursive calls; because the struct holds it in
                // a field, every frame advances the same sequence.
                this.references = references.GetEnumerator();
            }
            private readonly ICompilationUnitProvider compilationUnitProvider;
            private readonly TypeSubstitutionMap map;
            private readonly IEnumerator<ICodeCompletionReference> references;

            /// <summary>
            /// Performs the resolution.
            /// </summary>
            public ObjectResolutionItem[] Resolve(int reserveItems)
            {
                // Recursion depth grows with the number of references, so a very long reference
                // list deepens the stack by one frame each.
                if (this.references.MoveNext())
                {
                    var refObject = this.compilationUnitProvider.Provide(this.references.Current);
                    if (refObject != null)
                    {
                        // Example: with reserve 1 and two resolvable references, the array has
                        // length 3; the first reference goes to index 1, the second to index 2.
                        var result = this.Resolve(reserveItems + 1);
                        result[reserveItems] = new ObjectResolutionItem(refObject, this.map);
                        return result;
                    }
                    // A reference the provider cannot supply takes no slot, so the array holds no
                    // gaps for it.
                    return this.Resolve(reserveItems);
                }
                return new ObjectResolutionItem[reserveItems];
            }

        }

    }
}
