/*
 * Describes a named attribute argument. It is a PositionalParameter, with its expression and
 * raw-value flag, plus a member name persisted as an XML attribute. CreateDeepClone copies the
 * three values into a new instance with no owner. The code-completion view reports the member name
 * as Name.
 */
using System; 
using MELMEREN.Localization;
using MELMEREN.CodeCompletion;

namespace MELMEREN.SourceCode.UserData
{
    [Serializable]
    [XMLAttributeAttribute("memberName", "MemberName")]
    public class NamedParameter : PositionalParameter, INamedParameter, ICodeCompletionAttributeParameter
    {
        #region StringValue

        internal StringValue memberName;

        IStringValue INamedParameter.MemberName { get { return this.memberName; } }
        public StringValue MemberName { get { return this.memberName; } }

        #endregion

        #region Constructors

        /// <summary>
        /// The XmlLoaderInfo constructor leaves memberName unassigned.
        /// </summary>
        protected NamedParameter(XmlLoaderInfo info)
            : base(info)
        { }
        public NamedParameter(DataObject owner, string memberName, string expression)
            : this(owner, memberName, expression, false)
        { }
        public NamedParameter(DataObject owner, string memberName, string expression, bool rawValue)
            : base(owner, expression, rawValue)
        {
            this.memberName = new StringValue(this, memberName);
        }

        #endregion

        #region Methods

        public static NamedParameter CreateDeepClone(INamedParameter parameter)
        {
            if (parameter == null)
            {
                throw new ArgumentNullException("parameter");
            }
            // Only the member name, expression and raw-value flag are copied; the clone is created
            // with a null owner.
            return new NamedParameter(null, parameter.MemberName.Value, parameter.Expression.Value, parameter.RawValue.Value);
        }

        #endregion

        #region ICodeCompletionAttributeParameter Members
        string ICodeCompletionAttributeParameter.Name { get { return this.memberName.Value; } }
        /// <summary>
        /// Returns the same text as the inherited Expression property.
        /// </summary>
        string ICodeCompletionAttributeParameter.Expression { get { return this.expression.Value; } }
        #endregion
    }
}
