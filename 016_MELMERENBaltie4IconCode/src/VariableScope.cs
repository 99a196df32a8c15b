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
        
        /// <summary>Another version's name for <see cref="ClassContent"/> (fields of the class).</summary>
        Global = ClassContent,
        
        /// <summary>Another version's name for <see cref="MethodContent"/> (variables of a method).</summary>
        Local = MethodContent,
        
        /// <summary>Another version's name for <see cref="MethodHeader"/> (parameters of a method).</summary>
        Class = MethodHeader,
    }
}
