using System;
using System.Windows.Forms;

namespace MELMEREN.Windows.Forms.UICommandManagement
{
	/// <summary>
	/// <see cref="AbstractAutomaticStateAction"/>
	/// </summary>
    public sealed class AutomaticStateAction : AbstractAutomaticStateAction
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="isAvailable">Predicate for calculating IsAvailable state flag.</param>
		/// <param name="handler">Delegate for executing action.</param>
		public AutomaticStateAction(IPredicate isAvailable, MethodInvoker handler) : this(isAvailable, PrimitivePredicate.False, handler)
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="isAvailable">Predicate for calculating IsAvailable state flag.</param>
		/// <param name="isChecked">Predicate for calculating IsChecked state flag.</param>
		/// <param name="handler">Delegate for executing action.</param>
        public AutomaticStateAction(IPredicate isAvailable, IPredicate isChecked, MethodInvoker handler) : base(isAvailable, isChecked)
		{
			// Unless checked is given, the item is never checked; it is always visible, because
			// the base constructor used here fills in True for visible.
			this.handler = handler;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="isAvailable">Predicate for calculating IsAvailable state flag.</param>
		/// <param name="isChecked">Predicate for calculating IsChecked state flag.</param>
		/// <param name="isVisible">Predicate for calculating IsVisible state flag.</param>
		/// <param name="handler">Delegate for executing action.</param>
        public AutomaticStateAction(IPredicate isAvailable, IPredicate isChecked, IPredicate isVisible, MethodInvoker handler) : base(isAvailable, isChecked, isVisible)
		{
			this.handler = handler;
		}

		/// <summary>
		/// <see cref="IAction.Execute"/>
		/// </summary>
		public override void Execute()
		{
			// A null handler is allowed and makes Execute do nothing, leaving the action with
			// state only.
			if (handler != null)
			{
				handler();
			}
		}

		/// <summary>
		/// Action handler.
		/// </summary>
        private readonly MethodInvoker handler;
	}
}
