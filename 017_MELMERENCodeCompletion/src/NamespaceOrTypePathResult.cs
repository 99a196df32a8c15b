/*
 * Collects the namespaces and types that match one step of a dotted path, filtering candidates by
 * classification, type parameter count and compilation unit. NamespaceOrTypePath creates one per
 * path step with that step's type parameter count and classification, then passes it to
 * ListNamespaces and ListTypes of every container found for the previous step. It reads the
 * gathered items back through ToEnumerable, and each item is bound to the single scope map given
 * here.
 */
using System;
using System.Collections.Generic;

namespace MELMEREN.CodeCompletion
{
    /// <summary>
    /// This type supports the CodeSmart infrastructure.
    /// </summary>
    internal sealed class NamespaceOrTypePathResult : ICodeCompletionResult
    {

        #region Creation

        /// <summary>
        /// Initializes a new instance of the <see cref="NamespaceOrTypePathResult"/> class.
        /// </summary>
        public NamespaceOrTypePathResult(ICompilationUnit compilationUnit, int queryTypeParameterCount, CodeCompletionClassification queryClassification, TypeSubstitutionMap scopeMap)
        {
            this.compilationUnit = compilationUnit;
            this.queryTypeParameterCount = queryTypeParameterCount;
            this.queryClassification = queryClassification;
            // A null scope map becomes the empty map, so every item added here carries a non-null
            // map.
            this.scopeMap = (scopeMap == null ? TypeSubstitutionMap.EmptyMap : scopeMap);
            this.result = new List<ObjectResolutionItem>();
        }
        private readonly ICompilationUnit compilationUnit;
        private readonly int queryTypeParameterCount;
        private readonly CodeCompletionClassification queryClassification;
        private readonly TypeSubstitutionMap scopeMap;
        private readonly List<ObjectResolutionItem> result;

        #endregion

        #region Methods

        public void Add(ICodeCompletionObject ccObject)
        {

            // Candidates whose classification differs from the queried one are dropped outright,
            // so a namespace query never picks up a type and a type query never picks up a
            // namespace.
            if (ccObject.Classification == this.queryClassification)
            {

                switch (this.queryClassification)
                {

                    case CodeCompletionClassification.Namespace:
                        {
                            // A namespace query with a nonzero count, such as a step written with
                            // one type argument, matches no namespace at all.
                            if (this.queryTypeParameterCount == 0)
                            {
                                this.result.Add(new ObjectResolutionItem(ccObject, this.scopeMap));
                            }
                            break;
                        }

                    // Classifications that are neither Namespace nor a type declaration fall
                    // through without adding anything.
                    default:
                        {
                            if (Utility.IsTypeDeclaration(this.queryClassification))
                            {
                                // A type must be declared in the compilation unit given to the
                                // constructor and have exactly the queried number of type
                                // parameters, so a query for two parameters skips a one-parameter
                                // type of the same name.
                                if (ccObject.Location.CompilationUnitSegment.CompilationUnit.Equals(this.compilationUnit) &&
                                    ccObject.TypeParameters.Count == this.queryTypeParameterCount)
                                {
                                    this.result.Add(new ObjectResolutionItem(ccObject, this.scopeMap));
                                }
                            }
                            break;
                        }

                }

            }

        }

        /// <summary>
        /// Returns the live list itself rather than a copy.
        /// </summary>
        public ICollection<ObjectResolutionItem> ToEnumerable()
        {
            return this.result;
        }

        #endregion

    }
}
