namespace MELMEREN.Baltie4.IconCode
{
    /// <summary>
    /// Base type for special behaviors relative to functional commands with some methods call.
    /// </summary>
    public abstract class FunctionalCommand : IconCommand, IFunctionalCommand
    {
        /// <summary>
        /// Gets the method call from the given argument count.
        /// </summary>
        /// <param name="argumentCount">The count of the arguments of the icon surrounded by the connector.</param>
        public abstract string GetMethodCall(int argumentCount);
        /// <summary>
        /// Gets the inverse of the method call for unary icons.
        /// </summary>
        public abstract string GetInverseMethodCall(int argumentCount);

        /// <summary>
        /// Type name of the generated expression for the given argument count; derived classes may
        /// return null when it has no type.
        /// </summary>
        public abstract string GetReturnType(int argumentCount);
        
        protected FunctionalCommand(MELMEREN.SourceCode.UserData.XmlLoaderInfo info)
            : base(info)
        {
        }

        #region Public Members

        protected FunctionalCommand()
        {
        }

        /// <summary>
        /// Static method is the default; derived commands override this when the generated code is
        /// a property or an instance member.
        /// </summary>
        public virtual PrototypeType PrototypeType
        {
            get { return PrototypeType.StaticMethod; }
        }

        #endregion
    }
}
