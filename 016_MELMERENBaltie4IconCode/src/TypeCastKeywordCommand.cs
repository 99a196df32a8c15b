using System;

namespace MELMEREN.Baltie4.IconCode
{
    /// <summary>
    /// Represents a cast from and to a type.
    /// </summary>
    [Serializable]
    public class TypeCastKeywordCommand : TypedKeywordCommand
    {
        /// <summary>
        /// Keeps the loading constructor for XML deserialization.
        /// </summary>
        protected TypeCastKeywordCommand(SourceCode.UserData.XmlLoaderInfo info) : base(info)
        {
        }
        
        /// <summary>
        /// Starts with an empty type name.
        /// </summary>
        public TypeCastKeywordCommand() : this(string.Empty)
        {}

        public TypeCastKeywordCommand(string type) : base(type)
        {
        }
    }
}
