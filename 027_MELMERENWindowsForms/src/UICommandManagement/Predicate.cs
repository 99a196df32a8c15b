using System;

namespace MELMEREN.Windows.Forms.UICommandManagement
{
	public abstract class AbstractPredicateProvider : DisposableObject, IPredicateProvider
	{
		#region Abstract Members

		public abstract IPredicate this[string predicateName] {get;}

		#endregion
	}

	/// <summary>
	/// Provides a generic implementation of <see cref="IPredicateProvider">predicate provider contract</see>.
	/// </summary>
	public sealed class PredicateContainer : AbstractPredicateProvider
	{
		private System.Collections.Hashtable predicates;

		/// <summary>
		/// Gets the predicate object by the specified predicate name.
		/// If there's no predicate object registerd with the specified predicate name, <see langword="null"/> value is returned.
		/// </summary>
		/// <param name="predicateName">Name of the predicate.</param>
		public override IPredicate this[string predicateName]
		{
			get
			{
				// A null name throws here, while an unknown name returns null.
				if (predicateName == null)
				{
					throw new ArgumentNullException("predicateName");
				}

				return this.predicates == null ? null : (IPredicate)this.predicates[predicateName];
			}
		}

		/// <summary>
		/// Adds a new predicate object associating it with specified predicate name.
		/// </summary>
		/// <param name="predicateName">Name of the predicate.</param>
		/// <param name="predicate">Predicate object.</param>
		public void Add(string predicateName, IPredicate predicate)
		{
			if (predicateName == null)
			{
				throw new ArgumentNullException("predicateName");
			}

			if (predicate == null)
			{
				throw new ArgumentNullException("predicate");
			}

			if (this.predicates != null)
			{
				// A duplicate name throws instead of replacing the existing predicate.
				if (this.predicates.ContainsKey(predicateName))
				{
					throw new ArgumentException("Predicate name already occupied.", "predicateName");
				}
			}
			else
			{
				this.predicates = new System.Collections.Hashtable();
			}

			this.predicates.Add(predicateName, predicate);
		}

		/// <summary>
		/// Removes a predicate object associated with the specified predicate name.
		/// If there's no predicate object registerd with the specified predicate name, nothing happens.
		/// </summary>
		/// <param name="predicateName">Name of the predicate.</param>
		public void Remove(string predicateName)
		{
			if (predicateName == null)
			{
				throw new ArgumentNullException("predicateName");
			}

			if (this.predicates != null && this.predicates.ContainsKey(predicateName))
			{
				this.predicates.Remove(predicateName);
			}
		}

		/// <summary>
		/// Removes all the predicate objects from this container.
		/// </summary>
		public void Clear()
		{
			if (this.predicates != null)
			{
				// If there're some registered predicates
				int nCount = this.predicates.Count;
				if (nCount > 0)
				{
					// Deregister them all
					this.predicates.Clear();
				}
			}
		}

		/// <summary>
		/// Releases all nested predicates' resources.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				System.Collections.Hashtable list = this.predicates;
				if (list != null)
				{
					// The field is cleared before the predicates are disposed, so lookups made
					// during disposal find nothing.
					this.predicates = null;

					foreach (IPredicate p in list.Values)
					{
						p.Dispose();
					}
				}
			}

			base.Dispose (disposing);
		}
	}
}
