namespace MELMEREN.CSharpParser
{
/// <summary>
/// Each member carries an explicit number that has to match the symbol indexes the parser tables
/// use. Adding, removing or renumbering an entry shifts that mapping, so the tables and this enum
/// must change together. The order of lines here does not matter; only the assigned values do.
/// Values 0 to 176 are token symbols (punctuation, keywords and literal kinds). Values 177 to 619
/// are the rule symbols, whose names appear in angle brackets.
/// </summary>
public enum SymbolConstants
{     
    /// <summary>
    /// Zero is the end-of-input symbol, so a SymbolConstants left at its default value reads as
    /// EOF, not as "no symbol".
    /// </summary>
    EOF = 0, //(EOF)
    /// <summary>
    /// This is a separate symbol from ERROR2 (70). The two must not be merged or treated as
    /// interchangeable, because each has its own index.
    /// </summary>
    ERROR = 1, //(Error)
    WHITESPACE = 2, //(Whitespace)
    /// <summary>
    /// The three comment symbols take indexes in the same numbering as real tokens, even though
    /// they never reach the grammar rules as operands.
    /// </summary>
    COMMENTEND = 3, //(Comment End)
    COMMENTLINE = 4, //(Comment Line)
    COMMENTSTART = 5, //(Comment Start)
    MINUS = 6, //(-)
    MINUSMINUS = 7, //(--)
    EXCLAM = 8, //(!)
    EXCLAMEQ = 9, //(!=)
    PERCENT = 10, //(%)
    PERCENTEQ = 11, //(%=)
    AMP = 12, //(&)
    AMPAMP = 13, //(&&)
    AMPEQ = 14, //(&=)
    LPARAN = 15, //(()
    RPARAN = 16, //())
    TIMES = 17, //(*)
    TIMESEQ = 18, //(*=)
    COMMA = 19, //(,)
    DOT = 20, //(.)
    /// <summary>
    /// The trailing text on this entry and the next is not in the "(symbol)" form the other
    /// operators use, so the comment alone does not show the operator. The enum name and value are
    /// what count.
    /// </summary>
    DIV = 21, ///
    DIVEQ = 22, ///=
    COLON = 23, //(:)
    COLONCOLON = 24, //(::)
    SEMI = 25, //(;)
    QUESTION = 26, //(?)
    QUESTIONQUESTION = 27, //(??)
    LBRACKET = 28, //([)
    RBRACKET = 29, //(])
    CARET = 30, //(^)
    CARETEQ = 31, //(^=)
    LBRACE = 32, //({)
    PIPE = 33, //(|)
    PIPEPIPE = 34, //(||)
    PIPEEQ = 35, //(|=)
    RBRACE = 36, //(})
    TILDE = 37, //(~)
    PLUS = 38, //(+)
    PLUSPLUS = 39, //(++)
    PLUSEQ = 40, //(+=)
    LT = 41, //(<)
    LTLT = 42, //(<<)
    LTLTEQ = 43, //(<<=)
    LTEQ = 44, //(<=)
    EQ = 45, //(=)
    MINUSEQ = 46, //(-=)
    EQEQ = 47, //(==)
    GT = 48, //(>)
    /// <summary>
    /// This is the two-character pointer member-access operator. The name is built from its
    /// characters, like the other multi-character operators.
    /// </summary>
    MINUSGT = 49, //(->)
    GTEQ = 50, //(>=)
    ABSTRACT = 51, //abstract
    AS = 52, //as
    BASE = 53, //base
    BOOL = 54, //bool
    BREAK = 55, //break
    BYTE = 56, //byte
    CASE = 57, //case
    CATCH = 58, //catch
    CLASS = 59, //class
    CONST = 60, //const
    CONTINUE = 61, //continue
    DECIMAL = 62, //decimal
    DECIMAL_INTEGER_LITERAL = 63, //DECIMAL_INTEGER_LITERAL
    DEFAULT = 64, //default
    DELEGATE = 65, //delegate
    DO = 66, //do
    DOUBLE = 67, //double
    ELSE = 68, //else
    ENUM = 69, //enum
    /// <summary>
    /// This has the same display name as ERROR (1) except for case, but it has a different index
    /// and stands for a separate symbol.
    /// </summary>
    ERROR2 = 70, //ERROR
    EVENT = 71, //event
    EXPAND_VAR = 72, //EXPAND_VAR
    EXPLICIT = 73, //explicit
    EXPLICIT_EOF = 74, //EXPLICIT_EOF
    EXTERN = 75, //extern
    EXTERNAL_PRIMARY_EXPR = 76, //EXTERNAL_PRIMARY_EXPR
    FALSE = 77, //false
    FINALLY = 78, //finally
    FIXED = 79, //fixed
    FLOAT = 80, //float
    FOR = 81, //for
    FORCE_LA_LOAD = 82, //FORCE_LA_LOAD
    FOREACH = 83, //foreach
    GOTO = 84, //goto
    /// <summary>
    /// Both GT_BEFORE_GT and GT_BEFORE_GTEQ are a '&gt;' marked by what follows it. The grammar can
    /// then tell a closing type-argument bracket apart from the first half of a shift or comparison
    /// operator. They are separate from GT (48), so code matching on GT alone will not see them.
    /// </summary>
    GT_BEFORE_GT = 85, //> before >
    GT_BEFORE_GTEQ = 86, //> before >=
    HEXADECIMAL_INTEGER_LITERAL = 87, //HEXADECIMAL_INTEGER_LITERAL
    /// <summary>
    /// CHAR and CHECKED sort after H, which is out of alphabetical order. Look entries up by name
    /// or value, never by their position in the list.
    /// </summary>
    CHAR = 88, //char
    CHARACTER_LITERAL = 89, //CHARACTER_LITERAL
    CHARACTER_LITERAL_ERROR = 90, //CHARACTER_LITERAL_ERROR
    CHECKED = 91, //checked
    IDENTIFIER = 92, //IDENTIFIER
    IF = 93, //if
    IMPLICIT = 94, //implicit
    IN = 95, //in
    INT = 96, //int
    INTERFACE = 97, //interface
    INTERNAL = 98, //internal
    IS = 99, //is
    LOCK = 100, //lock
    LONG = 101, //long
    NAMESPACE = 102, //namespace
    NEW = 103, //new
    NULL = 104, //null
    OBJECT = 105, //object
    OPERATOR = 106, //operator
    OUT = 107, //out
    OVERRIDE = 108, //override
    PARAMS = 109, //params
    PP_SIGN = 110, //#
    PRIVATE = 111, //private
    PROTECTED = 112, //protected
    /// <summary>
    /// The PSEUDO_ symbols have no fixed spelling of their own in the source text. Their display
    /// names are their enum names, like the other non-keyword tokens here.
    /// </summary>
    PSEUDO_CAST = 113, //PSEUDO_CAST
    PSEUDO_DEFAULT_SWITCH_LABEL_PREFIX = 114, //PSEUDO_DEFAULT_SWITCH_LABEL_PREFIX
    PSEUDO_EXPR_NAME_TYPE_ARGS = 115, //PSEUDO_EXPR_NAME_TYPE_ARGS
    PSEUDO_LOCAL_VAR_DECL = 116, //PSEUDO_LOCAL_VAR_DECL
    PSEUDO_MEMBER_NAME_CONT = 117, //PSEUDO_MEMBER_NAME_CONT
    PSEUDO_NULLABLE = 118, //PSEUDO_NULLABLE
    PSEUDO_TYPEOF = 119, //PSEUDO_TYPEOF
    PUBLIC = 120, //public
    READONLY = 121, //readonly
    REAL_LITERAL = 122, //REAL_LITERAL
    REF = 123, //ref
    REGULAR_STRING_LITERAL = 124, //REGULAR_STRING_LITERAL
    REGULAR_STRING_LITERAL_ERROR = 125, //REGULAR_STRING_LITERAL_ERROR
    RETURN = 126, //return
    SBYTE = 127, //sbyte
    SEALED = 128, //sealed
    SHORT = 129, //short
    SIZEOF = 130, //sizeof
    STACKALLOC = 131, //stackalloc
    /// <summary>
    /// The START_ symbols have no spelling in the source text and share the token range with real
    /// keywords. Their names suggest they select which part of the grammar a parse begins in. Only
    /// their values can be relied on here.
    /// </summary>
    START_BALTIE_DIRECT_CODE = 132, //START_BALTIE_DIRECT_CODE
    START_CLASS_BODY = 133, //START_CLASS_BODY
    START_EXPR = 134, //START_EXPR
    START_EXPR_ERROR = 135, //START_EXPR_ERROR
    START_EXPR_EXT = 136, //START_EXPR_EXT
    START_LOCAL_DECLARATION_DETECT = 137, //START_LOCAL_DECLARATION_DETECT
    START_NAMESPACE_BODY = 138, //START_NAMESPACE_BODY
    START_NONARRAY_TYPE = 139, //START_NONARRAY_TYPE
    START_STMTS = 140, //START_STMTS
    START_STRUCT_CSHARP_EXPR = 141, //START_STRUCT_CSHARP_EXPR
    START_STRUCT_DIRECT_CATCH = 142, //START_STRUCT_DIRECT_CATCH
    START_STRUCT_DIRECT_EXPR = 143, //START_STRUCT_DIRECT_EXPR
    START_STRUCT_DIRECT_FOR = 144, //START_STRUCT_DIRECT_FOR
    START_STRUCT_DIRECT_FOREACH = 145, //START_STRUCT_DIRECT_FOREACH
    START_STRUCT_DIRECT_STMTS = 146, //START_STRUCT_DIRECT_STMTS
    START_STRUCT_DIRECT_STMTS_OR_EXPR = 147, //START_STRUCT_DIRECT_STMTS_OR_EXPR
    START_STRUCT_DIRECT_USING = 148, //START_STRUCT_DIRECT_USING
    START_TYPE = 149, //START_TYPE
    START_TYPE_ARGUMENT_LIST = 150, //START_TYPE_ARGUMENT_LIST
    START_TYPE_ARGUMENT_LIST_OPT_DOT = 151, //START_TYPE_ARGUMENT_LIST_OPT_DOT
    START_TYPE_ERROR = 152, //START_TYPE_ERROR
    START_TYPE_NAME = 153, //START_TYPE_NAME
    START_TYPE_OR_VOID = 154, //START_TYPE_OR_VOID
    START_UNBOUND_TYPE_NAME = 155, //START_UNBOUND_TYPE_NAME
    STATIC = 156, //static
    STRING = 157, //string
    STRUCT = 158, //struct
    SWITCH = 159, //switch
    THIS = 160, //this
    THROW = 161, //throw
    TRUE = 162, //true
    TRY = 163, //try
    TYPEOF = 164, //typeof
    UINT = 165, //uint
    ULONG = 166, //ulong
    UNCHECKED = 167, //unchecked
    UNSAFE = 168, //unsafe
    USHORT = 169, //ushort
    USING = 170, //using
    VERBATIM_STRING_LITERAL = 171, //VERBATIM_STRING_LITERAL
    VERBATIM_STRING_LITERAL_ERROR = 172, //VERBATIM_STRING_LITERAL_ERROR
    VIRTUAL = 173, //virtual
    VOID = 174, //void
    VOLATILE = 175, //volatile
    WHILE = 176, //while
    ACCESSOR_DECLARATION = 177, //<accessor-declaration>
    ACCESSOR_DECLARATIONS = 178, //<accessor-declarations>
    ACCESSOR_MODIFIERS_OPT = 179, //<accessor-modifiers-opt>
    ADD_REMOVE_ACCESSOR = 180, //<add-remove-accessor>
    ADDITIVE_EXPRESSION = 181, //<additive-expression>
    ALIAS_KEYWORD = 182, //<alias-keyword>
    AND_EXPRESSION = 183, //<and-expression>
    ANONYMOUS_METHOD_EXPRESSION = 184, //<anonymous-method-expression>
    ANONYMOUS_METHOD_PARAMETER = 185, //<anonymous-method-parameter>
    ANONYMOUS_METHOD_PARAMETER_LIST = 186, //<anonymous-method-parameter-list>
    ANONYMOUS_METHOD_PARAMETER_LIST_OPT = 187, //<anonymous-method-parameter-list-opt>
    ANONYMOUS_METHOD_SIGNATURE = 188, //<anonymous-method-signature>
    ANONYMOUS_METHOD_SIGNATURE_OPT = 189, //<anonymous-method-signature-opt>
    ARGUMENT = 190, //<argument>
    ARGUMENT_LIST = 191, //<argument-list>
    ARGUMENT_LIST_OPT = 192, //<argument-list-opt>
    ARRAY_CREATION_EXPRESSION = 193, //<array-creation-expression>
    ARRAY_INITIALIZER = 194, //<array-initializer>
    ARRAY_TYPE = 195, //<array-type>
    ASSIGNMENT = 196, //<assignment>
    ASSIGNMENT_OPERATOR = 197, //<assignment-operator>
    ATTRIBUTE = 198, //<attribute>
    ATTRIBUTE_ARGUMENT_EXPRESSION = 199, //<attribute-argument-expression>
    ATTRIBUTE_ARGUMENTS = 200, //<attribute-arguments>
    ATTRIBUTE_ARGUMENTS_OPT = 201, //<attribute-arguments-opt>
    ATTRIBUTE_LIST = 202, //<attribute-list>
    ATTRIBUTE_NAME = 203, //<attribute-name>
    ATTRIBUTE_SECTION = 204, //<attribute-section>
    ATTRIBUTE_SECTIONS = 205, //<attribute-sections>
    ATTRIBUTE_TARGET = 206, //<attribute-target>
    ATTRIBUTES = 207, //<attributes>
    ATTRIBUTES_OPT = 208, //<attributes-opt>
    BALTIE_DIRECT_CODE = 209, //<baltie-direct-code>
    /// <summary>
    /// The display name of this entry and of several below uses a look-alike character instead of
    /// '-' between words. Do not normalise those names when matching on them; match on the value.
    /// </summary>
    BALTIE_DIRECT_CODE_DECLARATION_STATEMENT_LOOKAHEAD = 210, //<baltieˍdirectˍcodeˍdeclarationˍstatementˍlookahead>
    BALTIE_DIRECT_CODE_STATEMENT = 211, //<baltie-direct-code-statement>
    BALTIE_DIRECT_CODE0 = 212, //<baltie-direct-code0>
    BASE_ACCESS = 213, //<base-access>
    BASE_TYPE = 214, //<base-type>
    BASE_TYPE_LIST = 215, //<base-type-list>
    BINARY_OPERATOR_DECLARATOR = 216, //<binary-operator-declarator>
    BLOCK = 217, //<block>
    BLOCK_ENTERED = 218, //<block-entered>
    BLOCK_STATEMENT = 219, //<block-statement>
    BLOCK_STATEMENT_ENTERED = 220, //<block-statement-entered>
    BOOLEAN_EXPRESSION = 221, //<boolean-expression>
    BOOLEAN_LITERAL = 222, //<boolean-literal>
    BRACKETED_EXPRESSION_LIST = 223, //<bracketed-expression-list>
    BRACKETED_FORMAL_PARAMETER_LIST = 224, //<bracketed-formal-parameter-list>
    BREAK_STATEMENT = 225, //<break-statement>
    BUFFER_ELEMENT_TYPE = 226, //<buffer-element-type>
    BUILTIN_TYPE = 227, //<builtin-type>
    BUILTIN_TYPE_KEYWORDS = 228, //<builtin-type-keywords>
    CAST_EXPRESSION = 229, //<cast-expression>
    CAST_TEST_PARENTHESIS = 230, //<cast-test-parenthesis>
    CAST_TYPE = 231, //<cast-type>
    CATCH_CLAUSE_ENTERED = 232, //<catch-clause-entered>
    CATCH_CLAUSES = 233, //<catch-clauses>
    CATCH_IDENTIFIER = 234, //<catch-identifier>
    CATCH_TYPE = 235, //<catch-type>
    CLASS_BASE = 236, //<class-base>
    CLASS_BODY = 237, //<class-body>
    CLASS_BODY_ENTERED = 238, //<class-body-entered>
    CLASS_DECLARATION = 239, //<class-declaration>
    CLASS_DECLARATION_HEADER = 240, //<class-declaration-header>
    CLASS_MEMBER_DECLARATION = 241, //<class-member-declaration>
    CLASS_MEMBER_DECLARATION_FINAL = 242, //<class-member-declaration-final>
    CLASS_MEMBER_DECLARATIONS = 243, //<class-member-declarations>
    CLASS_MEMBER_DECLARATIONS_EXT = 244, //<class-member-declarations-ext>
    COMMA_OPT = 245, //<comma-opt>
    COMMAS = 246, //<commas>
    COMPILATION_UNIT = 247, //<compilation-unit>
    COMPILATION_UNIT_ENTERED = 248, //<compilation-unit-entered>
    COMPILATION_UNIT_MEMBERS = 249, //<compilation-unit-members>
    CONDITIONAL_AND_EXPRESSION = 250, //<conditional-and-expression>
    CONDITIONAL_EXPR_AMBIGUITY = 251, //<conditional-expr-ambiguity>
    CONDITIONAL_EXPRESSION = 252, //<conditional-expression>
    CONDITIONAL_OR_EXPRESSION = 253, //<conditional-or-expression>
    CONSTANT_DECLARATION = 254, //<constant-declaration>
    CONSTANT_DECLARATOR = 255, //<constant-declarator>
    CONSTANT_DECLARATOR_NAME = 256, //<constant-declarator-name>
    CONSTANT_DECLARATORS = 257, //<constant-declarators>
    CONSTANT_EXPRESSION = 258, //<constant-expression>
    CONSTRUCTOR_CONSTRAINT = 259, //<constructor-constraint>
    CONSTRUCTOR_DECLARATION = 260, //<constructor-declaration>
    CONSTRUCTOR_FINAL_DECLARATION = 261, //<constructor-final-declaration>
    CONSTRUCTOR_INITIALIZER = 262, //<constructor-initializer>
    CONSTRUCTOR_INITIALIZER_ARGUMENTS = 263, //<constructor-initializer-arguments>
    CONSTRUCTOR_INITIALIZER_ARGUMENTS_ENTERED = 264, //<constructor-initializer-arguments-entered>
    CONSTRUCTOR_INITIALIZER_OPT = 265, //<constructor-initializer-opt>
    CONSTRUCTOR_INITIALIZER_PARENTHESIZED_ARGUMENT_LIST = 266, //<constructor-initializer-parenthesized-argument-list>
    CONSTRUCTOR_INTRODUCED = 267, //<constructor-introduced>
    CONSUME_EXTRA_PARAMETERS = 268, //<consume-extra-parameters>
    CONTINUE_STATEMENT = 269, //<continue-statement>
    CONVERSION_OPERATOR_DECLARATOR = 270, //<conversion-operator-declarator>
    CONVERSION_OPERATOR_IMPLICITY = 271, //<conversion-operator-implicity>
    CONVERSION_OPERATOR_INTRODUCED = 272, //<conversion-operator-introduced>
    DECLARATION_STATEMENT = 273, //<declaration-statement>
    DEFAULT_VALUE_EXPRESSION = 274, //<default-value-expression>
    DELEGATE_DECLARATION = 275, //<delegate-declaration>
    DELEGATE_DECLARATION_HEADER = 276, //<delegate-declaration-header>
    DESTRUCTOR_DECLARATION = 277, //<destructor-declaration>
    DESTRUCTOR_DECLARATION_HEADER = 278, //<destructor-declaration-header>
    DESTRUCTOR_INTRODUCED = 279, //<destructor-introduced>
    DESTRUCTOR_MODIFIER = 280, //<destructor-modifier>
    DIM_SEPARATORS = 281, //<dim-separators>
    DO_STATEMENT = 282, //<do-statement>
    DO_STATEMENT_ENTERED = 283, //<do-statement-entered>
    ELEMENT_ACCESS = 284, //<element-access>
    EMBEDDED_STATEMENT = 285, //<embedded-statement>
    EMBEDDED_STATEMENT_NO_BLOCK = 286, //<embedded-statement-no-block>
    EMPTY_STATEMENT = 287, //<empty-statement>
    ENUM_BASE_OPT = 288, //<enum-base-opt>
    ENUM_BODY = 289, //<enum-body>
    ENUM_BODY_ENTERED = 290, //<enum-body-entered>
    ENUM_DECLARATION = 291, //<enum-declaration>
    ENUM_DECLARATION_HEADER = 292, //<enum-declaration-header>
    ENUM_MEMBER_DECLARATION = 293, //<enum-member-declaration>
    ENUM_MEMBER_DECLARATIONS = 294, //<enum-member-declarations>
    ENUM_MEMBER_INTRODUCED = 295, //<enum-member-introduced>
    EQUALITY_EXPRESSION = 296, //<equality-expression>
    EVENT_ACCESSOR_DECLARATION = 297, //<event-accessor-declaration>
    EVENT_ACCESSOR_DECLARATIONS = 298, //<event-accessor-declarations>
    EVENT_BODY = 299, //<event-body>
    EVENT_DECLARATION = 300, //<event-declaration>
    EVENT_DECLARATION_FINAL = 301, //<event-declaration-final>
    EVENT_DECLARATOR = 302, //<event-declarator>
    EVENT_DECLARATORS = 303, //<event-declarators>
    EVENT_FINAL_BODY = 304, //<event-final-body>
    EVENT_INTRODUCED = 305, //<event-introduced>
    EXCLUSIVE_OR_EXPRESSION = 306, //<exclusive-or-expression>
    EXPAND_VAR_EXPRESSION = 307, //<expand-var-expression>
    EXPRESSION = 308, //<expression>
    EXPRESSION_ERROR = 309, //<expression-error>
    EXPRESSION_EXT = 310, //<expression-ext>
    EXPRESSION_IDENTIFIER = 311, //<expression-identifier>
    EXPRESSION_LIST = 312, //<expression-list>
    EXPRESSION_STATEMENT = 313, //<expression-statement>
    EXTERN_ALIAS_DIRECTIVE = 314, //<extern-alias-directive>
    EXTERN_ALIAS_DIRECTIVES = 315, //<extern-alias-directives>
    EXTERN_ALIAS_DIRECTIVES_OPT = 316, //<extern-alias-directives-opt>
    EXTERNAL_PRIMARY_EXPRESSION = 317, //<external-primary-expression>
    FIELD_DECLARATION = 318, //<field-declaration>
    FIELD_DECLARATOR = 319, //<field-declarator>
    FIELD_DECLARATOR_FIRST = 320, //<field-declarator-first>
    FIELD_DECLARATOR_FIRST_NAME = 321, //<field-declarator-first-name>
    FIELD_DECLARATOR_NAME = 322, //<field-declarator-name>
    FIELD_DECLARATORS = 323, //<field-declarators>
    FINALLY_CLAUSE = 324, //<finally-clause>
    FINALLY_CLAUSE_ENTERED = 325, //<finally-clause-entered>
    FIXED_PARAMETER = 326, //<fixed-parameter>
    FIXED_PARAMETERS = 327, //<fixed-parameters>
    FIXED_POINTER_DECLARATOR = 328, //<fixed-pointer-declarator>
    FIXED_POINTER_DECLARATOR_NAME = 329, //<fixed-pointer-declarator-name>
    FIXED_POINTER_DECLARATORS = 330, //<fixed-pointer-declarators>
    FIXED_POINTER_INITIALIZER = 331, //<fixed-pointer-initializer>
    FIXED_SIZE_BUFFER_DECLARATION = 332, //<fixed-size-buffer-declaration>
    FIXED_SIZE_BUFFER_MODIFIERS_OPT = 333, //<fixed-size-buffer-modifiers-opt>
    FIXED_SIZED_BUFFER_DECLARATOR = 334, //<fixed-sized-buffer-declarator>
    FIXED_SIZED_BUFFER_DECLARATOR_NAME = 335, //<fixed-sized-buffer-declarator-name>
    FIXED_SIZED_BUFFER_DECLARATORS = 336, //<fixed-sized-buffer-declarators>
    FIXED_STATEMENT_ENTERED = 337, //<fixed-statement-entered>
    FOR_CONDITION = 338, //<for-condition>
    FOR_INITIALIZER = 339, //<for-initializer>
    FOR_ITERATOR = 340, //<for-iterator>
    FOR_STATEMENT_ENTERED = 341, //<for-statement-entered>
    FOREACH_EXPRESSION = 342, //<foreach-expression>
    FOREACH_IDENTIFIER = 343, //<foreach-identifier>
    FOREACH_STATEMENT_ENTERED = 344, //<foreach-statement-entered>
    FOREACH_TYPE = 345, //<foreach-type>
    FORMAL_PARAMETER_LIST = 346, //<formal-parameter-list>
    FORMAL_PARAMETER_LIST_BASE = 347, //<formal-parameter-list-base>
    FORMAL_PARAMETER_LIST_OPT = 348, //<formal-parameter-list-opt>
    GENERAL_CATCH_CLAUSE = 349, //<general-catch-clause>
    GENERAL_CLASS_MEMBER_DECLARATION = 350, //<general-class-member-declaration>
    GENERAL_INTERFACE_MEMBER_DECLARATION_FINAL = 351, //<general-interface-member-declaration-final>
    GENERAL_STRUCT_MEMBER_DECLARATION_FINAL = 352, //<general-struct-member-declaration-final>
    GENERIC_DIMENSION_SPECIFIER = 353, //<generic-dimension-specifier>
    GENERIC_DIMENSION_SPECIFIER_OPT = 354, //<generic-dimension-specifier-opt>
    GENERIC_METHOD_DECLARATION = 355, //<generic-method-declaration>
    GENERIC_METHOD_DECLARATION_HEADER = 356, //<generic-method-declaration-header>
    GENERIC_METHOD_INTRODUCED = 357, //<generic-method-introduced>
    GET_SET_ACCESSOR = 358, //<get-set-accessor>
    GOTO_STATEMENT = 359, //<goto-statement>
    CHECKED_EXPRESSION = 360, //<checked-expression>
    CHECKED_STATEMENT = 361, //<checked-statement>
    CHECKED_STATEMENT_ENTERED = 362, //<checked-statement-entered>
    IDENTIFIER_WITH_TYPE_ARGS = 363, //<identifier-with-type-args>
    IF_ELSE_ENTERED = 364, //<if-else-entered>
    IF_STATEMENT_ENTERED = 365, //<if-statement-entered>
    INCLUSIVE_OR_EXPRESSION = 366, //<inclusive-or-expression>
    INDEXER_DECLARATION = 367, //<indexer-declaration>
    INDEXER_DECLARATION_FINAL = 368, //<indexer-declaration-final>
    INDEXER_DECLARATION_HEADER = 369, //<indexer-declaration-header>
    INDEXER_DECLARATOR = 370, //<indexer-declarator>
    INDEXER_INTRODUCED = 371, //<indexer-introduced>
    INDEXER_NAME = 372, //<indexer-name>
    INDEXER_NAME_LIST = 373, //<indexer-name-list>
    INDEXER_NAME_QUAL = 374, //<indexer-name-qual>
    INTEGER_LITERAL = 375, //<integer-literal>
    INTEGRAL_TYPE = 376, //<integral-type>
    INTEGRAL_TYPE_KEYWORDS = 377, //<integral-type-keywords>
    INTERFACE_ACCESSOR = 378, //<interface-accessor>
    INTERFACE_ACCESSORS = 379, //<interface-accessors>
    INTERFACE_BASE = 380, //<interface-base>
    INTERFACE_BODY = 381, //<interface-body>
    INTERFACE_BODY_ENTERED = 382, //<interface-body-entered>
    INTERFACE_DECLARATION = 383, //<interface-declaration>
    INTERFACE_DECLARATION_HEADER = 384, //<interface-declaration-header>
    INTERFACE_EVENT_DECLARATION = 385, //<interface-event-declaration>
    INTERFACE_EVENT_INTRODUCED = 386, //<interface-event-introduced>
    INTERFACE_GENERIC_METHOD_DECLARATION = 387, //<interface-generic-method-declaration>
    INTERFACE_GENERIC_METHOD_INTRODUCED = 388, //<interface-generic-method-introduced>
    INTERFACE_INDEXER_BODY = 389, //<interface-indexer-body>
    INTERFACE_INDEXER_DECLARATION = 390, //<interface-indexer-declaration>
    INTERFACE_INDEXER_DECLARATION_FINAL = 391, //<interface-indexer-declaration-final>
    INTERFACE_INDEXER_DECLARATION_HEADER = 392, //<interface-indexer-declaration-header>
    INTERFACE_INDEXER_FINAL_BODY = 393, //<interface-indexer-final-body>
    INTERFACE_INDEXER_INTRODUCED = 394, //<interface-indexer-introduced>
    INTERFACE_MEMBER_DECLARATION = 395, //<interface-member-declaration>
    INTERFACE_MEMBER_DECLARATION_FINAL = 396, //<interface-member-declaration-final>
    INTERFACE_MEMBER_DECLARATIONS = 397, //<interface-member-declarations>
    INTERFACE_MEMBER_MODIFIER = 398, //<interface-member-modifier>
    INTERFACE_METHOD_DECLARATION = 399, //<interface-method-declaration>
    INTERFACE_METHOD_INTRODUCED = 400, //<interface-method-introduced>
    INTERFACE_PROPERTY_BODY = 401, //<interface-property-body>
    INTERFACE_PROPERTY_DECLARATION = 402, //<interface-property-declaration>
    INTERFACE_PROPERTY_DECLARATION_FINAL = 403, //<interface-property-declaration-final>
    INTERFACE_PROPERTY_DECLARATION_HEADER = 404, //<interface-property-declaration-header>
    INTERFACE_PROPERTY_FINAL_BODY = 405, //<interface-property-final-body>
    INTERFACE_PROPERTY_INTRODUCED = 406, //<interface-property-introduced>
    INVOCATION_EXPRESSION = 407, //<invocation-expression>
    JUMP_STATEMENT = 408, //<jump-statement>
    LABELED_STATEMENT = 409, //<labeled-statement>
    LITERAL = 410, //<literal>
    LOCAL_CONSTANT_DECLARATION = 411, //<local-constant-declaration>
    LOCAL_CONSTANT_DECLARATOR = 412, //<local-constant-declarator>
    LOCAL_CONSTANT_DECLARATOR_NAME = 413, //<local-constant-declarator-name>
    LOCAL_CONSTANT_DECLARATORS = 414, //<local-constant-declarators>
    LOCAL_DECLARATION_DETECT = 415, //<local-declaration-detect>
    LOCAL_VARIABLE_DECLARATION = 416, //<local-variable-declaration>
    LOCAL_VARIABLE_DECLARATOR = 417, //<local-variable-declarator>
    LOCAL_VARIABLE_DECLARATOR_NAME = 418, //<local-variable-declarator-name>
    LOCAL_VARIABLE_DECLARATORS = 419, //<local-variable-declarators>
    LOCAL_VARIABLE_INITIALIZER = 420, //<local-variable-initializer>
    LOCK_EXPRESSION = 421, //<lock-expression>
    LOCK_STATEMENT_ENTERED = 422, //<lock-statement-entered>
    LV_ARRAY_TYPE = 423, //<lv-array-type>
    LV_NAME_TYPE = 424, //<lv-name-type>
    LV_NON_ARRAY_TYPE = 425, //<lv-non-array-type>
    LV_NON_NULLABLE_VALUE_TYPE = 426, //<lv-non-nullable-value-type>
    LV_NULLABLE_TYPE = 427, //<lv-nullable-type>
    LV_POINTER_TYPE = 428, //<lv-pointer-type>
    LV_TYPE = 429, //<lv-type>
    LV_TYPE_OR_EXPRESSION_IDENTIFIER_ARGS = 430, //<lv-type-or-expression-identifier-args>
    LV_TYPE_OR_EXPRESSION_NAME = 431, //<lv-type-or-expression-name>
    LV_TYPE_OR_EXPRESSION_NAME0 = 432, //<lv-type-or-expression-name0>
    LV_TYPE_OR_EXPRESSION_SIMPLE_NAME = 433, //<lv-type-or-expression-simple-name>
    MEMBER_ACCESS = 434, //<member-access>
    MEMBER_NAME = 435, //<member-name>
    MEMBER_NAME_IDENTIFIER = 436, //<member-name-identifier>
    MEMBER_NAME_IDENTIFIER_CONT = 437, //<member-name-identifier-cont>
    MEMBER_NAME_LIST = 438, //<member-name-list>
    MEMBER_NAME_QUAL = 439, //<member-name-qual>
    METHOD_DECLARATION = 440, //<method-declaration>
    METHOD_DECLARATION_HEADER = 441, //<method-declaration-header>
    METHOD_INTRODUCED = 442, //<method-introduced>
    MODIFIER = 443, //<modifier>
    MODIFIERS = 444, //<modifiers>
    MODIFIERS_OPT = 445, //<modifiers-opt>
    MULTIPLICATIVE_EXPRESSION = 446, //<multiplicative-expression>
    NAME_TYPE = 447, //<name-type>
    NAMED_ARGUMENT = 448, //<named-argument>
    NAMED_ARGUMENT_LIST = 449, //<named-argument-list>
    NAMESPACE_BODY = 450, //<namespace-body>
    NAMESPACE_BODY_CONTENT = 451, //<namespace-body-content>
    NAMESPACE_BODY_CONTENT_STANDALONE = 452, //<namespace-body-content-standalone>
    NAMESPACE_BODY_CONTENT_STANDALONE_ENTERED = 453, //<namespace-body-content-standalone-entered>
    NAMESPACE_DECLARATION = 454, //<namespace-declaration>
    NAMESPACE_DECLARATION_FIRST = 455, //<namespace-declaration-first>
    NAMESPACE_DECLARATION_HEADER = 456, //<namespace-declaration-header>
    NAMESPACE_MEMBER_DECLARATION = 457, //<namespace-member-declaration>
    NAMESPACE_MEMBER_DECLARATIONS = 458, //<namespace-member-declarations>
    NAMESPACE_MEMBER_INTRO = 459, //<namespace-member-intro>
    NAMESPACE_NAME = 460, //<namespace-name>
    NAMESPACE_NAME0 = 461, //<namespace-name0>
    NAMESPACE_OR_TYPE_NAME = 462, //<namespace-or-type-name>
    NAMESPACE_TYPE_DECLARATION = 463, //<namespace-type-declaration>
    NON_ARRAY_TYPE = 464, //<non-array-type>
    NON_ASSIGN_EXPRESSION = 465, //<non-assign-expression>
    NON_NULLABLE_VALUE_TYPE = 466, //<non-nullable-value-type>
    NONARRAY_TYPE = 467, //<nonarray-type>
    NULL_COALESCING_EXPRESSION = 468, //<null-coalescing-expression>
    NULL_LITERAL = 469, //<null-literal>
    NULLABLE_TYPE = 470, //<nullable-type>
    OBJECT_CREATION_EXPRESSION = 471, //<object-creation-expression>
    OPERATOR_DECLARATION = 472, //<operator-declaration>
    OPERATOR_DECLARATOR = 473, //<operator-declarator>
    OPERATOR_INTRODUCED = 474, //<operator-introduced>
    OPERATOR_PARAMETER = 475, //<operator-parameter>
    OVERLOADABLE_OPERATOR = 476, //<overloadable-operator>
    PARAMETER_ARRAY = 477, //<parameter-array>
    PARAMETER_MODIFIER = 478, //<parameter-modifier>
    PARAMETER_NAME = 479, //<parameter-name>
    PARENTHESIZED_ARGUMENT_LIST = 480, //<parenthesized-argument-list>
    PARENTHESIZED_EXPRESSION = 481, //<parenthesized-expression>
    PARENTHESIZED_FORMAL_PARAMETER_LIST = 482, //<parenthesized-formal-parameter-list>
    PARTIAL_KEYWORD = 483, //<partial-keyword>
    PARTIAL_OPT = 484, //<partial-opt>
    POINTER_INDIRECTION_EXPRESSION = 485, //<pointer-indirection-expression>
    POINTER_MEMBER_ACCESS = 486, //<pointer-member-access>
    POINTER_TYPE = 487, //<pointer-type>
    POSITIONAL_ARGUMENT = 488, //<positional-argument>
    POSITIONAL_ARGUMENT_LIST = 489, //<positional-argument-list>
    POST_DECREMENT_EXPRESSION = 490, //<post-decrement-expression>
    POST_INCREMENT_EXPRESSION = 491, //<post-increment-expression>
    PRE_DECREMENT_EXPRESSION = 492, //<pre-decrement-expression>
    PRE_INCREMENT_EXPRESSION = 493, //<pre-increment-expression>
    PREDEFINED_TYPE = 494, //<predefined-type>
    PRIMARY_EXPRESSION = 495, //<primary-expression>
    PRIMARY_NO_ARRAY_CREATION_EXPRESSION = 496, //<primary-no-array-creation-expression>
    PRIMARY_SECONDARY_CONSTRAINTS = 497, //<primary-secondary-constraints>
    PRIMITIVE_TYPE = 498, //<primitive-type>
    PRIMITIVE_TYPE_KEYWORDS = 499, //<primitive-type-keywords>
    PROPERTY_BODY = 500, //<property-body>
    PROPERTY_DECLARATION = 501, //<property-declaration>
    PROPERTY_DECLARATION_FINAL = 502, //<property-declaration-final>
    PROPERTY_DECLARATION_HEADER = 503, //<property-declaration-header>
    PROPERTY_FINAL_BODY = 504, //<property-final-body>
    PROPERTY_INTRODUCED = 505, //<property-introduced>
    QUALIFIED_ALIAS_MEMBER = 506, //<qualified-alias-member>
    QUALIFIED_IDENTIFIER = 507, //<qualified-identifier>
    QUALIFIED_IDENTIFIER0 = 508, //<qualified-identifier0>
    RANK_SPECIFIER = 509, //<rank-specifier>
    RANK_SPECIFIERS = 510, //<rank-specifiers>
    RELATIONAL_EXPRESSION = 511, //<relational-expression>
    RELATIONAL_EXPRESSION_TYPE = 512, //<relational-expression-type>
    RESOURCE_ACQUISITION = 513, //<resource-acquisition>
    RETURN_STATEMENT = 514, //<return-statement>
    RIGHT_SHIFT = 515, //<right-shift>
    RIGHT_SHIFT_ASSIGNMENT = 516, //<right-shift-assignment>
    ROUTINE_BODY = 517, //<routine-body>
    ROUTINE_BODY_ENTERED = 518, //<routine-body-entered>
    ROUTINE_BODY_OR_SEMI = 519, //<routine-body-or-semi>
    SAVE_CONTEXT = 520, //<save-context>
    SEMI_OR_ERROR = 521, //<semi-or-error>
    SHIFT_EXPRESSION = 522, //<shift-expression>
    SIZEOF_EXPRESSION = 523, //<sizeof-expression>
    SPECIFIC_CATCH_CLAUSE = 524, //<specific-catch-clause>
    SPECIFIC_CATCH_CLAUSE_SPECIFIER = 525, //<specific-catch-clause-specifier>
    SPECIFIC_CATCH_CLAUSES = 526, //<specific-catch-clauses>
    STACKALLOC_INITIALIZER = 527, //<stackalloc-initializer>
    STACKALLOC_INITIALIZER_SIZE = 528, //<stackalloc-initializer-size>
    /// <summary>
    /// This is the rule symbol for the start symbol. It is different from the START_ tokens above.
    /// </summary>
    START_SYMBOL = 529, //<start-symbol>
    STATEMENT = 530, //<statement>
    STATEMENT_EXPRESSION = 531, //<statement-expression>
    STATEMENT_EXPRESSION_LIST = 532, //<statement-expression-list>
    STATEMENT_LIST_RECOVERED = 533, //<statement-list-recovered>
    STATEMENT_LIST_SEPARATED = 534, //<statement-list-separated>
    STATEMENT_LIST_SEPARATED_ENTERED = 535, //<statement-list-separated-entered>
    STATEMENT_NO_DECLARATION = 536, //<statement-no-declaration>
    STRING_LITERAL = 537, //<string-literal>
    STRUCT_BODY = 538, //<struct-body>
    STRUCT_BODY_ENTERED = 539, //<struct-body-entered>
    STRUCT_CSHARP_EXPR = 540, //<struct-csharpˍexpr>
    STRUCT_DECLARATION = 541, //<struct-declaration>
    STRUCT_DECLARATION_HEADER = 542, //<struct-declaration-header>
    STRUCT_DIRECT_CATCH = 543, //<struct-direct-catch>
    STRUCT_DIRECT_EXPR = 544, //<struct-direct-expr>
    STRUCT_DIRECT_FOR = 545, //<struct-direct-for>
    STRUCT_DIRECT_FOR_ITERATOR = 546, //<struct-direct-forˍiterator>
    STRUCT_DIRECT_FOREACH = 547, //<struct-direct-foreach>
    STRUCT_DIRECT_STATEMENT_EXPRESSION = 548, //<struct-direct-statementˍexpression>
    STRUCT_DIRECT_STATEMENT_EXPRESSION_LIST = 549, //<struct-direct-statementˍexpressionˍlist>
    STRUCT_DIRECT_STATEMENT_NO_SEMI = 550, //<struct-direct-statementˍnoˍsemi>
    STRUCT_DIRECT_STATEMENT_OTHER = 551, //<struct-direct-statementˍother>
    STRUCT_DIRECT_STMTS = 552, //<struct-direct-stmts>
    STRUCT_DIRECT_STMTS_OR_EXPR = 553, //<struct-direct-stmtsˍorˍexpr>
    STRUCT_DIRECT_USING = 554, //<struct-direct-using>
    STRUCT_INTERFACES = 555, //<struct-interfaces>
    STRUCT_MEMBER_DECLARATION = 556, //<struct-member-declaration>
    STRUCT_MEMBER_DECLARATION_FINAL = 557, //<struct-member-declaration-final>
    STRUCT_MEMBER_DECLARATIONS = 558, //<struct-member-declarations>
    SWITCH_BLOCK = 559, //<switch-block>
    SWITCH_BLOCK_ENTERED = 560, //<switch-block-entered>
    SWITCH_BLOCK_LPARAN_NLA = 561, //<switch-blockˍlparanˍnla>
    SWITCH_EXPRESSION = 562, //<switch-expression>
    SWITCH_LABEL = 563, //<switch-label>
    SWITCH_LABELS = 564, //<switch-labels>
    SWITCH_SECTION = 565, //<switch-section>
    SWITCH_SECTION_ENTERED = 566, //<switch-section-entered>
    SWITCH_SECTION_STATEMENTS = 567, //<switch-section-statements>
    SWITCH_SECTIONS = 568, //<switch-sections>
    SWITCH_STATEMENT = 569, //<switch-statement>
    SWITCH_STATEMENT_ENTERED = 570, //<switch-statement-entered>
    THIS_ACCESS = 571, //<this-access>
    THROW_STATEMENT = 572, //<throw-statement>
    TRY_STATEMENT = 573, //<try-statement>
    TRY_STATEMENT_ENTERED = 574, //<try-statement-entered>
    TYPE = 575, //<type>
    TYPE_ARGUMENT = 576, //<type-argument>
    TYPE_ARGUMENT_LIST = 577, //<type-argument-list>
    TYPE_ARGUMENT_LIST_FAKE_IDENTIFIER = 578, //<type-argument-listˍfakeˍidentifier>
    TYPE_ARGUMENT_LIST_OPT = 579, //<type-argument-list-opt>
    TYPE_ARGUMENT_LIST_OPT_SEPARATED = 580, //<type-argument-listˍoptˍseparated>
    TYPE_ARGUMENTS = 581, //<type-arguments>
    TYPE_DECLARATION = 582, //<type-declaration>
    TYPE_NAME = 583, //<type-name>
    TYPE_NAME0 = 584, //<type-name0>
    TYPE_OR_VOID = 585, //<type-or-void>
    TYPE_PARAMETER = 586, //<type-parameter>
    TYPE_PARAMETER_CONSTRAINTS = 587, //<type-parameter-constraints>
    TYPE_PARAMETER_CONSTRAINTS_CLAUSE = 588, //<type-parameter-constraints-clause>
    TYPE_PARAMETER_CONSTRAINTS_CLAUSES = 589, //<type-parameter-constraints-clauses>
    TYPE_PARAMETER_CONSTRAINTS_CLAUSES_OPT = 590, //<type-parameter-constraints-clauses-opt>
    TYPE_PARAMETER_CONSTRAINTS_NAME = 591, //<type-parameter-constraints-name>
    TYPE_PARAMETER_LIST = 592, //<type-parameter-list>
    TYPE_PARAMETER_LIST_OPT = 593, //<type-parameter-list-opt>
    TYPE_PARAMETERS = 594, //<type-parameters>
    TYPE_RECOVERED = 595, //<type-recovered>
    TYPEOF_EXPRESSION = 596, //<typeof-expression>
    TYPEOF_TEST_PARENTHESIS = 597, //<typeof-test-parenthesis>
    UNARY_EXPRESSION = 598, //<unary-expression>
    UNARY_OPERATOR_DECLARATOR = 599, //<unary-operator-declarator>
    UNBOUND_TYPE_NAME = 600, //<unbound-type-name>
    UNBOUND_TYPE_NAME0 = 601, //<unbound-type-name0>
    UNCHECKED_EXPRESSION = 602, //<unchecked-expression>
    UNCHECKED_STATEMENT = 603, //<unchecked-statement>
    UNCHECKED_STATEMENT_ENTERED = 604, //<unchecked-statement-entered>
    UNSAFE_STATEMENT = 605, //<unsafe-statement>
    USING_ALIAS_DIRECTIVE = 606, //<using-alias-directive>
    USING_DIRECTIVE = 607, //<using-directive>
    USING_DIRECTIVES = 608, //<using-directives>
    USING_DIRECTIVES_OPT = 609, //<using-directives-opt>
    USING_NAMESPACE_DIRECTIVE = 610, //<using-namespace-directive>
    USING_STATEMENT_ENTERED = 611, //<using-statement-entered>
    VARIABLE_INITIALIZER = 612, //<variable-initializer>
    VARIABLE_INITIALIZER_LIST = 613, //<variable-initializer-list>
    VARIABLE_REFERENCE = 614, //<variable-reference>
    VOID_TYPE = 615, //<void-type>
    WHERE_KEYWORD = 616, //<where-keyword>
    WHILE_STATEMENT_ENTERED = 617, //<while-statement-entered>
    YIELD_KEYWORD = 618, //<yield-keyword>
    /// <summary>
    /// This is the highest value in use. Anything that sizes arrays or tables by symbol count
    /// depends on it being 619 (620 symbols).
    /// </summary>
    YIELD_STATEMENT = 619 //<yield-statement>
};
} // end  namespace
namespace MELMEREN.CSharpParser.CodeCompletion
{
/// <summary>
/// This names the kind of place in the code where completion is being asked for. The members take
/// implicit values 0 to 6 in declaration order. Inserting or reordering members changes those
/// numbers for any code that stores or casts them.
/// </summary>
public enum CodeCompletionArea
{
    /// <summary>
    /// This has the same example as NamespaceBody. The difference is where the text sits (top level
    /// of a file, or inside a namespace), not what can be declared.
    /// </summary>
    CompilationUnit,  // like class, enum, namespace declaration
    ClassBody,        // like methods, members
    NamespaceBody,    // like class, enum, namespace declaration
    Statements,       // like if, while, variable declaration, etc.
    /// <summary>
    /// This differs from Statements in covering a braced block rather than the statements inside
    /// one.
    /// </summary>
    StatementBlock,   // like braces
    Expression,       // like simple C# expression
    /// <summary>
    /// This is for places where only a type name fits. The list offered there differs from the one
    /// for a general Expression.
    /// </summary>
    Type,             // expecting an identifier for a type (e.g.: new ...)

