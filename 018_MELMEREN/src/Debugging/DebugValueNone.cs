using System;
using System.Security.Permissions;

namespace MELMEREN.Debugging
{
    /// <summary>
    /// Represents a non-existent value for a temporarily unavailable value.
    /// </summary>
    public class DebugValueNone : DebugBaseObject, IDebugValue
    {
		/// <summary>
		/// The singeton instance of this class.
		/// </summary>
		public static readonly DebugValueNone Instance = new DebugValueNone();

        /// <summary>
        /// The private constructor leaves Instance as the only object of this type, so a reference
        /// comparison against Instance is enough to detect the placeholder.
        /// </summary>
        private DebugValueNone()
        {
        }

        public Debugger Debugger
        {
            get
            {
                // No debugger owns the placeholder, so callers that go from a value to its
                // Debugger must allow for null.
                return null;
            }
        }

        public DebugValueStatus Status
        {
            get
            {
                // Status stays OK even though no data exists, so Status alone cannot reveal the
                // placeholder; only Category None or a reference check against Instance marks it.
                return DebugValueStatus.OK;
            }
        }

        public DebugTypeCategory Category
        {
            get
            {
                return DebugTypeCategory.None;
            }
        }

        public bool IsNull
        {
            get
            {
                // This throws rather than returning true or false, because the placeholder is
                // neither a null reference nor a real object.
                throw new DebugStateException();
            }
        }

        public IDebugType ValueType
        {
            get
            {
                return DebugTypeStatic.None;
            }
        }

        public string FormatValue()
        {
            return "<none>";
        }

        public DebugValueResult EvaluateToString(DebugFrame frame)
        {
            // Returns null instead of a DebugValueResult, so callers of either evaluation method
            // need a null check.
            return null;
        }

        public DebugValueResult EvaluatePropertyGetter(DebugProperty property, DebugFrame frame)
        {
            return null;
        }

        public Type GetPrimitiveType()
        {
            throw new DebugStateException();
        }

        public object GetPrimitiveValue()
        {
            throw new DebugStateException();
        }

        public T GetPrimitiveValue<T>() where T : struct
        {
            throw new DebugStateException();
        }

        public int GetStringLength()
        {
            throw new DebugStateException();
        }

        public string GetStringValue()
        {
            throw new DebugStateException();
        }

        public uint GetArrayCount()
        {
            throw new DebugStateException();
        }

        public uint GetArrayRank()
        {
            throw new DebugStateException();
        }

        public uint GetArrayDimension(uint dim)
        {
            throw new DebugStateException();
        }

        public bool HasArrayBaseIndicies
        {
            get
            {
                throw new DebugStateException();
            }
        }

        public uint GetArrayBaseIndex(uint dim)
        {
            throw new DebugStateException();
        }

        public IDebugType GetArrayElementType()
        {
            throw new DebugStateException();
        }

        public IDebugValue GetArrayElement(uint pos)
        {
            throw new DebugStateException();
        }

        public IDebugValue GetArrayElement(uint[] indices)
        {
            throw new DebugStateException();
        }

        public IDebugValue GetObjectFieldValue(DebugField field)
        {
            throw new DebugStateException();
        }

        /// <summary>
        /// These explicit interface members forward to the disposal flags kept by DebugBaseObject,
        /// so the interface reports the same lifecycle state as the base class.
        /// </summary>
        bool IDebugValue.IsDisposing
        {
            get
            {
                return base.IsDisposing;
            }
        }

        bool IDebugValue.IsDisposed
        {
            get
            {
                return base.IsDisposed;
            }
        }
    }
}
