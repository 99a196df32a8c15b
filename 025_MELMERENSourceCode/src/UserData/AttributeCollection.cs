/*
 * Holds the attributes applied to one owner and answers questions about them. IsDefined and
 * GetAttributes compare names as text: they format the requested name and each attribute's type
 * with Utility.Format and test the strings for equality. FilterAttributes also backs the
 * code-completion interface. It tries a lexical match first, and for plain declared types falls
 * back to resolving the attribute's type and comparing its built full name. OnValidate admits only
 * Attribute instances, which keeps the loops that cast each item to Attribute valid.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MELMEREN.CodeCompletion;

namespace MELMEREN.SourceCode.UserData
{
    [Serializable]
    public class AttributeCollection : DataObject.DataObjectCollection, IAttributeCollection, ICodeCompletionAttributeSet
    {
        #region Constructors

        public AttributeCollection(DataObject owner)
            : base(owner)
        { }

        #endregion

        #region Methods

        /// <summary>
        /// Stops at the first attribute whose formatted type equals the formatted name. An empty
        /// collection gives false.
        /// </summary>
        public bool IsDefined(MELMEREN.CodeCompletion.GeneralName name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            string fmtName = Utility.Format(name);
            foreach (IAttribute attr in this)
            {
                string fmtAttrName = Utility.Format(attr.AttributeType.Value);
                if (fmtAttrName == fmtName)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// This is lazy: nothing runs until enumeration. A null name yields every attribute.
        /// Otherwise only attributes whose type literal is a plain declared type are considered,
        /// and a lexical match on the written name yields the attribute at once. Failing that, the
        /// type is resolved. When there is at least one result, the classification is consistent
        /// and the representant is a type declaration, its full name, built with the substitution
        /// map, is compared lexically.
        /// </summary>
        public IEnumerable<ICodeCompletionAttribute> FilterAttributes(GeneralName name)
        {
            foreach (Attribute attr in this)
            {
                if(name != null)
                {
                    ITypeLiteral attrType = attr.AttributeType.Value;
                    if(attrType != null && attrType.Category == TypeLiteralCategory.PlainDeclType)
                    {
                        if(Utility.LexicallyEquals(attrType.Name, name))
                        {
                            yield return attr;
                            continue;
                        }
                        // check using search...
                        ICodeCompletionObjectResolution attrTypeResolution;
                        attrTypeResolution = attr.AttributeType.CodeCompletionResolve();
                        // An empty or inconsistent resolution skips the attribute, so it is not
                        // yielded.
                        if(attrTypeResolution.Count > 0 && attrTypeResolution.IsClassificationConsistent)
                        {
                            ObjectResolutionItem resItem = attrTypeResolution.Representant;
                            if(Utility.IsTypeDeclaration(resItem.Object.Classification))
                            {
                                // further check if the names matches. 
                                GeneralName candidateName; 
                                candidateName = Utility.BuildTypeName(resItem.Object, resItem.SubstitutionMap, true, false);
                                if(candidateName != null && Utility.LexicallyEquals(candidateName, name))
                                {
                                    yield return attr;
                                }
                            }
                        }
                    }
                }
                else
                {
                    yield return attr;
                }
            }
        }

        IEnumerable IAttributeCollection.FilterAttributes(GeneralName name)
        {
            return this.FilterAttributes(name);
        }
        /// <summary>
        /// With a null name, returns a copy of all items. With a name, null entries are skipped and
        /// matches come back in collection order, or as an empty array when none match.
        /// </summary>
        public IAttribute[] GetAttributes(MELMEREN.CodeCompletion.GeneralName name)
        {
            if (name == null)
            {
                IList list = this.InnerList;
                IAttribute[] array = new IAttribute[list.Count];
                list.CopyTo(array, 0);
                return array;
            }
            string fmtName = Utility.Format(name);
            System.Collections.ArrayList guard = new System.Collections.ArrayList(2);
            foreach (IAttribute attr in this)
            {
                if (attr == null)
                {
                    continue;
                }
                string fmtAttrName = Utility.Format(attr.AttributeType.Value);
                if (fmtAttrName == fmtName)
                {
                    guard.Add(attr);
                }
            }
            return (IAttribute[])guard.ToArray(typeof(IAttribute));
        }

        #endregion

        #region Typed Collection Members

        IAttribute IAttributeCollection.this[int index] { get { return (IAttribute)GetAt(index); } }
        public Attribute this[int index] { get { return (Attribute)GetAt(index); } }

        void IAttributeCollection.CopyTo(IAttribute[] array, int index)
        {
            this.List.CopyTo(array, index);
        }
        /// <summary>
        /// Goes through List, so any IAttribute that is not an Attribute is rejected by the
        /// OnValidate check below with ArgumentOutOfRangeException.
        /// </summary>
        int IAttributeCollection.Add(IAttribute value)
        {
            return this.List.Add(value);
        }
        void IAttributeCollection.Remove(IAttribute value)
        {
            this.List.Remove(value);
        }
        bool IAttributeCollection.Contains(IAttribute value)
        {
            return this.List.Contains(value);
        }

        public void CopyTo(Attribute[] array, int index)
        {
            this.List.CopyTo(array, index);
        }
        public int Add(Attribute value)
        {
            return this.List.Add(value);
        }
        public bool Contains(Attribute value)
        {
            return this.List.Contains(value);
        }
        public int IndexOf(Attribute value)
        {
            return this.List.IndexOf(value);
        }
        public void Insert(int index, Attribute value)
        {
            this.List.Insert(index, value);
        }
        public void Remove(Attribute value)
        {
            this.List.Remove(value);
        }
        /// <summary>
        /// Null is rejected as well, since a null value fails the is-test.
        /// </summary>
        protected override void OnValidate(object value)
        {
            if (!(value is Attribute))
            {
                throw new ArgumentOutOfRangeException("value", "Attribute expected.");
            }
            base.OnValidate(value);
        }
        #endregion

        #region ICodeCompletionAttributeSet Members
        IEnumerable<ICodeCompletionAttribute> ICodeCompletionAttributeSet.GetAttributes(GeneralName typeName)
        {
            return this.FilterAttributes(typeName);
        }
        /// <summary>
        /// Delegates to IsDefined, so a null typeName throws here. GetAttributes above, by
        /// contrast, accepts null and returns every attribute.
        /// </summary>
        bool ICodeCompletionAttributeSet.Contains(GeneralName typeName)
        {
            return this.IsDefined(typeName);
        }
        #endregion        
    }
}
