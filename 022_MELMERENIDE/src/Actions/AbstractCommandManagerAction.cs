using System;
using MELMEREN.Windows.Forms.UICommandManagement;

namespace MELMEREN.IDE.Actions
{
	/// <summary>
	/// An action over a command manager: whenever the manager's commands change (something done,
	/// undone or redone) the action's state may change, so it raises StateChanged; so it does when
	/// another manager is set. Subclasses give State and Execute.
	/// </summary>
	public abstract class AbstractCommandManagerAction : DisposableObject, IAction
	{
		private CommandManager commandManager;

		protected AbstractCommandManagerAction(CommandManager commandManager)
		{
			CommandManager = commandManager;
		}

		/// <summary>
		/// The manager the action works on, or null.
		/// </summary>
		public CommandManager CommandManager
		{
			get { return commandManager; }
			set
			{
				if (commandManager == value)
				{
					return;
				}
				if (commandManager != null)
				{
					commandManager.CommandChanged -= new EventHandler(commandManager_CommandChanged);
				}
				commandManager = value;
				if (commandManager != null)
				{
					commandManager.CommandChanged += new EventHandler(commandManager_CommandChanged);
				}
				OnStateChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// <see cref="IAction.State"/>
		/// </summary>
		public abstract ActionState State { get; }

		/// <summary>
		/// <see cref="IAction.Execute"/>
		/// </summary>
		public abstract void Execute();

		/// <summary>
		/// <see cref="IAction.StateChanged"/>
		/// </summary>
		public event EventHandler StateChanged;

		protected virtual void OnStateChanged(EventArgs e)
		{
			EventHandler handler = StateChanged;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		private void commandManager_CommandChanged(object sender, EventArgs e)
		{
			OnStateChanged(EventArgs.Empty);
		}

		/// <summary>
		/// The action stops listening to its manager.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && commandManager != null)
			{
				commandManager.CommandChanged -= new EventHandler(commandManager_CommandChanged);
				commandManager = null;
			}
			base.Dispose(disposing);
		}
	}
}
