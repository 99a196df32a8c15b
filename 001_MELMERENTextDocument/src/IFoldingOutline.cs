/*
 * Read-only indexed list of FoldingMotion entries, with a count.
 */
namespace MELMEREN.TextDocument {
	public interface IFoldingOutline
	{
		int Count
		{
			get;
		}
		
		FoldingMotion this[int index]
		{
			get;
		}
	}
}
