/*
 * Declares navigation and coordinate conversion for one navigable target, so no file is passed;
 * the fullest conversion also returns file line and column, and GetInterestingLevel rates a
 * position.
 */
using System.Drawing;

namespace MELMEREN.IDE.CodeNavigator
{
	public interface INavigatable
	{
		void NavigateTo();
		void NavigateTo(int line);
		void NavigateTo(int line, int column);
		void NavigateTo(Point location);

		Point ConvertToLocalCoordinates(int line, bool designMode);
		Point ConvertToLocalCoordinates(int line, int column, bool designMode);
		Point ConvertToLocalCoordinates(int line, int column, bool designMode, out int fileLine, out int fileColumn);

		Point[] ConvertToFileCoordinates(ref int line, ref int column, bool designMode);

        	int GetInterestingLevel(int line, int column, bool designMode);
	}
}
