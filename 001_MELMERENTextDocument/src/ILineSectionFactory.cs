/*
 * Creates a LineSection bound to a given LineTracker.
 */
namespace MELMEREN.TextDocument {
	public interface ILineSectionFactory
	{
		LineSection Create(LineTracker lineTracker);
	}
}
