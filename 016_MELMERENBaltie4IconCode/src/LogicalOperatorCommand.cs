/*
 * An icon command holding one logical operator in a LogicalOperatorValue. The operator takes part
 * in matching, cloning and the command's name. The value object raises a change event carrying the
 * old and new values only when the operator actually changes.
 */
using System;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// This class represents a logical operator.
	/// </summary>
	[Serializable]
	[XMLAttribute("logicalOperator", "LogicalOp")]
	public class LogicalOperatorCommand : IconCommand
	{
		#region Data members
		protected LogicalOperatorValue logicalOperator;
		#endregion

		#region Flow control
		public override IconCommand Clone()
		{
			LogicalOperatorCommand newCmd = (LogicalOperatorCommand) base.Clone();
			newCmd.logicalOperator.Value = logicalOperator.Value;
			return newCmd;
		}
		#endregion

		public override bool Matchs(IconCommand iconCommand, IconCommandMatchSettings settings)
		{
			if (!base.Matchs(iconCommand, settings))
				return false;

			// Unlike the color and text commands, the operator is compared even when settings ask
			// to match the icon type only.
			LogicalOperatorCommand cmd = (LogicalOperatorCommand) iconCommand;

			return logicalOperator.Value == cmd.logicalOperator.Value;
		}

		#region Properties
		public LogicalOperatorValue LogicalOperator
		{
			get { return logicalOperator; }
		}
		#endregion

		#region IIconCommand Members
		public override bool IsCommandSupported(Template template)
		{
			if (template == null)
			{
				throw new ArgumentNullException("template");
			}

			return true;
		}

		public override string GetName()
		{
			// Appends the operator's enum name; for example, the default operator gives the base
			// name plus "_LogicalAnd".
			return base.GetName() + "_" + logicalOperator.Value.ToString();
		}
		#endregion

		#region Constructors
		protected LogicalOperatorCommand(XmlLoaderInfo info)
			: base(info)
		{
		}

		public LogicalOperatorCommand()
			: this(MELMEREN.Baltie4.IconCode.LogicalOperator.LogicalAnd)
		{
		}

		public LogicalOperatorCommand(string value)
		{
			// Builds the operator from its XML string form through the simple-type converter, then
			// wraps it in a value owned by this command.
			logicalOperator = new LogicalOperatorValue(
				this, (LogicalOperator) XMLSimpleTypeConverter.FromXMLString(
				typeof(LogicalOperator), value));

		}
		public LogicalOperatorCommand(LogicalOperator logicalOperator)
		{
			this.logicalOperator = new LogicalOperatorValue(this, logicalOperator);

		}
		#endregion

	}

	//-----------------------------------------------------------------------
	#region LogicalOperatorValue
	/// <summary>
	/// Represents the value of a logical operator argument in an icon command.
	/// </summary>
	/// <seealso cref="GeneralValue"/>
	[Serializable]
	public class LogicalOperatorValue : GeneralValue
	{
		protected LogicalOperator val;

		protected LogicalOperatorValue(XmlLoaderInfo info)
			: base(info)
		{
		}

		public override object UntypedValue
		{
			get	{ return Value;	}
			// A value that is not a LogicalOperator, or a null, throws on the cast.
			set	{ Value = (LogicalOperator) value; }
		}

		public override Type ValueType
		{
			get { return typeof(LogicalOperator); }
		}

		#region Constructors
		/// <summary>
		/// Creates a new LogicalOperatorValue instance with a given value.
		/// </summary>
		/// <param name="value">The argument's value.</param>
		public LogicalOperatorValue(DataObject owner, LogicalOperator value)
			: base(owner)
		{
			this.val = value;
		}
		#endregion

		/// <summary>
		/// The argument value.
		/// </summary>
		public LogicalOperator Value
		{
			get
			{
				return val;
			}
			set
			{
				// The event args are built before the field changes, so they hold the old value.
				// The lock makes compare, assign and notify one step for callers locking on this
				// value, and handlers run while it is held.
				lock (this)
				{
					if (value != val)
					{
						ValueChangeEventArgs evt = new ValueChangeEventArgs(this, val, value);
						val = value;
						OnValueChanged(evt);
					}
				}
			}
		}
	}
	#endregion 
}
