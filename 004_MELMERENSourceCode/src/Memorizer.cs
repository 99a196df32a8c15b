using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Drawing.Design;

using MELMEREN.SourceCode.Languages;
using MELMEREN.SourceCode;

namespace MELMEREN.SourceCode
{
    /// <summary>
    /// Keeps a memo value attached to arbitrary objects. Setting a memo returns the previous one,
    /// and clearing it returns the removed one.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(MetaDataConverter))]
    public abstract class Memorizer
    {
        /// <summary>
        /// Set the memo for an object.
        /// </summary>
        /// <param name="forObject">The object to set memo for.</param>
        /// <param name="memo">The memo as an anonymous value.</param>
        /// <returns>The old memo.</returns>
        public abstract object SetMemo(object forObject, object memo);
        /// <summary>
        /// Gets the memo for an object.
        /// </summary>
        /// <param name="forObject">The object to get memo for.</param>
        /// <returns>The current memo.</returns>
        public abstract object GetMemo(object forObject);
        /// <summary>
        /// Clears the memo for an object.
        /// </summary>
        /// <param name="forObject">The object to clear memo for.</param>
        /// <returns>The old memo.</returns>
        public abstract object ClearMemo(object forObject);
    }
}
