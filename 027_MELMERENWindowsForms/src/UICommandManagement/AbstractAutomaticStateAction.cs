using System;

namespace MELMEREN.Windows.Forms.UICommandManagement
{
	/// <summary>
	/// Abstract class for automatic state actions.
	/// </summary>
	public abstract class AbstractAutomaticStateAction : AbstractAction
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="isAvailable">Predicate for calculating IsAvailable state flag.</param>
		public AbstractAutomaticStateAction(IPredicate isAvailable) : this(isAvailable, PrimitivePredicate.False, PrimitivePredicate.True)
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="isAvailable">Predicate for calculating IsAvailable state flag.</param>
		/// <param name="isChecked">Predicate for calculating IsChecked state flag.</param>
		public AbstractAutomaticStateAction(IPredicate isAvailable, IPredicate isChecked) : this(isAvailable, isChecked, PrimitivePredicate.True)
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="isAvailable">Predicate for calculating IsAvailable state flag.</param>
		/// <param name="isChecked">Predicate for calculating IsChecked state flag.</param>
		/// <param name="isVisible">Predicate for calculating IsVisible state flag.</param>
		public AbstractAutomaticStateAction(IPredicate isAvailable, IPredicate isChecked, IPredicate isVisible)
		{
			// All three predicates are required; the shorter constructors supply False for checked
			// and True for visible.
			if (isAvailable == null)
			{
				throw new ArgumentNullException("isAvailable");
			}
			
			if (isChecked == null)
			{
				throw new ArgumentNullException("isChecked");
			}
			
			if (isVisible == null)
			{
				throw new ArgumentNullException("isVisible");
			}

			this.isAvailable = isAvailable;
			this.isChecked   = isChecked;
			this.isVisible   = isVisible;

			// Delegates to the same instance method compare equal, so this handler can later be
			// removed with a freshly created one.
			EventHandler listener = new EventHandler(predicate_ValueChanged);

			// Each predicate is activated before its handler is attached, and each catch undoes
			// only the steps of its own level and those nested inside before rethrowing, so a
			// failure leaves no predicate active or subscribed.
			this.isAvailable.Activate();
			try
			{
				this.isAvailable.ValueChanged += listener;
				this.isChecked.Activate();
				try
				{
					this.isChecked.ValueChanged += listener;
					this.isVisible.Activate();
					try
					{
						this.isVisible.ValueChanged += listener;
					}
					catch
					{
						this.isVisible.Deactivate();
						throw;
					}
				}
				catch
				{
					// Removing a handler that was never added does nothing, so this is harmless if
					// attaching failed.
					this.isChecked.ValueChanged -= listener;
					this.isChecked.Deactivate();
					throw;
				}
			}
			catch
			{
				this.isAvailable.ValueChanged -= listener;
				this.isAvailable.Deactivate();
				throw;
			}
		}
        
        protected override void Dispose(bool disposing)
		{
			// The flag makes repeated Dispose calls unsubscribe and deactivate only once.
			if (disposing && predicatesActivated)
			{
				predicatesActivated = false;
				// This new delegate equals the one attached in the constructor, so removal works.
				EventHandler listener = new EventHandler(predicate_ValueChanged);
				
				isAvailable.ValueChanged -= listener;
				isChecked.ValueChanged   -= listener;
				isVisible.ValueChanged   -= listener;
				
				isAvailable.Deactivate();
				isChecked.Deactivate();
				isVisible.Deactivate();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Predicate used for calculating IsAvailable state flag.
		/// </summary>
		protected IPredicate IsAvailablePredicate
		{
			get
			{
				return isAvailable;
			}
		}

		/// <summary>
		/// Predicate used for calculating IsChecked state flag.
		/// </summary>
		protected IPredicate IsCheckedPredicate
		{
			get
			{
				return isChecked;
			}
		}

		/// <summary>
		/// Predicate used for calculating IsVisible state flag.
		/// </summary>
		protected IPredicate IsVisiblePredicate
		{
			get
			{
				return isVisible;
			}
		}
		
		/// <summary>
		/// <see cref="IAction.State"/>
		/// </summary>
		public sealed override ActionState State
		{
			// State is recomputed from the predicates on every read, so it is always current
			// without caching.
			get
			{
				ActionState state = ActionState.None;

				if (isAvailable.Value)
				{
					state |= ActionState.IsAvailable;
				}

				if (isChecked.Value)
				{
					state |= ActionState.IsChecked;
				}

				if (isVisible.Value)
				{
					state |= ActionState.IsVisible;
				}

				return state;
			}
			set
			{
				// The state follows the predicates only, so it cannot be set directly.
				throw new InvalidOperationException();
			}
		}

		/// <summary>
		/// Any predicate change raises StateChanged once; subscribers read State again to get the
		/// new flags.
		/// </summary>
		private void predicate_ValueChanged(object sender, EventArgs e)
		{
			FireStateChanged(EventArgs.Empty);
		}

		private readonly IPredicate isAvailable;
		private readonly IPredicate isChecked;
		private readonly IPredicate isVisible;
		private bool predicatesActivated = true;
	}
}
