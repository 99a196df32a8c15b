using System;

namespace MELMEREN.Windows.Forms.UICommandManagement
{
	/// <summary>
	/// Base class for predicates that watch something only while they are active: the first
	/// Activate starts listening, the last Deactivate stops it.
	/// </summary>
	public abstract class AbstractManagedPredicate : DisposableObject, IPredicate
	{
		private int activeCount;

		/// <summary>
		/// <see cref="IPredicate.Value"/>
		/// </summary>
		public abstract bool Value { get; set; }

		/// <summary>
		/// Starts watching the value's sources.
		/// </summary>
		protected abstract void StartListening();

		/// <summary>
		/// Stops watching the value's sources.
		/// </summary>
		protected abstract void StopListening();

		/// <summary>
		/// <see cref="IPredicate.Activate"/>
		/// </summary>
		public void Activate()
		{
			if (activeCount++ == 0)
			{
				StartListening();
			}
		}

		/// <summary>
		/// <see cref="IPredicate.Deactivate"/>
		/// </summary>
		public void Deactivate()
		{
			if (activeCount > 0 && --activeCount == 0)
			{
				StopListening();
			}
		}

		/// <summary>
		/// <see cref="IPredicate.ValueChanged"/>
		/// </summary>
		public event EventHandler ValueChanged;

		/// <summary>
		/// Raises ValueChanged.
		/// </summary>
		protected void FireValueChanged(EventArgs e)
		{
			EventHandler handler = ValueChanged;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && activeCount > 0)
			{
				activeCount = 0;
				StopListening();
			}
			base.Dispose(disposing);
		}
	}
}
