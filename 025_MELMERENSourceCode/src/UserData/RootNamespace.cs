using System;
using System.Collections;
using System.Collections.Generic;
using MELMEREN.CodeCompletion;
using MELMEREN.CSharpParser.CodeCompletion;
using MELMEREN.GAC;
using MELMEREN.SourceCode.Project;
using MELMEREN.XUtility;

namespace MELMEREN.SourceCode.UserData
{
    /// <summary>
    /// Root of a file's namespace tree; it also serves as the code completion root, so it supplies
    /// the reference set used to resolve names.
    /// </summary>
    public class RootNamespace : Namespace, IRootNamespace, ICodeCompletionObject
    {
        #region initialisation
        protected RootNamespace(XmlLoaderInfo info)
            : base(info)
        {
        }
        public RootNamespace(DataObject owner)
            : base(owner)
        {
        }

        internal override CodeCompletionLocationManager CreateLocationManagerInstance()
        {
            // The root manager gets its own empty compilation unit segment; child managers reach
            // it through their parent chain.
            return new CodeCompletionRootLocationManager(new DefaultCompilationUnitSegment(new DefaultCompilationUnit()));
        }
        #endregion initialisation
        #region static members
        /// <summary>
        /// Builds an unowned copy, so References on the clone falls back to the empty collection
        /// until it is attached to a project item.
        /// </summary>
        public static RootNamespace CreateDeepClone(IRootNamespace rootNamespace)
        {
            if (rootNamespace == null)
            {
                throw new ArgumentNullException("rootNamespace");
            }
            RootNamespace result = new RootNamespace(null);
            result.OnCreateDeepClone(rootNamespace);
            return result;
        }
        #endregion
        #region interface implementation
        public IReferenceCollection References
        {
            get
            {
                // Only a namespace owned by a project item can see project references; any other
                // owner yields the empty collection.
                ProjectItem projectItem = this.Owner as ProjectItem;
                if (projectItem != null)
                {
                    return projectItem.Project.References;
                }
                return ReferenceCollection.EmptyInstance;
            }
        }
        #endregion interface implementation
        #region code complepltion

        public ICodeCompletionObject CodeCompletionRoot
        {
            get { return this; }
        }

        /// <summary>
        /// Searches the namespaces and types of the project item for members with a matching name.
        /// </summary>
        public ITypeMember[] FindMembers(IFindMemberParameters args)
        {
            return MemberFinder.FindMembers(this, args);
        }

        CodeCompletionClassification IHasCodeCompletionClassification.Classification
        {
            get
            {
                // Zero is returned as the classification with no named value.
                return 0;
            }
        }

        ICodeCompletionAttributeSet ICodeCompletionObject.Attributes
        {
            get
            {
                return this.Attributes;
            }
        }

        ICountedEnumerable<ICodeCompletionReference> ICodeCompletionObject.References
        {
            get
            {
               // Created lazily and cached; the wrapper reads the owner on each call, so the cache
               // never holds stale project data.
               if (this.ccReferences == null)
                {
                    this.ccReferences = new CCReferenceCollection(this);
                }
               return this.ccReferences;
            }
        }

        private CCReferenceCollection ccReferences;

        /// <summary>
        /// Live view of project references plus mscorlib; Count and GetEnumerator must apply the
        /// same rules or counts and enumeration will disagree.
        /// </summary>
        private class CCReferenceCollection : ICountedEnumerable<ICodeCompletionReference>
        {
            private readonly RootNamespace owner;

            public CCReferenceCollection(RootNamespace owner)
            {
                this.owner = owner;
            }

            public int Count
            {
                get 
                {
                    // With a project, the count is its references plus one for mscorlib unless the
                    // active configuration excludes it; with no project, only mscorlib counts,
                    // giving 1.
                    if (this.owner.Owner is ProjectItem)
                    {
                        MELMEREN.SourceCode.Project.Project project = ((ProjectItem)this.owner.Owner).Project;
                        int count = project.References.Count;
                        if (!project.ActiveConfiguration.DoNotUseMscorlib)
                        {
                            ++count;
                        }
                        return count;
                    }
                    else
                    {
                        return 1;
                    }
                }
            }

            public IEnumerator<ICodeCompletionReference> GetEnumerator()
            {
                ProjectItem projectItem = this.owner.Owner as ProjectItem;
                if (projectItem != null)
                {
                    Project.Project project = projectItem.Project;
                    foreach (ICodeCompletionReference codeReference in project.References)
                    {
                        yield return codeReference;
                    }
                    // mscorlib always comes after the project references, and only when the active
                    // configuration allows it.
                    if (!project.ActiveConfiguration.DoNotUseMscorlib)
                    {
                        yield return mscorlibReference;
                    }
                }
                else
                {
                    yield return mscorlibReference;
                }
                yield break;
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            /// <summary>
            /// Shared by every instance and looked up once, when the class is first used.
            /// </summary>
            private static readonly AssemblyReference mscorlibReference 
                = new AssemblyReference(null, AssemblyLocations.InstanceFramework.FindAssembly("mscorlib"));
        }
        #endregion
    }
}
