using System;

namespace MELMEREN.Windows.Forms.UICommandManagement
{
	/// <summary>
	/// A predicate whose value is a function of two other predicates' values; it follows them
	/// while it is active.
	/// </summary>
	public abstract class FunctionPredicate : AbstractManagedPredicate
	{
		private readonly IPredicate operand1;
		private readonly IPredicate operand2;

		protected FunctionPredicate(IPredicate operand1, IPredicate operand2)
		{
			if (operand1 == null)
			{
				throw new ArgumentNullException("operand1");
			}
			if (operand2 == null)
			{
				throw new ArgumentNullException("operand2");
			}
			this.operand1 = operand1;
			this.operand2 = operand2;
		}

		/// <summary>
		/// Combines the operands' values.
		/// </summary>
		protected abstract bool Function(bool operandValue1, bool operandValue2);

		public override bool Value
		{
			get
			{
				return Function(operand1.Value, operand2.Value);
			}
			set
			{
				// The value follows the operands only.
				throw new InvalidOperationException();
			}
		}

		protected override void StartListening()
		{
			operand1.Activate();
			operand2.Activate();
			operand1.ValueChanged += new EventHandler(operand_ValueChanged);
			operand2.ValueChanged += new EventHandler(operand_ValueChanged);
		}

		protected override void StopListening()
		{
			operand1.ValueChanged -= new EventHandler(operand_ValueChanged);
			operand2.ValueChanged -= new EventHandler(operand_ValueChanged);
			operand1.Deactivate();
			operand2.Deactivate();
		}

		private void operand_ValueChanged(object sender, EventArgs e)
		{
			FireValueChanged(EventArgs.Empty);
		}
	}
}
