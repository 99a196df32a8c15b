namespace MELMEREN.SourceCode
{
	/// <summary>
	/// Event data for a value change.
	/// </summary>
	public class ValueChangeEventArgs : ChangeEventArgs
	{
		private object 
			oldValue, 
			newValue;
		
		/// <summary>
		/// Both values are kept as given; null is allowed for either.
		/// </summary>
		public ValueChangeEventArgs ( IChangeNotifier changedObject, object oldValue, object newValue ) : base ( changedObject )
		{
			this.oldValue = oldValue; 
			this.newValue = newValue; 
		}

        /// <summary>
        /// old value
        /// </summary>
		public object OldValue { get { return oldValue; } } 

        /// <summary>
        /// new value
        /// </summary>
		public object NewValue { get { return newValue; } } 

	}
}
