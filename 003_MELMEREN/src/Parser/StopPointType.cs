namespace MELMEREN.Parser
{
	/// <summary>
	/// Represents an enumeration identifying a type of stop-point.
	/// </summary>
	public enum StopPointType
	{
	    /// <summary>
	    /// A stop point measured by line and character location.
	    /// </summary>
	    Location,
	    Position
	}
}
