namespace MELMEREN.SourceCode
{
	/// <summary>
	/// Represents a generic codelinkage value.
	/// </summary>
	public interface ICodeLinkageValue : IGeneralValue
	{
		/// <summary>
		/// Gets or sets the value of the codelinkage value.
		/// </summary>
		CodeLinkage Value
		{
			// Abstract, Override and OverrideSealed all include the Virtual bit, e.g. Abstract is
			// 16 + 1 = 17.
			get;
			set;
		}
	}
}
