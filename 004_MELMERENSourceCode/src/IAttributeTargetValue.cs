using MELMEREN.CodeCompletion;

namespace MELMEREN.SourceCode
{
	/// <summary>
	/// Represents an attribute target value.
	/// </summary>
	public interface IAttributeTargetValue
	{
		/// <summary>
		/// Gets or sets the value of the attribute target value.
		/// </summary>
		AttributeTarget Value
		{
			// Default means the attribute is written without a target prefix.
			get;
			set;
		}
	}
}
