using System;
using System.Collections.Generic;
using MELMEREN.XUtility;

namespace MELMEREN.XSpace
{
    public class XAnimationThread : XThread
    {
        /// <summary>
        /// The other two constructors chain here, so every instance is passed to XSpace.Add once
        /// the base thread is set up.
        /// </summary>
        public XAnimationThread(XThreadStart start, object info)
            : base(start, info)
        {
            XSpace.Add(this);
        }
        public XAnimationThread(XThreadStart start)
            : this(start, null)
        {
        }
        public XAnimationThread()
            : this(null)
        {
        }

        protected override void OnExitThread()
        {
            base.OnExitThread();

            // Unregisters after the base exit handling has run.
            Remove();
        }

        public void Remove()
        {
            lock (XSpace.animationThreads)
            {
                // Under the lock, a repeated Remove call does not reach XSpace.Remove again.
                if (XSpace.animationThreads.Contains(this))
                {
                    XSpace.Remove(this);
                }
            }
        }
    }
}
