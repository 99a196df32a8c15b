namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// The operator of a logical operator icon.
	/// </summary>
	public enum LogicalOperator
	{
		LogicalOr = 0,
		LogicalAnd = 1
	}
}
