/*
 * Keeps memos for objects without keeping those objects alive. Each entry holds its key through a
 * WeakReference in a singly linked list headed by firstMemory, newest first. SetMemo, GetMemo and
 * ClearMemo each lock the instance and go through FindMemory. FindMemory also unlinks entries
 * whose key has been collected and passes their memos to OnMemoLost. Keys are matched by
 * reference, and SetMemo removes an old entry before adding the new one, so a key has at most one
 * live entry.
 */
using System;
using System.CodeDom.Compiler;

using MELMEREN.Localization;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.Languages;
using MELMEREN.SourceCode.ReflectedData;

namespace MELMEREN.SourceCode
{
    [Serializable]
    public class MemorizerImpl : Memorizer
    {
        /// <summary>
        /// Head of the list, null when empty; pruning rewrites it whenever dead entries lead the
        /// list.
        /// </summary>
        private MemoryItem firstMemory;

        #region Construction

        public MemorizerImpl(MemorizerImpl initMemory)
        {
            if (initMemory == null)
            {
                throw new ArgumentNullException(nameof(initMemory));
            }

            // Takes the same lock the source's own methods take on themselves. The walk also
            // prunes the source's dead entries. Entries are prepended, so the copy holds them in
            // reverse order and shares the source's WeakReference objects.
            lock (initMemory)
            {
                initMemory.firstMemory = this.GetLiveItem(initMemory.firstMemory);
                MemoryItem memory;
                for (memory = initMemory.firstMemory; memory != null; memory = this.GetNextLiveItem(memory))
                {
                    this.firstMemory = new MemoryItem(memory, this.firstMemory);
                }
            }
        }


        public MemorizerImpl()
        {
        }

        #endregion

        #region Memory management
        public override object SetMemo(object forObject, object memo)
        {
            if (forObject == null)
            {
                throw new ArgumentNullException(nameof(forObject));
            }

            lock (this)
            {
                // Removes any existing entry first, then prepends the new one; returns the
                // replaced memo, or null if there was none. A null memo still gets stored as an
                // entry.
                MemoryItem item = this.FindMemory(forObject, true);
                this.firstMemory = new MemoryItem(forObject, memo, this.firstMemory);
                return (item != null ? item.Memo : null);
            }
        }

        public override object GetMemo(object forObject)
        {
            if (forObject == null)
            {
                throw new ArgumentNullException(nameof(forObject));
            }

            lock (this)
            {
                MemoryItem item = this.FindMemory(forObject, false);
                return (item != null ? item.Memo : null);
            }
        }

        public override object ClearMemo(object forObject)
        {
            if (forObject == null)
            {
                throw new ArgumentNullException(nameof(forObject));
            }

            lock (this)
            {
                MemoryItem item = this.FindMemory(forObject, true);
                // Same removal as SetMemo without adding anything; a stored null memo and a
                // missing one look the same to the caller.
                return (item != null ? item.Memo : null);
            }
        }

        /// <summary>
        /// Called once for each memo whose key object has been collected, at the moment its entry
        /// is skipped during a walk; the base does nothing.
        /// </summary>
        protected virtual void OnMemoLost(object memo)
        {
        }

        /// <summary>
        /// Walks from the pruned head; with remove true, the match is unlinked by pointing the head
        /// or the previous entry past it. Returns the matched entry either way, or null when none
        /// matches.
        /// </summary>
        private MemoryItem FindMemory(object forObject, bool remove)
        {
            MemoryItem item, next;

            item = this.firstMemory = this.GetLiveItem(this.firstMemory);
            if (item != null)
            {
                // == on object compares references, so an equal but distinct key does not match.
                if (item.ForObject.Target == forObject)
                {
                    if (remove)
                        this.firstMemory = this.GetNextLiveItem(item);

                    return item;
                }
                else
                {
                    while ((next = this.GetNextLiveItem(item)) != null)
                    {
                        if (next.ForObject.Target == forObject)
                        {
                            if (remove)
                                item.Next = this.GetNextLiveItem(next);

                            return next;
                        }
                        item = next;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Skips dead entries from item onward, reporting each memo to OnMemoLost, and returns the
        /// first live one or null; callers store the result into firstMemory or Next to unlink the
        /// skipped entries.
        /// </summary>
        private MemoryItem GetLiveItem(MemoryItem item)
        {
            for (; item != null; item = item.Next)
            {
                if (item.ForObject.IsAlive)
                    break;

                this.OnMemoLost(item.Memo);
            }

            return item;
        }

        private MemoryItem GetNextLiveItem(MemoryItem item)
        {
            // Relinks item.Next past any dead successors as a side effect, so the list shrinks as
            // it is walked.
            return item.Next = this.GetLiveItem(item.Next);
        }

        #endregion

        [Serializable]
        private class MemoryItem
        {
            /// <summary>
            /// Weak, so an entry never keeps its key alive, while Memo is held strongly.
            /// </summary>
            public readonly WeakReference ForObject;
            public readonly object Memo;
            private MemoryItem next;

            public MemoryItem(object forObject, object memo, MemoryItem next)
            {
                ForObject = new WeakReference(forObject);
                Memo = memo;
                this.next = next;
            }

            /// <summary>
            /// The copy shares the same WeakReference and memo instances instead of creating new
            /// ones.
            /// </summary>
            public MemoryItem(MemoryItem fromItem, MemoryItem next)
            {
                ForObject = fromItem.ForObject;
                Memo = fromItem.Memo;
                this.next = next;
            }

            public MemoryItem Next
            {
                get
                {
                    return this.next;
                }
                set
                {
                    this.next = value;
                }
            }
        }
    }
}
