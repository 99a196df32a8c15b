using System;
using System.Windows.Forms;

namespace MELMEREN.Windows.Forms.UICommandManagement
{
	/// <summary>
	/// <see cref="AbstractManualStateAction"/>
	/// </summary>
    public sealed class ManualStateAction : AbstractManualStateAction
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="handler">Action handler.</param>
		public ManualStateAction(MethodInvoker handler) : this(ActionState.IsAvailable | ActionState.IsVisible, handler)
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="state">Initial state.</param>
		/// <param name="handler">Action handler.</param>
        public ManualStateAction(ActionState state, MethodInvoker handler)
			: base(state)
		{
			// The one-argument constructor starts the action as available and visible but
			// unchecked. A null handler makes Execute do nothing.
			this.handler = handler;
		}

		/// <summary>
		/// <see cref="IAction.Execute"/>
		/// </summary>
		public override void Execute()
		{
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
