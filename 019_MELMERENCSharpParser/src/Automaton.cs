namespace MELMEREN.CSharpParser {
    /// <summary>
    /// Keys of the start states that the C# grammar table selects (the %select lines of
    /// grammar/csharp.grm). Each key names the state reached from the table's initial state over
    /// the matching START_* pseudo terminal, so a parse can start at that syntax.
    /// </summary>
    public enum Automaton {
        Expression = 0,
        Block = 1,
        ExpressionExtended = 2,
        ClassBody = 3,
        NamespaceBody = 4,
        NonArrayType = 5,
        ExpressionOrError = 6,
        TypeOrError = 7,
        BaltieDirectCode = 8,
        Type = 9,
        StructDirectStmtsOrExpr = 10,
        StructDirectStmts = 11,
        StructDirectExpr = 12,
        StructDirectFor = 13,
        StructDirectForeach = 14,
        StructDirectCatch = 15,
        StructDirectUsing = 16,
        UnboundTypeName = 17,
        TypeArgumentListOptional = 18,
        TypeName = 19,
        TypeArgumentList = 20,
        TypeOrVoid = 21,
        LocalDeclarationDetect = 22,
        StructCSharpExpr = 23,
    }
}
