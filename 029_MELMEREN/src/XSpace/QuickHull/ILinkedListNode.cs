/*
 * Node of a doubly linked list, with settable Next and Prev links to other nodes.
 */
namespace MELMEREN.XSpace.QuickHull
{
    internal interface ILinkedListNode
    {
        ILinkedListNode Next { get; set; }
        ILinkedListNode Prev { get; set; }
    }
}
