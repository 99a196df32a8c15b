using System;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.UserData;
using Number = System.Double;

namespace MELMEREN.Baltie4.IconCode
{
    /// <summary>
    /// Represents a destruct value that holds an numeric value as double.
    /// </summary>
    [Serializable]
    public class NumberValue : GeneralValue
    {
        protected NumberValue(XmlLoaderInfo info) : base(info)
        {
        }

        public override Type ValueType
        {
            // Number is an alias for double here.
            get { return typeof(Number); }
        }
        
        /// <summary>
        /// The value designated by the receiving instance of <see cref="MELMEREN.Baltie4.IconCode.NumberValue"/>.
        /// </summary>
        protected Number val;
        
        public NumberValue(DataObject owner, Number value) : base(owner)
        {
            // Set directly, so construction raises no ValueChanged.
            this.val = value;
        }
        
        public override object UntypedValue
        {
            get
            {
                return Value;
            }
            set
            {
                // Unboxing needs a boxed double exactly; another numeric type throws.
                Value = (Number)value;
            }
        }

        /// <summary>
        /// The typed value designated by the target.
        /// </summary>
        public Number Value
        {
            get
            {
                return val;
            }
            set
            {
                // Locks on the instance itself.
                lock (this)
                {
                    // Plain double compare: assigning NaN always counts as a change and raises the
                    // event, since NaN never equals itself.
                    if (value != val)
                    {
                        val = value;
                        OnValueChanged(new ChangeEventArgs(this));
                    }
                }
            }
        }
    }
}
