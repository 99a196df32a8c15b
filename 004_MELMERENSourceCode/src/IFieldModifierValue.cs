namespace MELMEREN.SourceCode
{
	/// <summary>
	/// Represents a field modifier value.
	/// </summary>
	public interface IFieldModifierValue : IGeneralValue
	{
		/// <summary>
		/// Gets or sets the value of the field modifier value.
		/// </summary>
		FieldModifier Value
		{
			// In J# output, ReadOnly is written as final and Constant as const.
			get;
			set;
		}
	}
}
