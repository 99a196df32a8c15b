/*
 * Describes one positional attribute argument: an expression string and a flag, RawValue. Each is
 * held in a value object owned by this parameter and persisted as an XML attribute, and RawValue
 * defaults to false. NamedParameter extends it with a member name. CreateDeepClone copies both
 * values into a new instance with no owner.
 */
using System; 
using MELMEREN.Localization;
using MELMEREN.CodeCompletion;

namespace MELMEREN.SourceCode.UserData
{
    [Serializable]
    [XMLAttributeAttribute("expression", "Expression"),
        XMLAttributeAttribute("rawValue", "RawValue", Default = false)]
    public class PositionalParameter : DataObject, 
        IPositionalParameter,
        ICodeCompletionAttributeParameter
    {
        #region StringValue

        internal StringValue expression;

        IStringValue IPositionalParameter.Expression { get { return this.expression; } }
        public StringValue Expression { get { return this.expression; } }

        #endregion

        #region BooleanValue

        internal BooleanValue rawValue;

        IBooleanValue IPositionalParameter.RawValue { get { return this.rawValue; } }
        public BooleanValue RawValue { get { return this.rawValue; } }

        #endregion

        #region Constructors

        /// <summary>
        /// The XmlLoaderInfo constructor leaves both value objects unassigned.
        /// </summary>
        protected PositionalParameter(XmlLoaderInfo info)
            : base(info)
        { }
        /// <summary>
        /// RawValue defaults to false, matching the XML default.
        /// </summary>
        public PositionalParameter(DataObject owner, string expression)
            : this(owner, expression, false)
        { }
        public PositionalParameter(DataObject owner, string expression, bool rawValue)
            : base(owner)
        {
            this.expression = new StringValue(this, expression);
            this.rawValue = new BooleanValue(this, rawValue);
        }

        #endregion

        #region Methods

        public static PositionalParameter CreateDeepClone(IPositionalParameter parameter)
        {
            if(parameter == null)
            {
                throw new ArgumentNullException("parameter");
            }
            // Only the two values are copied, not the owner.
            return new PositionalParameter(null, parameter.Expression.Value, parameter.RawValue.Value);
        }

        #endregion

        #region ICodeCompletionAttributeParameter Members
        /// <summary>
        /// Positional arguments carry no name, so the code-completion view reports null.
        /// </summary>
        string ICodeCompletionAttributeParameter.Name { get { return null; } }
        string ICodeCompletionAttributeParameter.Expression { get { return this.expression.Value; } }
        #endregion
    }
}
