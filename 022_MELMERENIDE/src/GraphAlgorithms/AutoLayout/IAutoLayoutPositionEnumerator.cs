using System.Collections;

namespace MELMEREN.IDE.GraphAlgorithms.AutoLayout
{
	/// <summary>
	/// Enumerates the positions an algorithm changed in one iteration, handed to the listeners of
	/// its iteration and completion events.
	/// </summary>
	public interface IAutoLayoutPositionEnumerator : IEnumerator
	{
	}
}
