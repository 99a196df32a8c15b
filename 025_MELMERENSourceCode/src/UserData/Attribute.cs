/*
 * Represents one attribute in the code model: a type reference, an attribute target and a
 * parameter list of positional and named parameters, each created with this attribute as owner.
 * The XML attributes map these to persisted data, with the type element ordered before the
 * parameter list. The same data is exposed twice: through IAttribute with interface types, and
 * through public properties with concrete types. It is also adapted for code completion.
 * CreateDeepClone builds an empty attribute and lets OnCreateDeepClone copy the target, the type
 * and every parameter into it.
 */
using System; 
using System.Collections;
using System.Collections.Generic;
using MELMEREN.Localization;
using MELMEREN.CodeCompletion;

namespace MELMEREN.SourceCode.UserData
{
    [Serializable]
    [XMLElementAttribute(100, "attributeType", "Type")]
    [XMLElementAttribute(200, "attributeParameterList", "ParameterList")]
    [XMLAttributeAttribute("attributeTargets", "AttributeTarget", Default = AttributeTarget.None)]
    public class Attribute : LanguageEntity, IAttribute, ICodeCompletionAttribute
    {
        #region AttributeParameterList

        internal AttributeParameterList attributeParameterList;

        ITypeReference IAttribute.AttributeType { get { return this.attributeType; } }
        public TypeReference AttributeType { get { return this.attributeType; } }

        IAttributeParameterList IAttribute.ParameterList { get { return this.attributeParameterList; } }
        public AttributeParameterList ParameterList { get { return this.attributeParameterList; } }

        #endregion

        #region ICodeCompletionAttribute Members

        GeneralName ICodeCompletionAttribute.TypeName
        { 
            get 
            { 
                ITypeLiteral literal = this.attributeType.Value;
                return literal.Name; 
            }
        }
        /// <summary>
        /// This is a lazy iterator, so the parameter list is read only when enumeration starts. All
        /// positional parameters come before all named ones, and each group keeps its list order.
        /// </summary>
        System.Collections.Generic.IEnumerable<ICodeCompletionAttributeParameter> ICodeCompletionAttribute.Parameters
        {
            get 
            {
                IAttributeParameterList paramList = this.ParameterList;
                foreach(ICodeCompletionAttributeParameter param in paramList.PositionalParameters) 
                {
                    yield return param;
                }
                foreach(ICodeCompletionAttributeParameter param in paramList.NamedParameters) 
                {
                    yield return param;
                }
            }
        }
        AttributeTarget ICodeCompletionAttribute.Target
        {
            get 
            { 
                return this.Target.Value;
            }
        }
        /// <summary>
        /// Checks the name for null, then answers false for every non-null name. GetValue likewise
        /// returns null after the same check.
        /// </summary>
        bool ICodeCompletionAttribute.HasProperty(string propertyName)
        {
            if (propertyName == null)
            {
                throw new ArgumentNullException("propertyName");
            }
            return false;
        }
        object ICodeCompletionAttribute.GetValue(string propertyName)
        {
            if (propertyName == null)
            {
                throw new ArgumentNullException("propertyName");
            }
            return null;
        }

        #endregion

        #region AttributeTargetValue

        internal AttributeTargetValue attributeTargets;

        IAttributeTargetValue IAttribute.Target { get { return this.attributeTargets; } }
        public AttributeTargetValue Target { get { return this.attributeTargets; } }

        #endregion

        #region TypeReference

        internal TypeReference attributeType;

        #endregion

        #region Constructors

        /// <summary>
        /// Takes XmlLoaderInfo. Only the parameter list is created here; this constructor leaves
        /// the type and the target unassigned.
        /// </summary>
        protected Attribute(XmlLoaderInfo info)
            : base(info)
        {
            this.attributeParameterList = new AttributeParameterList(this);
        }
        public Attribute(DataObject owner, ITypeReference attrType)
            : this(owner, attrType, AttributeTarget.None, null)
        { }
        public Attribute(DataObject owner, ITypeReference attrType, string[] positionalParameters)
            : this(owner, attrType, AttributeTarget.None, positionalParameters)
        { }
        /// <summary>
        /// Each string in positionalParameters becomes a PositionalParameter owned by the parameter
        /// list and is added in array order. A null array leaves the list empty. Example: {"a",
        /// "b"} gives two positional parameters, a then b, both with RawValue false.
        /// </summary>
        public Attribute(DataObject owner, ITypeReference attrType, AttributeTarget target, string[] positionalParameters)
            : base(owner)
        {
            this.attributeType = new TypeReference(this, attrType);
            this.attributeTargets = new AttributeTargetValue(this, target);
            this.attributeParameterList = new AttributeParameterList(this);
            if (positionalParameters != null)
            {
                foreach (string s in positionalParameters)
                {
                    PositionalParameter param = new PositionalParameter(this.attributeParameterList, s);
                    this.attributeParameterList.PositionalParameters.Add(param);
                }
            }
        }

        #endregion

        #region Methods

        public static Attribute CreateDeepClone(IAttribute attribute)
        {
            if (attribute == null)
            {
                throw new ArgumentNullException("attribute");
            }
            // Starts from an attribute with no owner, no type and target None, so
            // OnCreateDeepClone fills in every part.
            Attribute attr = new Attribute(null,null);
            attr.OnCreateDeepClone(attribute);
            return attr;
        }

        protected override void OnCreateDeepClone(ICodeObject codeObject)
        {
            IAttribute attr = codeObject as IAttribute;
            if (attr == null)
            {
                throw new ArgumentNullException("codeObject");
            }
            this.attributeTargets.Value = attr.Target.Value;
            // The TypeReference made by the constructor is replaced by a deep clone of the source
            // type, linked as a child of this attribute.
            this.LinkChildObject(this.attributeType = TypeReference.CreateDeepClone(attr.AttributeType));

            // Clones are appended to the lists. Named parameters are copied before positional
            // ones, and each list keeps the source order. A null parameter list on the source
            // leaves both lists empty.
            if (attr.ParameterList != null)
            {
                int i;
                for (i = 0; i < attr.ParameterList.NamedParameters.Count; i++)
                {
                    this.attributeParameterList.NamedParameters.Add(NamedParameter.CreateDeepClone(attr.ParameterList.NamedParameters[i]));
                }
                for (i = 0; i < attr.ParameterList.PositionalParameters.Count; i++)
                {
                    this.attributeParameterList.PositionalParameters.Add(PositionalParameter.CreateDeepClone(attr.ParameterList.PositionalParameters[i]));
                }
            }
            base.OnCreateDeepClone(codeObject);
        }

        #endregion
    }
}
