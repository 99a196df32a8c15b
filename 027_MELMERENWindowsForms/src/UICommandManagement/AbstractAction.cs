using System;

namespace MELMEREN.Windows.Forms.UICommandManagement
{
	/// <summary>
	/// Base class for actions: it raises StateChanged; subclasses give State and Execute.
	/// </summary>
	public abstract class AbstractAction : DisposableObject, IAction
	{
		/// <summary>
		/// <see cref="IAction.State"/>
		/// </summary>
		public abstract ActionState State { get; set; }

		/// <summary>
		/// <see cref="IAction.Execute"/>
		/// </summary>
		public abstract void Execute();

		/// <summary>
		/// <see cref="IAction.StateChanged"/>
		/// </summary>
		public event EventHandler StateChanged;

		/// <summary>
		/// Raises StateChanged.
		/// </summary>
		protected void FireStateChanged(EventArgs e)
		{
			EventHandler handler = StateChanged;
			if (handler != null)
			{
				handler(this, e);
			}
		}
	}
}
