namespace MELMEREN.SourceCode
{
	/// <summary>
	/// Represents a class stereotype value.
	/// </summary>
	public interface IClassTypeValue : IGeneralValue
	{
		/// <summary>
		/// Gets or sets the value of the class stereotype value.
		/// </summary>
		ClassStereotype Value
		{
			// The values are the distinct bits 1, 2 and 4, not zero-based indexes.
			get;
			set;
		}
	}
}
