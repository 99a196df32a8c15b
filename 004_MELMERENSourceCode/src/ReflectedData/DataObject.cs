/*
 * Read-only base for reflected code objects. It records the object that created it as its owner,
 * rejects flag changes with NotSupportedException, reports no flag as set and accepts but discards
 * Changed subscribers, so no change notification is ever raised.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace MELMEREN.SourceCode.ReflectedData
{
    [TypeConverter(typeof(MetaDataConverter))]
    public abstract class DataObject : IChangeNotifier, IHasReadOnly, IHasFlag
    {
        protected DataObject creator;

        public DataObject(DataObject creator)
        {
            this.creator = creator;
        }


        public object SyncRoot
        {
            get
            {
                return this;
            }
        }


        public void SetFlag(object flag, bool set)
        {
            // Every call throws, whatever flag or value is passed.
            throw BuildReadOnlyException();
        }

        public bool IsFlagSet(object flag, bool searchParent)
        {
            return false;
        }


        [Browsable(false)]
        public bool IsReadOnly
        {
            get
            {
                return true;
            }
        }

        public event ChangeEventHandler Changed
        {
            add {}
            remove {}
        }

        [Browsable(false)]
        public IChangeNotifier Owner
        {
            get
            {
                return creator;
            }
        }

        /// <summary>
        /// The message is the runtime type's full name followed by ' cannot be altered.'
        /// </summary>
        protected internal Exception BuildReadOnlyException()
        {
            return new System.NotSupportedException(string.Format(
                CultureInfo.InvariantCulture, "{0} cannot be altered.", GetType().FullName));
        }
    }
}
