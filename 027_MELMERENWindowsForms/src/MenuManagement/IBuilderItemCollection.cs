/*
 * Indexed item collection that creates and removes items by position, finds an item's index, and
 * reports total and visible counts.
 */
namespace MELMEREN.Windows.Forms.MenuManagement
{
	public interface IBuilderItemCollection
	{
		int Count { get; }
		IBuilderItem this[int index] { get; }
		
		IBuilderItem Create(int index);
		void Remove(int index);
		int IndexOf(IBuilderItem item);
		
		int VisibleCount { get; }
	}
}
