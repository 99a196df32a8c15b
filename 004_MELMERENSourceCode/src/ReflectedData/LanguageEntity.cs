/*
 * Abstract base for reflected language elements that serves their custom attributes, their parent
 * and a per-entity Memorizer, each created on first access. Derived classes supply attributes
 * through DemandAttributes, for example with CopyAttributeTo, which wraps each System.Attribute in
 * an AttributeInfo tagged with its target. The Attributes property collects these into an
 * ArrayList and builds the AttributeCollection only once. The parent is the creator passed to
 * DataObject, so Parent and Owner refer to the same object.
 */
using System;
using System.Collections;
using MELMEREN.CodeCompletion;

namespace MELMEREN.SourceCode.ReflectedData
{
	public abstract class LanguageEntity : DataObject, ICodeObject, IHasAttributes, IChangeNotifier, IHasReadOnly, IHasMemorizer
	{
        private AttributeCollection attributes;
        private Memorizer memorizer;

        /// <summary>
        /// Provides an ArrayList (but defined as object) that must be filled with AttributeInfo-Elements.<br/>
        /// <c>attributes.Add(new LanguageEntity.AttributeInfo(attribObj, target));</c><br/>
        /// The use of the object class is necessary because the reflection class 
        /// <see cref="System.Reflection.ICustomAttributeProvider"/> has the GetCustomAttributes() 
        /// method result type [object].
        /// </summary>
        protected abstract void DemandAttributes(object attributes);

        public LanguageEntity(LanguageEntity parentEntity)
            : base(parentEntity)
        {}


        /// <summary>
        /// Does not trigger DemandAttributes: it stays false until Attributes has been read once,
        /// and after that it is true only when the collection has entries.
        /// </summary>
        public bool HasAttributes 
        {
            get 
            {
                return (attributes != null && attributes.Count > 0);
            }
        }

        IAttributeCollection IHasAttributes.Attributes
        { 
            get 
            {
                return Attributes;
            }
        }

        protected static void CopyAttributeTo(object attributesList, AttributeTarget target, params object[] attributes)
        {
            // Anything but an ArrayList, including null, raises ArgumentNullException.
            if (!(attributesList is ArrayList)) {
                throw new ArgumentNullException("attributes");
            }
            // A null params array adds nothing, null entries inside it are skipped, and each kept
            // attribute receives the same target.
            if (attributes != null) {
                ArrayList attList = (ArrayList)attributesList;
                for (int i = 0, len = attributes.Length; i < len; i++) {
                    if (attributes[i] != null) {
                        System.Attribute att = attributes[i] as System.Attribute;
                        string typeFullname = att.GetType().FullName;
                        // Hide compiler attributes from MELMEREN
                        if (typeFullname != "Xenocode.User.Attributes.AssemblyAttributes.SuppressDisassembly" 
                            && typeFullname != "Xenocode.User.Attributes.AssemblyAttributes.ProcessedByXenoCode") {
                            attList.Add(new AttributeInfo(att, target));
                        }
                    }
                }
            }
        }

        public AttributeCollection Attributes
        {
            get
            {
                // DemandAttributes runs at most once per entity, when the collection is first
                // requested.
                if (attributes == null) {
                    ArrayList atts = new ArrayList(4);
                    DemandAttributes(atts);
                    attributes = new AttributeCollection(this, atts);
                    atts.Clear();
                }
                return attributes;
            }
        }

        public ICodeObject Parent
        {
            get
            {
                // A null creator gives null.
                return (ICodeObject)creator;
            }
        }


        protected void SetParent(LanguageEntity parent)
        {
            // Owner changes as well, since both read creator.
            creator = parent;
        }


        public Memorizer Memorizer
        {
            get
            {
                if (memorizer == null) {
                    memorizer = new MemorizerImpl();
                }
                return memorizer;
            }
        }
        
        public event ChangeEventHandler ParentChanged
        {
            // Subscriptions are discarded, so handlers are never called.
            add {}
            remove {}
        }


        internal struct AttributeInfo 
        {
            public AttributeTarget Target;
            public System.Attribute Attribute;

            public AttributeInfo(System.Attribute attribute, AttributeTarget target) 
            {
                Target = target;
                Attribute = attribute;
            }
        }
    }
}
