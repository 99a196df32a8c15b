/*
 * Groups an attribute's arguments into a positional and a named parameter collection, both owned
 * by this list and persisted in that order. Both constructors create both collections, so neither
 * property is null after construction.
 */
using System;
using MELMEREN.Localization;

namespace MELMEREN.SourceCode.UserData
{
    [Serializable]
    [XMLCollectionAttribute(100, "positionalParameters", "PositionalParameter", typeof(PositionalParameter))]
    [XMLCollectionAttribute(200, "namedParameters", "NamedParameter", typeof(NamedParameter))]
    public class AttributeParameterList : LanguageEntity, IAttributeParameterList
    {
        #region PositionalParameterCollection

        internal PositionalParameterCollection positionalParameters;

        IPositionalParameterCollection IAttributeParameterList.PositionalParameters { get { return this.positionalParameters; } }
        public PositionalParameterCollection PositionalParameters { get { return this.positionalParameters; } }

        #endregion

        #region NamedParameterCollection

        /// <summary>
        /// Holds only NamedParameter items; its OnValidate rejects any other object.
        /// </summary>
        internal NamedParameterCollection namedParameters;

        INamedParameterCollection IAttributeParameterList.NamedParameters { get { return this.namedParameters; } }
        public NamedParameterCollection NamedParameters { get { return this.namedParameters; } }

        #endregion

        #region Constructors

        /// <summary>
        /// Takes XmlLoaderInfo and creates both collections empty, just as the owner-based
        /// constructor does.
        /// </summary>
        protected AttributeParameterList(XmlLoaderInfo info)
            : base(info)
        {
            this.positionalParameters = new PositionalParameterCollection(this);
            this.namedParameters = new NamedParameterCollection(this);
        }
        public AttributeParameterList(DataObject owner)
            : base(owner)
        {
            this.positionalParameters = new PositionalParameterCollection(this);
            this.namedParameters = new NamedParameterCollection(this);
        }

        #endregion
    }
}
