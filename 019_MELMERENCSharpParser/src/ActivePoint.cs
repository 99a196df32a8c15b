using System;

namespace MELMEREN.CSharpParser {
    /// <summary>
    /// See <see cref="ParseState.ActivePoint"/>
    /// </summary>
    public enum ActivePoint {
        /// <summary>
        /// No active point.
        /// </summary>
        None,

        /// <summary>
        /// Simple name for namespace in the using directive section [instead of: There is  a valid simple-name, that is a possible part of a namespace-name, in the using-directive section, and the cursor is at or immediately after the end of the identifier].
        /// or
        /// A dot after a period where the period does serve to create a namespace-name or a namespace-name is expected.
        /// </summary>
        SimpleNameNamespaceUsingDirectiveMode,
        /// <summary>
        /// Member access for namespace [e.g. 'System//Windows//Forms' or 'System.Windows.Forms' with '//' representing the cursor location] [mainly only in the using directive section, but can also happen outside].
        /// </summary>
        MemberAccessNamespace,


        /// <summary>
        /// Simple name for type [instead of: There is  a valid simple-name in the using-directive section or a namespace-declaration, or in the enclosing namespace-body of a namespace-declaration outside of the using-directive section, and the cursor is at or immediately after the end of the simple-name].
        /// </summary>
        SimpleNameType,
        /// <summary>
        /// Simple name for type when in the using directive section [instead of: There is a namespace-name or namespace-or-type-name followed by a '=' token on the same preprocessing line, and the cursor is at or immediately after the end of the name, or in between the name and the '=' token].
        /// </summary>
        SimpleNameTypeUsingDirectiveMode,
        /// <summary>
        /// Member access for type [instead of: There is a valid dot token, where the periods that are a part of qualified-namespace-suffix are ignored, followed the cursor, or the cursor is immediately after the end of the namespace-or-type-name, which is a qualified-namespace-name or qualified-type-name, that is preceeded only by valid tokens that are not separated from it by a token that is not white space.].
        /// </summary>
        MemberAccessType,


        /// <summary>
        /// Simple name for general expression [instead of: There is  a valid simple-name in a block or an instantiation, and the cursor is at or immediately after the end of the identifier].
        /// </summary>
        SimpleNameGeneral,
        /// <summary>
        /// Member access for general expression [instead of: There is a valid dot token, followed the cursor, or the cursor is immediately after the end of the primary-expression, which is a simple-name, base-access, member-access, element-access, or a made-member-access, that is preceeded only by valid tokens that are not separated from it by a token that is not white space.].
        /// </summary>
        MemberAccessGeneral,
        /// <summary>
        /// Member access for general expression [instead of: There is a valid dot token occurring in a member-access, followed the cursor, or the cursor is immediately after the end of the dot-processing-identifier, that is preceeded only by valid tokens that are not separated from it by a token that is not white space.].
        /// </summary>
        MemberAccessInstance,
        /// <summary>
        /// Member access for general expression [instead of: There is a valid pointer-member-access-token, followed the cursor, or the cursor is immediately after the end of the pointer-member-access-processing-identifier, that is preceeded only by valid tokens that are not separated from it by a token that is not white space.].
        /// </summary>
        MemberAccessPointer,

        /// <summary>
        /// Parameter list for method-name [instead of: There is  a valid method-name, followed by '(', or immediately followed by a valid argument-list or argument, or a valid argument-list or argument and ','].
        /// </summary>
        ParameterListMethod,

        /// <summary>
        /// Parameter list for indexer-name [instead of: There is  a valid indexer-name, followed by '[', or immediately followed by a valid argument-list or argument, or a valid argument-list or argument and ','].
        /// </summary>
        ParameterListIndexer,

        /// <summary>
        /// Parameter list for class-type [instead of: There is a valid 'new' keyword followed by a class-type, which is directly followed by '(' token, or immediately followed by a valid argument-list or argument, or a valid argument-list or argument and ','].
        /// </summary>
        ParameterListConstructor,

        /// <summary>
        /// Type parameter list for type-name [instead of: There is  a valid type-name, followed by '&lt;', or immediately followed by a valid type-list or type, or a valid type-list or type and ','].
        /// </summary>
        ParameterListGenerics,

        /// <summary>
        /// Another version's point for text that begins a statement (icon code inline text).
        /// </summary>
        PrefixStatement,

        /// <summary>
        /// Name another version uses for <see cref="MemberAccessGeneral"/>.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        Member = MemberAccessGeneral,
    };
}
