/*
 * Carries the context for loading one object from XML. It holds the values inherited from the
 * enclosing object, the values to pass on to its children, and the element's local name. The
 * children values start out the same as the inherited ones until replaced.
 */
using System;

namespace MELMEREN.SourceCode.UserData
{
    public sealed class XmlLoaderInfo
    {
        public XmlLoaderInfo(IXmlLoaderSuperiorValues superiorValues)
        {
            if (superiorValues == null)
            {
                throw new ArgumentNullException("superiorValues");
            }
            this.superiorValues = superiorValues;
            // Children inherit the same values unless ChildrenValues is reassigned.
            this.childrenValues = superiorValues;
        }
        public IXmlLoaderSuperiorValues SuperiorValues
        {
            get
            {
                return superiorValues;
            }
        }
        public IXmlLoaderSuperiorValues ChildrenValues
        {
            get
            {
                return childrenValues;
            }
            set
            {
                // Refusing null keeps ChildrenValues non-null for every child load.
                if (value == null)
                {
                    throw new ArgumentNullException();
                }
                childrenValues = value;
            }
        }
        internal IXmlLoaderSuperiorValues superiorValues;
        internal IXmlLoaderSuperiorValues childrenValues;
        #region Members
        /// <summary>
        /// This is a plain public field with no validation, and it stays null until it is set.
        /// </summary>
        public string LocalName;
        #endregion
    }
}
