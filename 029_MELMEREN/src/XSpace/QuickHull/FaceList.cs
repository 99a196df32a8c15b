/*
 * A linked list that holds Face nodes: CheckNodeType accepts only Face, and First returns the head
 * typed as Face.
 */
using System.Collections.Generic;

namespace MELMEREN.XSpace.QuickHull
{
    class FaceList : LinkedList
    {
        protected override bool CheckNodeType(ILinkedListNode node)
        {
            return node is Face;
        }

        public Face First
        {
            get
            {
                return (Face)head;
            }
        }
    }
}
