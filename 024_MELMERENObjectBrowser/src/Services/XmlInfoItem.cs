/*
 * Pairs a code-completion resolution with a generator mode, a main flag and an empty item
 * collection that callers fill afterwards.
 */
using MELMEREN.CodeCompletion;

namespace MELMEREN.ObjectBrowser.Services
{
    class XmlInfoItem
    {
        protected ICodeCompletionObjectResolution _resolution;
        protected GeneratorModes _mode;
        protected bool _isMain;
        protected XmlInfoItemCollection _items;

        public ICodeCompletionObjectResolution Resolution { get { return _resolution; } }
        public GeneratorModes Mode { get { return _mode; } set { _mode = value; } }
        public XmlInfoItemCollection Items { get { return _items; } }
        public bool IsMain { get { return _isMain; } set { _isMain = value; } }

        /// <summary>
        /// Leaves every field unset, so Items stays null unless a derived type assigns it.
        /// </summary>
        protected XmlInfoItem()
        {

        }

        /// <summary>
        /// Delegates to the full constructor with isMain false.
        /// </summary>
        internal XmlInfoItem(ICodeCompletionObjectResolution resolution, GeneratorModes mode )
            :this(resolution,mode,false)
        {

        }

        internal XmlInfoItem(ICodeCompletionObjectResolution resolution, GeneratorModes mode,bool isMain)
        {
            _resolution = resolution;
            _mode = mode;
            // Each item built by these constructors gets its own empty collection, so Items is not
            // null for them.
            _items = new XmlInfoItemCollection();
            _isMain = isMain;
        }
    }
}
