using System;
using MELMEREN.Baltie4.IconCode;
using MELMEREN.CodeCompletion;

namespace MELMEREN.Baltie4.Editor.Glyphs.Data
{
    public class NullDynamicHelpProvider : IDynamicHelpProvider
    {
        private static IDynamicHelpProvider _null = new NullDynamicHelpProvider();

        private Glyph glyph;

        /// <summary>
        /// Backing delegate for OverloadChanged. Initialize invokes it directly.
        /// </summary>
        private EventHandler OverloadChangedCore;

        private NullDynamicHelpProvider()
        {
        }

        public static IDynamicHelpProvider Null { get { return _null; } }

        /// <summary>
        /// parseParameters is ignored; there is nothing to parse against.
        /// </summary>
        public void Initialize(Glyph glyph, bool parseParameters)
        {
            Initialize(glyph);
        }

        public void Initialize(Glyph glyph)
        {
            this.glyph = glyph;
            if (OverloadChangedCore != null)
                OverloadChangedCore(this, EventArgs.Empty);
        }

        public IconCommandExpression Expressions
        {
            // Each read builds a new, empty expression, so callers never share one instance.
            get { return new IconCommandExpression(); }
        }

        public int OverloadCount { get { return 1; } }

        public int CurrentOverload
        {
            get { return 0; }
            set { }
        }

        public ICodeCompletionObject CurrentCCObject { get { return null; } }

        public string Documentation
        {
            // Appends the glyph's tooltip after a comma once Initialize has set a glyph; before
            // that, only the fixed text is returned.
            get { return "Documentation - null provider" + (glyph == null ? "" : ", " + glyph.ToolTip); }
        }

        public string TemplateCategoryConstraint
        {
            get { return null; }
            set { }
        }

        /// <summary>
        /// Synchronized accessors take a lock on this instance, so concurrent subscriptions do not
        /// lose handlers.
        /// </summary>
        public event EventHandler OverloadChanged {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { OverloadChangedCore += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { OverloadChangedCore -= value; }
        }
    }
}
