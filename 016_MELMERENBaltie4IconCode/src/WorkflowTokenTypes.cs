/*
 * Wraps three enums, IconDirection, StringAlignment and LiteralType, as GeneralValue objects
 * attached to an owner DataObject. All three follow one pattern. The constructor stores the
 * initial value without raising an event. The typed Value setter raises OnValueChanged only when
 * the value actually changes. UntypedValue and ValueType let generic code read and write the value
 * as an object and learn its enum type.
 */
namespace MELMEREN.Baltie4.IconCode
{
    [System.Serializable()]
    public class IconDirectionValue : MELMEREN.SourceCode.UserData.GeneralValue
    {
        /// <summary>
        /// Backing field. Writes after construction go through Value so that listeners are
        /// notified.
        /// </summary>
        protected IconDirection val;

        protected IconDirectionValue(MELMEREN.SourceCode.UserData.XmlLoaderInfo info)
            : base(info)
        {
        }

        #region Public Members

        /// <summary>
        /// The setter unboxes to IconDirection. A boxed value of another type throws
        /// InvalidCastException, and null throws NullReferenceException.
        /// </summary>
        public override object UntypedValue
        {
            get { return Value; }
            set { Value = (IconDirection)value; }
        }

        public override System.Type ValueType
        {
            get { return typeof(IconDirection); }
        }

        /// <summary>
        /// Assigning the field directly means no change event is raised for the initial value.
        /// </summary>
        public IconDirectionValue(MELMEREN.SourceCode.UserData.DataObject owner, IconDirection value)
            : base(owner)
        {
            this.val = value;
        }

        public IconDirection Value
        {
            get { return this.val; }
            // The comparison and the write happen under a lock on this instance, and the event is
            // raised inside that lock, so handlers run while it is held. Setting an equal value
            // does nothing.
            set
            {
                lock (this)
                {
                    if (value != this.val)
                    {
                        this.val = value;
                        OnValueChanged(new MELMEREN.SourceCode.ChangeEventArgs(this));
                    }
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// Same pattern as IconDirectionValue, for System.Drawing.StringAlignment.
    /// </summary>
    [System.Serializable()]
    public class StringAlignmentValue : MELMEREN.SourceCode.UserData.GeneralValue
    {
        protected System.Drawing.StringAlignment val;

        protected StringAlignmentValue(MELMEREN.SourceCode.UserData.XmlLoaderInfo info)
            : base(info)
        {
        }

        #region Public Members

        public override System.Type ValueType
        {
            get { return typeof(System.Drawing.StringAlignment); }
        }

        public override object UntypedValue
        {
            get { return Value; }
            // Unboxes to StringAlignment. A value of another type, or null, throws.
            set { Value = (System.Drawing.StringAlignment)value; }
        }

        public StringAlignmentValue(MELMEREN.SourceCode.UserData.DataObject owner, System.Drawing.StringAlignment value)
            : base(owner)
        {
            this.val = value;
        }

        public System.Drawing.StringAlignment Value
        {
            get { return this.val; }
            // Example: with Near stored, setting Center raises OnValueChanged once, and setting
            // Center again raises nothing.
            set
            {
                lock (this)
                {
                    if (value != this.val)
                    {
                        this.val = value;
                        OnValueChanged(new MELMEREN.SourceCode.ChangeEventArgs(this));
                    }
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// Same pattern again, for LiteralType.
    /// </summary>
    [System.Serializable()]
    public class LiteralTypeValue : MELMEREN.SourceCode.UserData.GeneralValue
    {
        protected LiteralType val;

        protected LiteralTypeValue(MELMEREN.SourceCode.UserData.XmlLoaderInfo info)
            : base(info)
        {
        }

        #region Public Members

        public override object UntypedValue
        {
            get { return Value; }
            // Unboxes to LiteralType. A value of another type, or null, throws.
            set { Value = (LiteralType)value; }
        }

        public override System.Type ValueType
        {
            get { return typeof(LiteralType); }
        }

        public LiteralTypeValue(MELMEREN.SourceCode.UserData.DataObject owner, LiteralType value)
            : base(owner)
        {
            this.val = value;
        }

        public LiteralType Value
        {
            get { return this.val; }
            // Raises OnValueChanged only on a real change, under a lock on this instance.
            set
            {
                lock (this)
                {
                    if (value != this.val)
                    {
                        this.val = value;
                        OnValueChanged(new MELMEREN.SourceCode.ChangeEventArgs(this));
                    }
                }
            }
        }

        #endregion
    }
}
