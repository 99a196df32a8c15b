using MELMEREN.SourceCode;

namespace MELMEREN.SourceCode
{
	/// <summary>
	/// Summary description for FieldModifierFilter.
	/// </summary>
	public class FieldModifierFilter : IFilteredEnumeratorFilter
	{
		private bool 
			filter, 
			filterNonHasFieldModifier; 

		private FieldModifier flags; // is,  if ANY flag assigned we use this flags

		public FieldModifierFilter ( FieldModifier flags ) : this ( flags, true, false ) { }
		public FieldModifierFilter ( FieldModifier flags , bool filter ) : this ( flags, filter, false ) {}
		public FieldModifierFilter ( FieldModifier flags , bool filter , bool filterNonHasFieldModifier )
		{
			this.filter = filter; 
			this.flags = flags ;
			this.filterNonHasFieldModifier = filterNonHasFieldModifier ;
		}

		/// <summary>
		/// With filter true, elements having any of the flags are removed; with filter false, only
		/// those having one are kept. Objects without modifiers return filterNonHasFieldModifier.
		/// </summary>
		public bool IsFiltered ( object value )
		{
			if ( value is IHasFieldModifier ) 
			{
				IHasFieldModifier i = ( IHasFieldModifier ) value ; 
				// Example: flags with bits 1|4 and a modifier value of 4 give a nonzero AND, so
				// the result equals filter.
				return ( ( ( i.Modifier.Value & flags ) != 0 ) == filter ) ;
			}

			return filterNonHasFieldModifier ; 
		}
	}
}
