using MELMEREN.SourceCode;

namespace MELMEREN.SourceCode
{
	/// <summary>
	/// Summary description for MemberAccessFilter.
	/// </summary>
	public class MemberAccessFilter : IFilteredEnumeratorFilter
	{
		private bool 
			filter, 
			filterNonHasMemberAccess ; 

		private MemberAccess flags; // is,  if ANY flag assigned we use this flags

		public MemberAccessFilter ( MemberAccess flags ) : this ( flags, true, false ) { }
		public MemberAccessFilter ( MemberAccess flags , bool filter ) : this ( flags, filter, false ) {}
		public MemberAccessFilter ( MemberAccess flags , bool filter , bool filterNonHasMemberAccess )
		{
			this.filter = filter; 
			this.flags = flags ;
			this.filterNonHasMemberAccess = filterNonHasMemberAccess ;
		}

        /// <summary>
        /// filterNonHasMemberAccess if value is not IHasMemberAccess .. (usually is ModifierPlaceholder)
        /// </summary>
        /// <param name="value">enumerator</param>
        /// <returns>IsFiltered?</returns>
		public bool IsFiltered ( object value )
		{
			// The same rule as FieldModifierFilter applies: filter true drops matching access,
			// false keeps only matching access.
			if ( value is IHasMemberAccess ) 
			{
				IHasMemberAccess i = ( IHasMemberAccess ) value ; 
				// A flags value of zero never matches, so every element with access is then
				// filtered exactly when filter is false.
				return ( ( ( i.Access.Value & flags ) != 0 ) == filter ) ;
			}

			return filterNonHasMemberAccess ; 
		}
	}
}
