/*
 * Provides the two concrete location managers. The root holds the compilation unit segment and has
 * no parent location. A child takes its segment and its parent location from whatever manager it
 * is currently attached to, and attaches or detaches only through that parent's AddChild and
 * ReleaseChild.
 */
using System;
using MELMEREN.CodeCompletion;

namespace MELMEREN.SourceCode.UserData
{
    internal class CodeCompletionRootLocationManager : CodeCompletionLocationManager
    {
        private readonly ICompilationUnitSegment segment;

        /// <summary>
        /// The segment is required because every child's CompilationUnitSegment resolves to this
        /// one.
        /// </summary>
        public CodeCompletionRootLocationManager(ICompilationUnitSegment segment)
        {
            if (segment == null)
            {
                throw new ArgumentNullException("segment");
            }
            this.segment = segment;
        }

        public override ICompilationUnitSegment CompilationUnitSegment 
        {
            get { return segment; }
        }
        
        protected override TextLocation ParentLocation 
        {
            // A null parent location makes the root's coordinates the outermost ones in the tree.
            get { return null; }
        }
        
        /// <summary>
        /// The root is always the top of its tree, so attaching or releasing it is refused.
        /// </summary>
        public override void AddTo(CodeCompletionLocationManager parent)
        {
            throw new InvalidOperationException();
        }

        public override void Release()
        {
            throw new InvalidOperationException();
        }
    }

    internal class CodeCompletionChildLocationManager : CodeCompletionLocationManager
    {
        /// <summary>
        /// These links are set and cleared only by the parent's AddChild and ReleaseChild.
        /// </summary>
        internal CodeCompletionLocationManager parent;
        internal CodeCompletionChildLocationManager previous;
        internal CodeCompletionChildLocationManager next;

        public CodeCompletionChildLocationManager()
        {
        }

        public override ICompilationUnitSegment CompilationUnitSegment 
        {
            get 
            {
                // Reads the parent into a local and throws while the child is detached.
                CodeCompletionLocationManager owner = parent;
                if (owner == null)
                {
                    throw new InvalidOperationException();
                }
                return owner.CompilationUnitSegment; 
            }
        }
        
        protected override TextLocation ParentLocation 
        {
            get 
            {
                CodeCompletionLocationManager owner = parent;
                if (owner == null)
                {
                    throw new InvalidOperationException();
                }
                // A child's region is positioned relative to the start of its parent's region, so
                // offsets nest down the tree.
                return owner.Region.Start;
            }
        }

        public override void AddTo(CodeCompletionLocationManager parent)
        {
            if (parent == null)
            {
                throw new ArgumentNullException("parent");
            }
            parent.AddChild(this);
        }

        public override void Release()
        {
            // Releasing an already detached child throws here, before the parent list is touched.
            CodeCompletionLocationManager owner = parent;
            if (owner == null)
            {
                throw new InvalidOperationException();
            }
            parent.ReleaseChild(this);
        }
    }
}
