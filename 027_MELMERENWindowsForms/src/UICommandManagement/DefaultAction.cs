using System;

namespace MELMEREN.Windows.Forms.UICommandManagement
{
	/// <summary>
	/// Class implements default action.
	/// </summary>
	public sealed class DefaultAction : IAction, IDisposable
	{
		/// <summary>
		/// Undefined action.
		/// </summary>
		public static readonly DefaultAction Hidden = new DefaultAction(ActionState.None);

		/// <summary>
		/// Unavailable visible action.
		/// </summary>
		public static readonly DefaultAction Unavailable = new DefaultAction(ActionState.IsVisible);

		/// <summary>
		/// Available visible action.
		/// </summary>
		public static readonly DefaultAction Available = new DefaultAction(ActionState.IsAvailable | ActionState.IsVisible);
		
		/// <summary>
		/// Checked unavailable visible action.
		/// </summary>
		public static readonly DefaultAction CheckedUnavailable = new DefaultAction(ActionState.IsChecked | ActionState.IsVisible);
		
		/// <summary>
		/// Checked available visible action.
		/// </summary>
		public static readonly DefaultAction CheckedAvailable = new DefaultAction(ActionState.IsAvailable | ActionState.IsChecked | ActionState.IsVisible);

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="state">State of this action.</param>
		private DefaultAction(ActionState state)
		{
			// The state is fixed at construction, so each shared instance keeps one state for its
			// lifetime.
			this.state = state;
		}

		/// <summary>
		/// <see cref="IAction.Execute"/>
		/// </summary>
		public void Execute()
		{
			//	Do nothing
		}

		/// <summary>
		/// <see cref="IAction.State"/>
		/// </summary>
		public ActionState State
		{
			// There is no setter, so these shared instances never change state and never need to
			// notify anyone.
			get
			{
				return state;
			}
		}

		/// <summary>
		/// <see cref="IDisposable"/>
		/// </summary>
		public void Dispose()
		{
			// The object holds no resources; suppressing finalization only spares the finalizer
			// queue.
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// <see cref="IAction.StateChanged"/>
		/// </summary>
		/// <remarks>
		/// We use add/remove accessors here because we don't want to waste memory by
		/// declaring empty subscriber list.
		/// </remarks>
		public event EventHandler StateChanged
		{
			// Subscriptions are dropped on purpose, because the state can never change and holding
			// handlers would only keep subscribers alive.
			add
			{
			}
			remove
			{
			}
		}

		private readonly ActionState state;
	}
}
