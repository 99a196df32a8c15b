namespace MELMEREN.SourceCode.Project
{
	/// <summary>
	/// A satellite that only stands in for the real one until the project is loaded: the object
	/// its Load returns replaces it in the satellite manager.
	/// </summary>
	public interface ISatelliteProxy : ISatellite
	{
	}
}
