/*
 * Gives each node in a tree of location managers a text region computed from the node's integer
 * index among its parent's children. A parent keeps its children in a doubly linked list headed by
 * childrenInUse. recentChild marks where the next AddChild inserts: it is the last added child, or
 * the predecessor of the last released one. The start and end locations read the index on each
 * request, with start at (0, index) and end at (0, index + 1). Both are relative to the
 * ParentLocation that each subclass supplies.
 */
using System;
using MELMEREN.CodeCompletion;

namespace MELMEREN.SourceCode.UserData
{
    internal abstract class CodeCompletionLocationManager : ICompilationUnitSegmentRegion
    {
        /// <summary>
        /// Built once. Its locations read index live, so a changed index shows up without
        /// rebuilding the region.
        /// </summary>
        private readonly TextRegion region;
        /// <summary>
        /// Position among siblings; it is 0 for the list head and for a detached manager.
        /// </summary>
        private int index;
        private CodeCompletionChildLocationManager childrenInUse;
        private CodeCompletionChildLocationManager recentChild;

        public abstract ICompilationUnitSegment CompilationUnitSegment { get; }
        protected abstract TextLocation ParentLocation { get; }
        
        public CodeCompletionLocationManager()
        {
            this.region = new FixedTextRegion(new StartTextLocation(this), new EndTextLocation(this));
        }

        public abstract void AddTo(CodeCompletionLocationManager parent);
        public abstract void Release();

        public TextRegion Region
        {
            get { return this.region; }
        }

        /// <summary>
        /// Inserts the child after recentChild. The candidate index starts one past recentChild's
        /// index and walks forward past every sibling whose index is not above it, so existing
        /// indexes never shift. Example: recentChild has index 2 and the next siblings have 3 and
        /// 5. The candidate 3 steps past 3 and becomes 4, which stops before 5, so the child gets 4
        /// between them.
        /// </summary>
        internal void AddChild(CodeCompletionChildLocationManager child)
        {
            if (child == null)
            {
                throw new ArgumentNullException("child");
            }
            // A child can belong to only one parent; release it from the old parent first.
            if (child.parent != null)
            {
                throw new ArgumentException(string.Empty, "child");
            }
            if (this.recentChild != null)
            {
                int index = this.recentChild.index + 1;
                CodeCompletionChildLocationManager next;
                while ((next = this.recentChild.next) != null && index >= next.index)
                {
                    this.recentChild = next;
                    ++index;
                }
                child.index = index;
                this.recentChild.next = child;
                child.previous = this.recentChild;
                if (next != null)
                {
                    child.next = next;
                    next.previous = child;
                }
            }
            else
            {
                // With no recentChild, the child becomes the new list head with index 0, in front
                // of any existing children.
                if (this.childrenInUse != null)
                {
                    child.index = 0;
                    this.childrenInUse.previous = child;
                    child.next = this.childrenInUse;
                    this.childrenInUse = child;
                }
                else
                {
                    child.index = 0;
                    this.childrenInUse = child;
                }
            }
            child.parent = this;
            this.recentChild = child;
        }

        /// <summary>
        /// Unlinks the child. recentChild moves to its predecessor, so the next AddChild fills the
        /// gap; sibling indexes are left as they were. When the head with successors is released,
        /// recentChild is cleared, so the next add becomes the head again. A lone child that is not
        /// this list's head is rejected.
        /// </summary>
        internal void ReleaseChild(CodeCompletionChildLocationManager child)
        {
            if (child.previous != null)
            {
                this.recentChild = child.previous;
                if (child.next != null)
                {
                    child.previous.next = child.next;
                    child.next.previous = child.previous;
                    child.previous = (child.next = null);
                }
                else
                {
                    child.previous.next = null;
                    child.previous = null;
                }
            }
            else
            {
                if (child.next != null)
                {
                    this.recentChild = null;
                    child.next.previous = null;
                    this.childrenInUse = child.next;
                    child.next = null;    
                }
                else
                {
                    if (this.childrenInUse == child)
                    {
                        this.recentChild = null;
                        this.childrenInUse = null;
                    }
                    else
                    {
                        throw new ArgumentException(string.Empty, "child");
                    }
                }
            }
            // Resets the child so it can be attached again through AddChild.
            child.parent = null;
            child.index = 0;
        }

        private abstract class ManagerTextLocation : TextLocation
        {
            protected readonly CodeCompletionLocationManager manager;

            public ManagerTextLocation(CodeCompletionLocationManager manager)
            {
                this.manager = manager;
            }

            /// <summary>
            /// The location's parent comes from the manager, so a child's coordinates are offsets
            /// within the parent's location.
            /// </summary>
            public override TextLocation ParentLocation
            {
                get
                {
                    return manager.ParentLocation;
                }
            }
        }

        private class StartTextLocation : ManagerTextLocation
        {
            public StartTextLocation(CodeCompletionLocationManager manager)
                : base(manager)
            {
            }

            public override TextCoordinates Coordinates
            {
                get
                {
                    return new TextCoordinates(0, manager.index);
                }
            }
        }

        private class EndTextLocation : ManagerTextLocation
        {
            public EndTextLocation(CodeCompletionLocationManager manager)
                : base(manager)
            {
            }

            public override TextCoordinates Coordinates
            {
                get
                {
                    // Example: index 4 gives a start of (0,4) and an end of (0,5), one unit wide.
                    return new TextCoordinates(0, manager.index + 1);
                }
            }
        }
    }
}
