/*
 * Enumerates the nearest descendants of a start node that are not flagged
 * InvisibleForObjectSearching, looking through flagged nodes to their children. Pending nodes sit
 * on a stack seeded with the start node's children, and the start node itself is never returned.
 */
using System;
using System.Collections;

namespace MELMEREN.SourceCode
{
    public class VisibleChildCodeLocationEnumerator : IEnumerator
    {
        private readonly CodeLocation startCodeLocation;
        private readonly Stack waiting;
        private CodeLocation current;

        public VisibleChildCodeLocationEnumerator(CodeLocation startCodeLocation)
        {
            if (startCodeLocation == null) {
                throw new ArgumentNullException("startCodeLocation");
            }
            this.startCodeLocation = startCodeLocation;
            waiting = new Stack();
            Reset();
        }

        public void Reset()
        {
            waiting.Clear();
            AddChildren(startCodeLocation);
            current = null;
        }

        object IEnumerator.Current 
        { 
            get 
            {
                return Current;
            }
        }

        public bool MoveNext()
        {
            while (waiting.Count > 0) {
                // Children are pushed in list order and popped last-first, so siblings come out in
                // reverse order. A visible node is returned without its children being pushed.
                CodeLocation nextLocation = (CodeLocation)waiting.Pop();
                if ((nextLocation.ResponsibleObjectCharacteristics & ResponsibleObjectCharacteristics.InvisibleForObjectSearching) == 0) {
                    current = nextLocation;
                    return true;
                }
                AddChildren(nextLocation);
            }
            current = null;
            return false;
        }

        public CodeLocation Current
        { 
            get 
            {
                // Throws before the first MoveNext, after MoveNext has returned false, and after
                // Reset.
                if (current == null) {
                    throw new InvalidOperationException();
                }
                return current;
            }
        }

        private void AddChildren(CodeLocation codeLoc)
        {
            System.Collections.Generic.List<CodeLocation> childs = codeLoc.childs;
            if (childs != null) {
                for (int i=0, count=childs.Count; i < count; i++) {
                    this.waiting.Push(childs[i]);
                }
            }
        }
    }
}
