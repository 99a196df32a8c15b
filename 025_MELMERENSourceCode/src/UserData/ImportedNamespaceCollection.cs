/*
 * Provides a typed list of ImportedNamespace objects owned by a Namespace, built on the List of
 * DataObjectCollection. The typed methods pass straight to List. The IImportedNamespaceCollection
 * members cast their arguments to ImportedNamespace, so any other implementation of the interface
 * fails with InvalidCastException. OnValidate rejects any value that is not an ImportedNamespace.
 */
using System;

namespace MELMEREN.SourceCode.UserData
{
    public class ImportedNamespaceCollection : DataObject.DataObjectCollection, IImportedNamespaceCollection
    {
        #region initialization
        public ImportedNamespaceCollection(Namespace owner)
            : base(owner)
        {
        }
        #endregion initialization
        #region IList Members
        /// <summary>
        /// The array must be an ImportedNamespace[] or a type compatible with it for List.CopyTo to
        /// succeed.
        /// </summary>
        public void CopyTo(ImportedNamespace[] array, int index)
        {
            this.List.CopyTo(array, index);
        }
        public int Add(ImportedNamespace value)
        {
            return this.List.Add(value);
        }
        public bool Contains(ImportedNamespace value)
        {
            return this.List.Contains(value);
        }
        public int IndexOf(ImportedNamespace value)
        {
            return this.List.IndexOf(value);
        }
        public void Insert(int index, ImportedNamespace value)
        {
            this.List.Insert(index, value);
        }
        public void Remove(ImportedNamespace value)
        {
            this.List.Remove(value);
        }
        public ImportedNamespace this[int index]
        {
            get
            {
                // GetAt comes from the base collection; the cast holds because OnValidate admits
                // only ImportedNamespace.
                return (ImportedNamespace)GetAt(index);
            }
        }
        #endregion
        #region IList Member
        IImportedNamespace IImportedNamespaceCollection.this[int index]
        {
            get
            {
                return (ImportedNamespace)GetAt(index);
            }
        }
        #endregion
        #region IImportDeclarationCollection Members
        void IImportedNamespaceCollection.CopyTo(IImportedNamespace[] array, int index)
        {
            // Array covariance lets an ImportedNamespace[] passed as IImportedNamespace[] through.
            // An array created as IImportedNamespace[] fails the cast.
            this.CopyTo((ImportedNamespace[])array, index);
        }

        int IImportedNamespaceCollection.Add(IImportedNamespace value)
        {
            return this.Add((ImportedNamespace)value);
        }

        bool IImportedNamespaceCollection.Contains(IImportedNamespace value)
        {
            return this.Contains((ImportedNamespace)value);
        }

        int IImportedNamespaceCollection.IndexOf(IImportedNamespace value)
        {
            return this.IndexOf((ImportedNamespace)value);
        }

        void IImportedNamespaceCollection.Insert(int index, IImportedNamespace value)
        {
            this.Insert(index, (ImportedNamespace)value);
        }

        void IImportedNamespaceCollection.Remove(IImportedNamespace value)
        {
            this.Remove((ImportedNamespace)value);
        }
        #endregion
        /// <summary>
        /// Null also fails this type test, so null entries are refused with
        /// ArgumentOutOfRangeException before base validation runs.
        /// </summary>
        protected override void OnValidate(object value)
        {
            if (!(value is ImportedNamespace))
            {
                throw new ArgumentOutOfRangeException("value", "ImportedNamespace expected.");
            }
            base.OnValidate(value);
        }
    }
}
