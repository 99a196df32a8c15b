using System;

namespace MELMEREN.Parser
{
    /// <summary>
    /// Provides the means to create symbols for grammars.
    /// </summary>
    /// <include file='KeyDoc.xml' path='KeyDoc/KeyItem[@name="SPReferenceLink"]/*'/>
    public abstract class Symbol
    {
        /// <summary>
        /// Holds the reference of either this symbol instance or, in case this symbol
        /// instance is of type <see cref="TypeOverridingSymbol"/>, of its symbol identity.
        /// </summary>
        protected readonly Symbol SymbolIdentity;

        /// <summary>
        /// Implemented by derivations to return the symbol constant.
        /// </summary>
        internal abstract int SymbolConstant { get; }
        /// <summary>
        /// Gets the name of this symbol.
        /// </summary>
        /// <value>The name of the symbol.</value>
        public abstract string Name { get; }
        /// <summary>
        /// Gets the type of this symbol.
        /// </summary>
        /// <value>The type of this symbol.</value>
        public abstract SymbolType Type { get; }

        /// <summary>
        /// Creates and initializes a symbol.
        /// </summary>
        public Symbol()
        {
            // A plain symbol is its own identity, so equality falls back to reference equality.
            SymbolIdentity = this;
        }

        /// <summary>
        /// Creates and initializes a symbol.
        /// </summary>
        /// <param name="symbolIdentity">This <see cref="Symbol"/> instance's identity.
        /// See <see cref="SymbolIdentity"/> for more information about the impact of this parameter.</param>
        public Symbol(Symbol symbolIdentity)
        {
            if (symbolIdentity == null) throw new ArgumentNullException("symbolIdentity");
            this.SymbolIdentity = symbolIdentity;
        }

        /// <summary>
        /// Determines whether two symbols are equal.
        /// </summary>
        /// <param name="sym1">The left <see cref="Symbol"/> instance.</param>
        /// <param name="sym2">The right <see cref="Symbol"/> instance.</param>
        /// <returns>True if <paramref name="sym1"/> is an alias for <paramref name="sym2"/>, false otherwise.</returns>
        public static bool Equals(Symbol sym1, Symbol sym2)
        {
            // Checked before the null test, so two nulls compare equal.
            if (sym1 == sym2) return true;
            if (sym1 == null || sym2 == null) return false;
            // Aliases compare equal through their shared identity.
            return sym1.SymbolIdentity == sym2.SymbolIdentity;
        }

        /// <summary>
        /// Determines whether this symbol is equal to the specified one.
        /// </summary>
        /// <param name="sym">The right <see cref="Symbol"/> instance.</param>
        /// <returns>True if this instance is an alias for the specified symbol instance, false otherwise.</returns>
        public bool Equals(Symbol sym)
        {
            return Equals(sym, this);
        }

        /// <summary>
        /// Determines whether this symbol is equal to the specified object.
        /// </summary>
        /// <param name="obj">The <see cref="Object"/>.</param>
        /// <returns>True if this instance and the specified object are aliases, false otherwise.</returns>
        public override bool Equals(object obj)
        {
            return Equals(obj as Symbol, this);
        }
        public override int GetHashCode()
        {
            // Hashes the identity so that aliases which compare equal also share a hash code.
            return SymbolIdentity.GetHashCode();
        }
    }

    /// <summary>
    /// Represents a symbol that takes the meaning of another symbol, but overrides some or all
    /// of its behavior.
    /// </summary>
    public class TypeOverridingSymbol : Symbol
    {
        private readonly SymbolType type;
        
        private static Symbol GetSymbolIdentity(Symbol symbol)
        {
            if (symbol == null) throw new ArgumentNullException("symbol", "A symbol whose type to override must be specified.");
            TypeOverridingSymbol ret = symbol as TypeOverridingSymbol;
            // Takes the identity of an overriding symbol, so wrapping twice still points to the
            // root symbol and chains never form.
            return ret == null ? symbol : ret.SymbolIdentity;
        }
        
        public TypeOverridingSymbol(Symbol symbol, SymbolType type) :
            base(GetSymbolIdentity(symbol))
        {
            this.type = type;
        }

        internal override int SymbolConstant
        {
            // Everything but the type comes from the identity.
            get { return SymbolIdentity.SymbolConstant; }
        }

        public override string Name
        {
            get { return SymbolIdentity.Name; }
        }

        public override SymbolType Type
        {
            get { return type; }
        }
    }
}
