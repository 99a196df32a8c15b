/*
 * Contract for a function that maps a double input x to a double result.
 */
namespace MELMEREN.XSpace
{
	public interface IXAnimationTimeMapFunction
	{
		double Function(double x);
	}
}
