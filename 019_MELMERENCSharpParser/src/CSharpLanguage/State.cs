namespace MELMEREN.CSharpLanguage
{
    /// <summary>
    /// Marks the C# grammar table gives its LR states (the %mark lines of grammar/csharp.grm); the
    /// code-completion finders read them to tell what the caret is in. The values are table data:
    /// 4, 10 and 11 mark the opening "(", "[" and "&lt;" of argument lists, which
    /// CallFinderCSharpParser reads as numbers.
    /// </summary>
    public enum State
    {
        /// <summary>After "name." in an expression.</summary>
        Simple_name_expression = 0,
        /// <summary>Where a namespace name starts (using directives).</summary>
        Simple_identifier_namespace = 1,
        /// <summary>Where a type name starts.</summary>
        Simple_name_type = 2,
        Simple_identifier_type = 3,
        /// <summary>Where an expression name starts.</summary>
        Simple_name_expression_general = 5,
        Simple_name_expression_nounsesafe = 6,
        Simple_identifier_general = 7,
        /// <summary>After "expression." where a member is expected.</summary>
        Member_access_general = 8,
        Member_access_pointer = 9,
        /// <summary>After "namespace." in a namespace name.</summary>
        Member_access_namespace = 12,
        Simple_static_identifier_type_using_directive = 13,
        /// <summary>After "type." in a type name or on a predefined type.</summary>
        Member_access_type = 14,
        Member_access_general_sunsafe = 15,
    }
}
