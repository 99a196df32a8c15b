namespace MELMEREN.SourceCode
{
	/// <summary>
	/// Represents a class inheritance value.
	/// </summary>
	public interface IClassInheritanceValue : IGeneralValue
	{
		/// <summary>
		/// Gets or sets the value of the class inheritance value.
		/// </summary>
		ClassInheritance Value
		{
			// Only Abstract and Sealed produce a J# keyword; Normal and Static produce none.
			get;
			set;
		}
	}
}