    // Names other versions of the code use for the same areas. Source is a method's text
    // (TextCode), a block whose locals the completion sees from inside it.
    Source = StatementBlock,
    MemberClass = ClassBody,
    NamespaceGlobal = NamespaceBody,
    CodeContent = Statements,
    StaticBaseType = Type
}  
/// <summary>
/// Anything that supplies text to code completion implements this contract. Several members are
/// marked as used from more than one thread, so implementations must allow calls from threads other
/// than the one that owns the text.
/// </summary>
public interface ICodeCompletionTextSource
{
    /// <summary>Gets the synchronisation lock (multi-threading).</summary>
    MELMEREN.Threading.IReaderWriterLock SyncLock { get; }
    /// <summary>Gets the parent object provider (multi-threading, can be null).</summary>
    /// <remarks>A parent object provider help lookup objects in namespaces etc., e.g., in order to provide parameter hints.</remarks>
    MELMEREN.CodeCompletion.IParentObjectProvider ParentObjectProvider { get; }
    /// <summary>Gets the parent location pointing to the parent object (multi-threading).</summary>
    /// <remarks>The text location must be within the <c>section</c> of the text location source returned by the 
    /// respective <c>parent object provider</c> (see the <see cref="IParentObjectProvider" /> contract), but must not be within 
    /// a range (e.g., a method body) that would be reparsed and update these informations.
    /// The text location is used to obtain code completion information that does not depend on the concrete text of e.g.
    /// the method body.</remarks>
    MELMEREN.CodeCompletion.TextLocation ParentTextLocation { get; }

    /// <summary>Gets the <c>string</c> contained by the text source.</summary>
    System.IO.TextReader GetText();        
    /// <summary>Gets the requested range of the text source as <c>string</c>.</summary>
    System.IO.TextReader GetText(MELMEREN.SourceCode.TextCoordinates start, MELMEREN.SourceCode.TextCoordinates end);

    /// <summary>Raised after a source of the text source has been changed.</summary>
    event System.EventHandler SourceChanged;
} // end interface
} // end namespace
