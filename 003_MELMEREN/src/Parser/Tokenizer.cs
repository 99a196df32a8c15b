namespace MELMEREN.Parser
{
    /// <summary>
    /// When implemented by a class, defines a tokenizer.
    /// </summary>
    /// <include file='KeyDoc.xml' path='KeyDoc/KeyItem[@name="SPReferenceLink"]/*'/>
    public abstract class Tokenizer
    {
        #region Abstract Members

        public abstract ParseLocation CurrentLocation { get; }
        public abstract int CurrentPosition { get; }
        public abstract ParseSymbol Get();

        #endregion

        #region Non-Public Ctors

        /// <summary>
        /// Initializes a <see cref="Tokenizer"/>.
        /// </summary>
        protected Tokenizer()
        {}

        #endregion

        #region Internal Interface
        
        /// <summary>
        /// Called when a rule is reduced. Wrapping tokenizers forward it to their source, so every
        /// layer in the chain sees each reduction; laSymbol can be replaced by reference.
        /// </summary>
        protected internal virtual void ReduceAction(Rule rule, ParseSymbol lhsSymbol, ParseStack stack, ref ParseSymbol laSymbol)
        {}

        #endregion
    }
}
