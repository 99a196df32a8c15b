using System;

namespace MELMEREN.Windows.Forms.UICommandManagement
{
	/// <summary>
	/// Tells which command a template item held before and which it holds now.
	/// </summary>
	public class UICommandChangeEventArgs : EventArgs
	{
		private readonly IUICommand oldUICommand;
		private readonly IUICommand newUICommand;

		public UICommandChangeEventArgs(IUICommand oldUICommand, IUICommand newUICommand)
		{
			this.oldUICommand = oldUICommand;
			this.newUICommand = newUICommand;
		}

		public IUICommand OldUICommand
		{
			get { return oldUICommand; }
		}

		public IUICommand NewUICommand
		{
			get { return newUICommand; }
		}
	}
}
