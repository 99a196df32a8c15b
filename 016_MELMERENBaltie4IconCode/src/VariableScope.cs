namespace MELMEREN.Baltie4.IconCode {
    /// <summary>
    /// This records where a variable is declared. The int values may be stored or compared, so keep
    /// them stable.
    /// </summary>
    public enum VariableScope : int {
        
        /// <summary>
        /// The header covers the method's parameters.
        /// </summary>
        MethodHeader = 0,
        
        ClassContent = 1,
        
        MethodContent = 2,
    }
}
