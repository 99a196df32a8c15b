using System;

namespace MELMEREN.Windows.Forms.UICommandManagement
{
	/// <summary>
	/// Base class for mixed-mode actions.
	/// </summary>
	public abstract class AbstractManualStateAction : AbstractAction
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="state">Initial state.</param>
		public AbstractManualStateAction(ActionState state)
		{
			this.state = state;
		}

		/// <summary>
		/// <see cref="IAction.State"/>
		/// </summary>
		public sealed override ActionState State
		{
			get
			{
				return state;
			}
			set
			{
				// StateChanged is raised only on a real change, so setting the same value again
				// makes no notification.
				if (value != state)
				{
					state = value;
					FireStateChanged(EventArgs.Empty);
				}
			}
		}

		private ActionState state;
	}
}
