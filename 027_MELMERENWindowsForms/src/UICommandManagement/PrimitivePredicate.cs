using System;

namespace MELMEREN.Windows.Forms.UICommandManagement
{
	/// <summary>
	/// A predicate holding a value that its owner sets.
	/// </summary>
	public class PrimitivePredicate : DisposableObject, IPredicate
	{
		/// <summary>
		/// A predicate that is always true.
		/// </summary>
		public static readonly PrimitivePredicate True = new PrimitivePredicate(true);

		/// <summary>
		/// A predicate that is always false.
		/// </summary>
		public static readonly PrimitivePredicate False = new PrimitivePredicate(false);

		private bool value;

		public PrimitivePredicate(bool value)
		{
			this.value = value;
		}

		/// <summary>
		/// Gets or sets the value; setting another value raises ValueChanged.
		/// </summary>
		public bool Value
		{
			get
			{
				return value;
			}
			set
			{
				if (this.value != value)
				{
					this.value = value;
					EventHandler handler = ValueChanged;
					if (handler != null)
					{
						handler(this, EventArgs.Empty);
					}
				}
			}
		}

		/// <summary>
		/// <see cref="IPredicate.Activate"/>; the value needs no watching.
		/// </summary>
		public void Activate()
		{
		}

		/// <summary>
		/// <see cref="IPredicate.Deactivate"/>
		/// </summary>
		public void Deactivate()
		{
		}

		/// <summary>
		/// <see cref="IPredicate.ValueChanged"/>
		/// </summary>
		public event EventHandler ValueChanged;
	}
}
