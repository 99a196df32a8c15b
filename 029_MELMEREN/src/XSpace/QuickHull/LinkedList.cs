namespace MELMEREN.XSpace.QuickHull
{
    /// <summary>
    /// Doubly linked list of nodes that carry their own links. Derived lists say which node
    /// types they accept.
    /// </summary>
    abstract class LinkedList
    {
        /// <summary>
        /// First node; null when the list is empty.
        /// </summary>
        protected ILinkedListNode head;
        private ILinkedListNode tail;
        private int count;

        /// <summary>
        /// True when <paramref name="node"/> may be put in this list.
        /// </summary>
        protected abstract bool CheckNodeType(ILinkedListNode node);

        public int Count
        {
            get { return count; }
        }

        /// <summary>
        /// Appends <paramref name="node"/> at the end.
        /// </summary>
        public void Add(ILinkedListNode node)
        {
            if (node == null || !CheckNodeType(node))
                throw new System.ArgumentException(null, "node");
            node.Prev = tail;
            node.Next = null;
            if (tail != null)
                tail.Next = node;
            else
                head = node;
            tail = node;
            count++;
        }

        /// <summary>
        /// Unlinks <paramref name="node"/>, which must be in this list.
        /// </summary>
        public void Remove(ILinkedListNode node)
        {
            if (node.Prev != null)
                node.Prev.Next = node.Next;
            else
                head = node.Next;
            if (node.Next != null)
                node.Next.Prev = node.Prev;
            else
                tail = node.Prev;
            node.Next = null;
            node.Prev = null;
            count--;
        }

        public void Clear()
        {
            head = null;
            tail = null;
            count = 0;
        }
    }
}
