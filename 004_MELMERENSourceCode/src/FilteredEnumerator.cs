/*
 * Wraps an enumerator and yields only the items that no filter marks as filtered, serving as both
 * enumerator and enumerable over one shared position.
 */
using System;
using System.Collections;

namespace MELMEREN.SourceCode
{
	/// <summary>
	/// Summary description for FilteredEnumerator.
	/// </summary>
	public class FilteredEnumerator : IEnumerator, IEnumerable
	{
		private IEnumerator underlyingEnumerator; 
		public IEnumerator UnderlyingEnumerator { get { return underlyingEnumerator; } }

		private IFilteredEnumeratorFilter[] filters ; 
		public IFilteredEnumeratorFilter[] Filters { get { return filters; } }

		/// <summary>
		/// A null filters array, or null entries in it, filter nothing.
		/// </summary>
		public FilteredEnumerator (IEnumerator underlyingEnumerator , params IFilteredEnumeratorFilter[] filters )
		{
			if ( underlyingEnumerator == null ) 
				throw new ArgumentNullException ( "underlyingEnumerator" ); 

			this.underlyingEnumerator = underlyingEnumerator; 
			this.filters = filters ; 
		}

		public void Reset() { underlyingEnumerator.Reset(); }
		public object Current { get { return underlyingEnumerator.Current; } }
		public bool MoveNext()
		{
			// Skips items until one passes every filter; checking an item stops at the first
			// filter that rejects it.
			while ( underlyingEnumerator.MoveNext() ) 
			{
				bool filtered = false;
				if ( filters != null ) 
					for ( int i = 0; i < filters.Length && ! filtered; i ++ )
						if ( filters[i] != null && filters[i].IsFiltered ( underlyingEnumerator.Current ) ) 
							filtered = true;

				if ( ! filtered )
					return true;
			}
			return false;
		}
		/// <summary>
		/// Returns itself, so a second foreach continues from the current position unless Reset is
		/// called first.
		/// </summary>
		public IEnumerator GetEnumerator() { return this; }
	}
}
