using System;
using MELMEREN.CodeCompletion;
using MELMEREN.CSharpParser.CodeCompletion;

namespace MELMEREN.SourceCode.UserData
{
    /// <summary>
    /// The alias is written only when it differs from the empty default, so plain imports carry
    /// only the namespace name.
    /// </summary>
    [XMLAttribute("namespaceName", "Name")]
    [XMLAttribute("aliasName", "AliasName", Default = "")]
    public class ImportedNamespace : DataObject, IImportedNamespace, ICodeCompletionObject
    {
        #region initialisation
        protected ImportedNamespace(XmlLoaderInfo info)
            : base(info)
        {
        }
        public ImportedNamespace(string namespaceName)
            : this(namespaceName, string.Empty)
        {
        }
        public ImportedNamespace(string namespaceName, string aliasName)
            : base(null)
        {
            this.namespaceName = new StringValue(this, namespaceName);
            this.aliasName = new StringValue(this, aliasName);
        }
        #endregion initialisation
        #region static members
        public static ImportedNamespace CreateDeepClone(IImportedNamespace ns)
        {
            if (ns == null)
            {
                throw new ArgumentNullException("ns");
            }
            // Copies only the two string values, so the clone has no owner.
            return new ImportedNamespace(ns.NamespaceName.Value, ns.AliasName.Value);
        }
        #endregion static members
        #region interface implementation
        IStringValue IImportedNamespace.NamespaceName
        {
            get
            {
                return namespaceName;
            }
        }
        IStringValue IImportedNamespace.AliasName
        {
            get
            {
                return aliasName;
            }
        }
        public StringValue NamespaceName
        {
            get
            {
                return namespaceName;
            }
        }
        public StringValue AliasName
        {
            get
            {
                return aliasName;
            }
        }
        #endregion interface implementation
        #region code complepltion
        /// <summary>
        /// An import has no position of its own and uses its parent's; it throws while the import
        /// is unowned.
        /// </summary>
        ICompilationUnitSegmentRegion ICodeCompletionObject.Location 
        {
            get 
            {
                ICodeCompletionObject owner = ((ICodeCompletionObject)this).Parent;
                if (owner == null)
                {
                    throw new InvalidOperationException();
                }
                return owner.Location;
            }
        }

        ICodeCompletionObject ICodeCompletionObject.Parent
        {
            get
            {
                IChangeNotifier owner = this.Owner;
                // A hard cast, so an owner that is not a code completion object throws
                // InvalidCastException here.
                return (ICodeCompletionObject)owner;
            }
        }

        CodeCompletionClassification IHasCodeCompletionClassification.Classification
        {
            get 
            {
                // An empty alias means a plain namespace import; any non-empty alias makes this an
                // alias entry.
                return this.aliasName.Value.Length <= 0 ? CodeCompletionClassification.Namespace : CodeCompletionClassification.Alias;
            }
        }

        string ICodeCompletionObject.Name
        {
            get
            {
                // The completion name is the alias, so a plain import has an empty name.
                return aliasName.Value;
            }
        }

        ICodeCompletionParameters ICodeCompletionObject.TypeParameters
        {
            get
            {
                return AbstractCodeCompletionParameters.EmptyParameters;
            }
        }

        GeneralName ICodeCompletionObject.ExplicitlyImplementedInterface
        {
            get
            {
                // Member-level data has no meaning for an import; each such member throws.
                throw new InvalidOperationException(string.Format("Not valid for '{0}'.", this));
            }
        }

        ICodeCompletionBaseTypes ICodeCompletionObject.BaseTypes
        {
            get
            {
                throw new InvalidOperationException(string.Format("Not valid for '{0}'.", this));
            }
        }

        ICodeCompletionContainer ICodeCompletionObject.Container
        {
            get 
            {
                throw new InvalidOperationException(string.Format("Not valid for '{0}'.", this));
            }
        }

        GeneralName ICodeCompletionObject.NamespaceOrTypeName
        {
            get
            {
                // A name that fails to parse becomes one empty simple name, so callers never get
                // null.
                GeneralName name = TypeNameBuilder.Parse(this.namespaceName.Value);
                if (name == null)
                {
                    return new GeneralName(new SimpleName(string.Empty));
                }
                return name;
            }
        }

        ITypeLiteral ICodeCompletionObject.Type
        {
            get
            {
                throw new InvalidOperationException(string.Format("Not valid for '{0}'.", this));
            }
        }

        ICodeCompletionParameters ICodeCompletionObject.FormalParameters
        {
            get
            {
                throw new InvalidOperationException(string.Format("Not valid for '{0}'.", this));
            }
        }


        ICodeCompletionConstraints ICodeCompletionObject.Constraints
        {
            get 
            {
               throw new InvalidOperationException(string.Format("Not valid for '{0}'.", this));
            }
        }

        CodeCompletionAdditionals ICodeCompletionObject.Additionals
        {
            get
            {
                return CodeCompletionAdditionals.None;
            }
        }

        ICodeCompletionBoundary ICodeCompletionObject.VisibleTo
        {
            get
            {
                throw new InvalidOperationException(string.Format("Not valid for '{0}'.", this));
            }
        }

        ICodeCompletionAttributeSet ICodeCompletionObject.Attributes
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

        System.Xml.XmlReader ICodeCompletionObject.XmlDocumentation
        {
            get 
            {
                return null;
            }
        }
        
        object ICodeCompletionObject.UnderlyingObject
        {
            get
            {
                return this;
            }
        }

        #endregion
        internal StringValue namespaceName;
        internal StringValue aliasName;
    }
}
