namespace MELMEREN.SourceCode
{
	/// <summary>
	/// Represents a bool general value.
	/// </summary>
	[System.ComponentModel.TypeConverter(typeof(BooleanValueConverter))]
	public interface IBooleanValue : IGeneralValue
	{
		/// <summary>
		/// Gets or sets the value of the bool value.
		/// </summary>
		bool Value
		{
			// Designer conversion comes from BooleanValueConverter, named in the interface
			// attribute.
			get;
			set;
		}
	}
}
