/*
 * Finds CodeLocation nodes whose unwrapped responsible object is the given object, walking the
 * tree breadth-first from a start node. Search resets the queue and returns the first match. Each
 * later Next call resumes from the same queue and returns the following match, or null once the
 * queue is empty, including before any Search.
 */
using System;
using System.Collections;

namespace MELMEREN.SourceCode
{
	public class ResponsibleObjectSearcher
	{
        private readonly object responsibleObject;
        private readonly Queue callQueue;

        public ResponsibleObjectSearcher(object responsibleObject)
        {
            if (responsibleObject == null) {
                throw new ArgumentNullException("responsibleObject");
            }
            this.responsibleObject = responsibleObject;
            callQueue = new Queue();
        }

        public CodeLocation Search(CodeLocation codeLocation)
        {
            if (codeLocation == null) {
                throw new ArgumentNullException("codeLocation");
            }
            callQueue.Clear();
            callQueue.Enqueue(codeLocation);
            return Next();
        }

        public CodeLocation Next()
        {
            while (callQueue.Count > 0) {
                CodeLocation cLoc = (CodeLocation)callQueue.Dequeue();
                // Objects are compared by reference. Nodes flagged InvisibleForObjectSearching
                // never match, but their children are still queued. A matching node is returned
                // before its children are queued, so later Next calls never look inside it.
                if ((cLoc.ResponsibleObjectCharacteristics & ResponsibleObjectCharacteristics.InvisibleForObjectSearching) == 0 && 
                    responsibleObject == cLoc.ResponsibleObject) {
                    return cLoc;
                }
                System.Collections.Generic.List<CodeLocation> childs = cLoc.childs;
                if (childs != null) {
                    for (int i=0, count=childs.Count; i < count; i++) {
                        callQueue.Enqueue(childs[i]);
                    }
                }
            }
            return null;
        }
	}
}
