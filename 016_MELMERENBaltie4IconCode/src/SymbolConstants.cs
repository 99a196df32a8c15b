/*
 * Gives each grammar symbol of the Baltie4 icon-code symbol table a fixed int id, so code can
 * compare and switch on names instead of bare numbers. The 407 members take each value from 0 to
 * 406 exactly once, with no aliases, so every value maps back to one name through ToString or
 * Enum.GetName. Every value is written out explicitly, so declaration order is cosmetic, but any
 * data keyed by these ints depends on each number staying put. The members are laid out in five
 * runs: three special symbols, operators and punctuation, named terminals, an underscore-named
 * block ending at 318, and a second terminal block.
 */
namespace MELMEREN.Baltie4.IconCode {
    /// <summary>
    /// Provides constant values for the symbols in symbol table for Baltie4IC.
    /// </summary>
    public enum SymbolConstants : int {
        
        /// <summary>
        /// Zero is the enum default, so an uninitialised SymbolConstants field or
        /// default(SymbolConstants) reads as EOF, and a check for end of input cannot tell the two
        /// apart.
        /// </summary>
        EOF = 0,
        
        /// <summary>
        /// ERROR (1) and ERROR2 (60) are separate values, so a check against one will not match the
        /// other.
        /// </summary>
        ERROR = 1,
        
        WHITESPACE = 2,
        
        /// <summary>
        /// Operators and punctuation occupy 3 to 44. A compound operator often follows its base, as
        /// MINUSMINUS (4) follows MINUS (3), but MINUSEQ is at 39, so no operator can be derived
        /// from another by a fixed offset.
        /// </summary>
        MINUS = 3,
        
        MINUSMINUS = 4,
        
        EXCLAM = 5,
        
        EXCLAMEQ = 6,
        
        PERCENT = 7,
        
        PERCENTEQ = 8,
        
        AMP = 9,
        
        AMPAMP = 10,
        
        AMPEQ = 11,
        
        /// <summary>
        /// LPARAN and RPARAN (12, 13) are different members from LPAREN and RPAREN (391, 396), so a
        /// switch over parentheses matches only the spelling it lists.
        /// </summary>
        LPARAN = 12,
        
        RPARAN = 13,
        
        TIMES = 14,
        
        TIMESEQ = 15,
        
        COMMA = 16,
        
        DOT = 17,
        
        DIV = 18,
        
        DIVEQ = 19,
        
        SEMI = 20,
        
        /// <summary>
        /// LBRACKET and RBRACKET (21, 22) are likewise distinct from LSQBRACKET and RSQBRACKET
        /// (392, 397).
        /// </summary>
        LBRACKET = 21,
        
        RBRACKET = 22,
        
        CARET = 23,
        
        CARETEQ = 24,
        
        LBRACE = 25,
        
        PIPE = 26,
        
        PIPEPIPE = 27,
        
        PIPEEQ = 28,
        
        RBRACE = 29,
        
        TILDE = 30,
        
        PLUS = 31,
        
        PLUSPLUS = 32,
        
        PLUSEQ = 33,
        
        /// <summary>
        /// The two angle-bracket families are not laid out in parallel: LT 34, LTLT 35, LTLTEQ 36,
        /// LTEQ 37, but GT 41, GTEQ 42, GTGT 43, GTGTEQ 44.
        /// </summary>
        LT = 34,
        
        LTLT = 35,
        
        LTLTEQ = 36,
        
        LTEQ = 37,
        
        EQ = 38,
        
        MINUSEQ = 39,
        
        EQEQ = 40,
        
        GT = 41,
        
        GTEQ = 42,
        
        GTGT = 43,
        
        GTGTEQ = 44,
        
        /// <summary>
        /// Named terminals run from here (45) to XMLATTRIBUTENAME (224). They are mostly
        /// alphabetical, but CHECKED (69) sits between FUNCTIONTRANSFORMATION and IF, so the order
        /// is not ordinal string order.
        /// </summary>
        BALTIEDECL = 45,
        
        BALTIEDIRECTION = 46,
        
        BALTIESPRITE = 47,
        
        CASE = 48,
        
        CATCH = 49,
        
        /// <summary>
        /// The XML-tag terminals pair a base with an EXT form one higher, such as 50/51 here and
        /// OPENINGXMLTAG/OPENINGXMLTAGEXT at 100/101. CLOSINGXMLTAG (52) has no EXT partner.
        /// </summary>
        CLOSEOPENINGXMLTAG = 50,
        
        CLOSEOPENINGXMLTAGEXT = 51,
        
        CLOSINGXMLTAG = 52,
        
        /// <summary>
        /// COLOR/COLOREXT (53/54) and FONT/FONTEXT (63/64) follow the same base-then-EXT pattern.
        /// TKNCOLOR2CMD and TKNFONT5CMD at 399 to 402 are separate members, not aliases of these.
        /// </summary>
        COLOR = 53,
        
        COLOREXT = 54,
        
        /// <summary>
        /// COUNTEDCYCLE and COUNTEDCYCLECOUNTER are distinct from the
        /// COUNTED_CYCLE_ITERATION_VARIABLE_FINITE and _INFINITE members at 250 and 251.
        /// </summary>
        COUNTEDCYCLE = 55,
        
        COUNTEDCYCLECOUNTER = 56,
        
        DEFAULT = 57,
        
        DO = 58,
        
        ELSE = 59,
        
        ERROR2 = 60,
        
        FALSE = 61,
        
        FINALLY = 62,
        
        FONT = 63,
        
        FONTEXT = 64,
        
        FOR = 65,
        
        FOREACH = 66,
        
        FUNCTIONINVERSIBLE = 67,
        
        FUNCTIONTRANSFORMATION = 68,
        
        /// <summary>
        /// UNCHECKED is at 219, far from CHECKED, so the two cannot be tested as a pair by range.
        /// </summary>
        CHECKED = 69,
        
        IF = 70,
        
        INFINITY = 71,
        
        /// <summary>
        /// The INLINE* terminals here run from 72 to 87. The INLINEEXPRESSIONMEMBERACCESS*VALID and
        /// INLINESINGLESTATEMENTMEMBERACCESSVALID members at 388 to 390 are further, separate
        /// values.
        /// </summary>
        INLINECOMMENT = 72,
        
        INLINEEMPTY = 73,
        
        INLINEERROR = 74,
        
        INLINEEXPRESSION = 75,
        
        INLINEMEMBEREXPRESSION = 76,
        
        INLINEMEMBERSTATEMENT = 77,
        
        INLINEPARTIALELSE = 78,
        
        INLINEPARTIALFOR = 79,
        
        INLINEPARTIALFOREACH = 80,
        
        INLINEPARTIALIF = 81,
        
        INLINEPARTIALLOCK = 82,
        
        INLINEPARTIALNEWOBJECT = 83,
        
        INLINEPARTIALUSING = 84,
        
        INLINEPARTIALWHILE = 85,
        
        INLINESINGLESTATEMENT = 86,
        
        INLINESTATEMENTS = 87,
        
        INV = 88,
        
        LITERAL = 89,
        
        LITTLEBALTIE = 90,
        
        LOCK = 91,
        
        METHOD = 92,
        
        /// <summary>
        /// METHODCALL (93) and METHOD_CALL (273) are different members, so names that differ only
        /// by underscores are not interchangeable.
        /// </summary>
        METHODCALL = 93,
        
        NUMBER = 94,
        
        OBJECTCREATE = 95,
        
        OBJECTPROPERTY = 96,
        
        OBJECTPROPERTYHEAD = 97,
        
        OPENANDCLOSEXMLTAG = 98,
        
        OPENANDCLOSEXMLTAGEXT = 99,
        
        OPENINGXMLTAG = 100,
        
        OPENINGXMLTAGEXT = 101,
        
        OUT = 102,
        
        RANDOM = 103,
        
        REF = 104,
        
        SAFETYPECAST = 105,
        
        SETCHARACTER = 106,
        
        SETCHARACTEREXT = 107,
        
        SOLIDBRUSH = 108,
        
        SOLIDBRUSHEXT = 109,
        
        SOLIDPEN = 110,
        
        SOLIDPENEXT = 111,
        
        SPACE = 112,
        
        /// <summary>
        /// START_ARGUMENT is the only underscore name below 225, so an underscore alone does not
        /// place a member in the 225–318 block.
        /// </summary>
        START_ARGUMENT = 113,
        
        /// <summary>
        /// STATICMETHOD (114) and STATICMETHODINV (398) are unrelated values.
        /// </summary>
        STATICMETHOD = 114,
        
        STATICPROPERTY = 115,
        
        SWITCH = 116,
        
        TERNARYCOND = 117,
        
        TERNARYSEP = 118,
        
        THISREFERENCE = 119,
        
        THREAD = 120,
        
        /// <summary>
        /// The TKN-prefixed terminals run from 121 to 214. Many have a BALTIE-prefixed namesake
        /// from 319 on, but no fixed offset links them: TKNGO 139 becomes BALTIEGO 329 (+190),
        /// while TKNSAY 172 becomes BALTIESAY 353 (+181).
        /// </summary>
        TKNAPPEXIT = 121,
        
        TKNBALTIETWODAREACLEARBACKGROUNDEXT = 122,
        
        /// <summary>
        /// TKNBOXEXT has no TKNBOX member, unlike pairs such as TKNGO/TKNGOEXT (139/140).
        /// </summary>
        TKNBOXEXT = 123,
        
        TKNBREAK = 124,
        
        TKNCAMERA = 125,
        
        TKNCAMERAEXT = 126,
        
        TKNCLEARSPACE = 127,
        
        TKNCONJURE = 128,
        
        TKNCONJUREEXT = 129,
        
        TKNCONTINUE = 130,
        
        TKNCONVERTTODATETIME = 131,
        
        TKNDATETIME = 132,
        
        TKNDOWN = 133,
        
        TKNDOWNEXT = 134,
        
        TKNDRAWTEXTFORMAT = 135,
        
        TKNFRONTPOSITION = 136,
        
        TKNGETMODELFRONTOF = 137,
        
        TKNGETMODELFRONTOFEXT = 138,
        
        TKNGO = 139,
        
        TKNGOEXT = 140,
        
        TKNHIDE = 141,
        
        TKNHIDEEXT = 142,
        
        TKNISKEYPRESSED = 143,
        
        TKNISPOINTINRECTANGLE = 144,
        
        TKNISVECTORINBOX = 145,
        
        TKNLOADBANK = 146,
        
        TKNLOADBANKEXT = 147,
        
        TKNLOADIMAGE = 148,
        
        TKNLOADIMAGEEXT = 149,
        
        TKNLOADSCENE = 150,
        
        TKNLOADSCENEEXT = 151,
        
        TKNMODELFRONTOF = 152,
        
        TKNMODELFRONTOFEXT = 153,
        
        TKNMOUSEBUTTONS = 154,
        
        TKNMOUSEPOSITION = 155,
        
        TKNNEARESTTILEDISTANCE = 156,
        
        TKNNEARESTTILEDISTANCEEXT = 157,
        
        TKNNUMBER = 158,
        
        TKNPOINTEXT = 159,
        
        TKNPRESSTIMER = 160,
        
        TKNREADALLLINES = 161,
        
        TKNREADALLLINESEXT = 162,
        
        TKNRECEDE = 163,
        
        TKNRECEDEEXT = 164,
        
        TKNRECOGNIZECMD = 165,
        
        TKNRECTANGLEEXT = 166,
        
        TKNRETURN = 167,
        
        TKNSAVEBANK = 168,
        
        TKNSAVEBANKEXT = 169,
        
        TKNSAVESCENE = 170,
        
        TKNSAVESCENEEXT = 171,
        
        TKNSAY = 172,
        
        TKNSAYEXT = 173,
        
        TKNSENDMSG = 174,
        
        TKNSENDMSGEXT = 175,
        
        TKNSETCOLORS = 176,
        
        TKNSETCOLORSEXT = 177,
        
        TKNSGPRTLDRAWIMAGE = 178,
        
        TKNSGPRTLDRAWIMAGEEXT = 179,
        
        TKNSGPRTLSAVEIMAGE = 180,
        
        TKNSGPRTLSAVEIMAGEEXT = 181,
        
        TKNSHOW = 182,
        
        TKNSHOWEXT = 183,
        
        TKNSKYBOX = 184,
        
        TKNSKYBOXEXT = 185,
        
        TKNSOUND = 186,
        
        TKNSOUNDEXT = 187,
        
        TKNSPEED = 188,
        
        TKNSPEEDEXT = 189,
        
        TKNSTOPANDRESETTIMER = 190,
        
        TKNSTOPRESETANDSTARTTIMER = 191,
        
        TKNTHROW = 192,
        
        TKNTHROWLITERAL = 193,
        
        TKNTIMER = 194,
        
        TKNTRANSPARENCY = 195,
        
        TKNTURNLEFT = 196,
        
        TKNTURNLEFTEXT = 197,
        
        TKNTURNRIGHT = 198,
        
        TKNTURNRIGHTEXT = 199,
        
        TKNUNCONJURE = 200,
        
        TKNUNCONJURECUBE = 201,
        
        TKNUP = 202,
        
        TKNUPEXT = 203,
        
        TKNVECTORTHREEEXT = 204,
        
        TKNWAIT = 205,
        
        TKNWAITEXT = 206,
        
        TKNWAITMSG = 207,
        
        TKNWAITMSGEXT = 208,
        
        TKNWITHCLOUDLET = 209,
        
        TKNWITHCLOUDLETEXT = 210,
        
        TKNWITHOUTCLOUDLET = 211,
        
        TKNWITHOUTCLOUDLETEXT = 212,
        
        TKNWRITEDX = 213,
        
        TKNWRITEDXEXT = 214,
        
        /// <summary>
        /// TRUE (215) and FALSE (61) are far apart, so a boolean-literal test has to compare
        /// against both values.
        /// </summary>
        TRUE = 215,
        
        TRY = 216,
        
        TYPECAST = 217,
        
        TYPEISSUBCLASSOF = 218,
        
        UNCHECKED = 219,
        
        USING = 220,
        
        VARIABLE = 221,
        
        VARIABLEDECL = 222,
        
        WHILE = 223,
        
        XMLATTRIBUTENAME = 224,
        
        /// <summary>
        /// Opens the underscore-named block that ends at the marker at 318. A value v lies in it
        /// exactly when 225 &lt;= v &amp;&amp; v &lt;= 318.
        /// </summary>
        ADDITIVE_EXPRESSION = 225,
        
        AND_EXPRESSION = 226,
        
        ARGUMENT = 227,
        
        ARGUMENT_LIST = 228,
        
        /// <summary>
        /// Some _OPT members directly follow their base, as ARGUMENT_LIST 228 and ARGUMENT_LIST_OPT
        /// 229 do. XML_STATEMENTS (315) and XML_STATEMENTS_OPT (318) have two members between them,
        /// so "+1" does not reliably find the optional form.
        /// </summary>
        ARGUMENT_LIST_OPT = 229,
        
        ARRAY_INITIALIZER = 230,
        
        ARRAY_INITIALIZER_AST = 231,
        
        ARRAY_INITIALIZER_ITEM = 232,
        
        ARRAY_INITIALIZERS = 233,
        
        ARRAY_VARIABLE_DECL = 234,
        
        ASSIGNMENT = 235,
        
        BALTIE_EXPRESSION = 236,
        
        BALTIE_UNARY_EXPRESSION = 237,
        
        BLOCK = 238,
        
        BLOCK_ENTERED = 239,
        
        BLOCK_STATEMENTS = 240,
        
        BRACED_STATEMENT_NESTED = 241,
        
        CAST_EXPRESSION = 242,
        
        CATCH_SECTIONS = 243,
        
        CATCH_SPECIFIER = 244,
        
        COMBINED_STATEMENT = 245,
        
        COMPLEX_ASSIGNMENT_OPERATOR = 246,
        
        CONDITIONAL_AND_EXPRESSION = 247,
        
        CONDITIONAL_EXPRESSION = 248,
        
        CONDITIONAL_OR_EXPRESSION = 249,
        
        COUNTED_CYCLE_ITERATION_VARIABLE_FINITE = 250,
        
        COUNTED_CYCLE_ITERATION_VARIABLE_INFINITE = 251,
        
        DIM_SEPARATORS = 252,
        
        ELEMENT_ACCESS = 253,
        
        EQUALITY_EXPRESSION = 254,
        
        EXCLUSIVE_OR_EXPRESSION = 255,
        
        EXPRESSION = 256,
        
        EXPRESSION_ERROR = 257,
        
        EXPRESSION_ERROR_OPT = 258,
        
        EXPRESSION_LIST = 259,
        
        EXPRESSION_STATEMENT = 260,
        
        EXPRESSION_STATEMENT_LIST = 261,
        
        EXPRESSION_STATEMENT_LIST_OPT = 262,
        
        FOR_INITIALIZER = 263,
        
        HEAD_TAIL = 264,
        
        INCLUSIVE_OR_EXPRESSION = 265,
        
        INDENT_STATEMENT_NESTED = 266,
        
        INLINE_CODE = 267,
        
        INLINE_SHIFTED = 268,
        
        INLINE_STATEMENTS = 269,
        
        INVOCATION_EXPRESSION = 270,
        
        LOCAL_VARIABLE_DECL = 271,
        
        MEMBER_ACCESS = 272,
        
        METHOD_CALL = 273,
        
        MULTIPLICATIVE_EXPRESSION = 274,
        
        NONARRAY_VARIABLE_DECL = 275,
        
        OBJECT_CREATE_EXPRESSION = 276,
        
        PARENTHESIZED_EXPRESSION = 277,
        
        POST_DECREMENT_EXPRESSION = 278,
        
        POST_INCREMENT_EXPRESSION = 279,
        
        PRE_DECREMENT_EXPRESSION = 280,
        
        PRE_INCREMENT_EXPRESSION = 281,
        
        PRIMARY_EXPRESSION = 282,
        
        /// <summary>
        /// PROGRAM sits at 283, midway through its block, because the order is alphabetical. No
        /// position in the enum marks it as a starting symbol.
        /// </summary>
        PROGRAM = 283,
        
        RANK_SPECIFIER = 284,
        
        RANK_SPECIFIERS = 285,
        
        RELATIONAL_EXPRESSION = 286,
        
        ROOT_ARGUMENT = 287,
        
        SAVE_CONTEXT = 288,
        
        SHIFT_EXPRESSION = 289,
        
        STATEMENT = 290,
        
        STATEMENT_COMMON = 291,
        
        STATEMENT_COMMON1 = 292,
        
        STATEMENT_LIST = 293,
        
        STATEMENT_LIST_OPT = 294,
        
        STATEMENT_NESTED_NO_BLOCK = 295,
        
        STATEMENT_NO_BLOCK = 296,
        
        SWITCH_LABEL = 297,
        
        SWITCH_LABELS = 298,
        
        SWITCH_SECTIONS = 299,
        
        SWITCH_STATEMENT = 300,
        
        SWITCH_STATEMENTS = 301,
        
        /// <summary>
        /// THREAD_ENTERED, THREAD_ENTERING, THREAD_STATEMENT and THREAD_STATEMENT1 are separate
        /// from the THREAD terminal at 120.
        /// </summary>
        THREAD_ENTERED = 302,
        
        THREAD_ENTERING = 303,
        
        THREAD_STATEMENT = 304,
        
        THREAD_STATEMENT1 = 305,
        
        TRY_STATEMENT = 306,
        
        UNARY_EXPRESSION = 307,
        
        VARIABLE_DECL = 308,
        
        XML_ATTRIBUTE = 309,
        
        XML_ATTRIBUTE_EXPRESSION = 310,
        
        XML_ATTRIBUTES = 311,
        
        XML_ATTRIBUTES_OPT = 312,
        
        XML_STATEMENT = 313,
        
        XML_STATEMENT_CONTENT = 314,
        
        XML_STATEMENTS = 315,
        
        XML_STATEMENTS_CONTENT = 316,
        
        XML_STATEMENTS_CONTENT_OPT = 317,
        
        /// <summary>
        /// This is the last nonterminal, 318. The terminals BaltieTokenizer produces under their
        /// newer names follow it, from 319 on.
        /// </summary>
        XML_STATEMENTS_OPT = 318,
        
        /// <summary>
        /// The second terminal block (319 to 406) is alphabetical on its own and restarts at B, so
        /// the enum as a whole is not one sorted list.
        /// </summary>
        BALTIECAMERAMOVEMENT = 319,
        
        BALTIECAMERAMOVEMENTEXT = 320,
        
        BALTIECONJURE = 321,
        
        BALTIECONJUREEXT = 322,
        
        BALTIEDOWN = 323,
        
        BALTIEDOWNEXT = 324,
        
        BALTIEDRAWIMAGE = 325,
        
        BALTIEDRAWIMAGEEXT = 326,
        
        BALTIEGETMODELINFRONTOF = 327,
        
        BALTIEGETMODELINFRONTOFEXT = 328,
        
        BALTIEGO = 329,
        
        BALTIEGOEXT = 330,
        
        BALTIEHIDE = 331,
        
        BALTIEHIDEEXT = 332,
        
        BALTIELOADBANK = 333,
        
        BALTIELOADBANKEXT = 334,
        
        BALTIELOADIMAGE = 335,
        
        BALTIELOADIMAGEEXT = 336,
        
        BALTIELOADSCENE = 337,
        
        BALTIELOADSCENEEXT = 338,
        
        BALTIENEARESTTILEDISTANCE = 339,
        
        BALTIENEARESTTILEDISTANCEEXT = 340,
        
        BALTIEPLAYSOUND = 341,
        
        BALTIEPLAYSOUNDEXT = 342,
        
        BALTIEREADLINES = 343,
        
        BALTIEREADLINESEXT = 344,
        
        BALTIERECEDE = 345,
        
        BALTIERECEDEEXT = 346,
        
        BALTIESAVEBANK = 347,
        
        BALTIESAVEBANKEXT = 348,
        
        BALTIESAVEIMAGE = 349,
        
        BALTIESAVEIMAGEEXT = 350,
        
        BALTIESAVESCENE = 351,
        
        BALTIESAVESCENEEXT = 352,
        
        BALTIESAY = 353,
        
        BALTIESAYEXT = 354,
        
        BALTIESENDTEXT = 355,
        
        BALTIESENDTEXTEXT = 356,
        
        BALTIESETCHARACTER = 357,
        
        BALTIESETCHARACTEREXT = 358,
        
        BALTIESETCOLORS = 359,
        
        BALTIESETCOLORSEXT = 360,
        
        BALTIESHOW = 361,
        
        BALTIESHOWEXT = 362,
        
        BALTIESKY = 363,
        
        BALTIESKYEXT = 364,
        
        BALTIESPEED = 365,
        
        BALTIESPEEDEXT = 366,
        
        BALTIETHEREIS = 367,
        
        BALTIETHEREISNOT = 368,
        
        BALTIETURNLEFT = 369,
        
        BALTIETURNLEFTEXT = 370,
        
        BALTIETURNRIGHT = 371,
        
        BALTIETURNRIGHTEXT = 372,
        
        BALTIEUP = 373,
        
        BALTIEUPEXT = 374,
        
        BALTIEWAIT = 375,
        
        BALTIEWAITEXT = 376,
        
        BALTIEWAITFORTEXT = 377,
        
        BALTIEWAITFORTEXTEXT = 378,
        
        BALTIEWITHCLOUDLET = 379,
        
        BALTIEWITHCLOUDLETEXT = 380,
        
        BALTIEWITHOUTCLOUDLET = 381,
        
        BALTIEWITHOUTCLOUDLETEXT = 382,
        
        /// <summary>
        /// BALTIEWRITEUPEXT has no BALTIEWRITEUP base member. BALTIEWRITEUPEXTSTRONCLOUDLET (384)
        /// is a separate symbol.
        /// </summary>
        BALTIEWRITEUPEXT = 383,
        
        BALTIEWRITEUPEXTSTRONCLOUDLET = 384,
        
        /// <summary>
        /// CLOSINGOPENINGXMLTAG is a different value from both CLOSEOPENINGXMLTAG (50) and
        /// CLOSINGXMLTAG (52).
        /// </summary>
        CLOSINGOPENINGXMLTAG = 385,
        
        EMPTYEXTENDEDXMLTAG = 386,
        
        EMPTYNORMALXMLTAG = 387,
        
        INLINEEXPRESSIONMEMBERACCESSINVALID = 388,
        
        INLINEEXPRESSIONMEMBERACCESSVALID = 389,
        
        INLINESINGLESTATEMENTMEMBERACCESSVALID = 390,
        
        LPAREN = 391,
        
        LSQBRACKET = 392,
        
        NORMALOPENINGXMLTAG = 393,
        
        OPENINGEXTENDEDXMLTAG = 394,
        
        OPENINGNORMALXMLTAG = 395,
        
        RPAREN = 396,
        
        RSQBRACKET = 397,
        
        STATICMETHODINV = 398,
        
        TKNCOLOR2CMD = 399,
        
        TKNCOLOR2CMDEXT = 400,
        
        TKNFONT5CMD = 401,
        
        TKNFONT5CMDEXT = 402,
        
        /// <summary>
        /// TKNPEN and TKNPENEXT (403, 404) are distinct from SOLIDPEN and SOLIDPENEXT (110, 111).
        /// </summary>
        TKNPEN = 403,
        
        TKNPENEXT = 404,
        
        TKNSOLIDBRUSH = 405,
        
        /// <summary>
        /// Highest value in the enum, so every member satisfies 0 &lt;= v &amp;&amp; v &lt;= 406.
        /// SOLIDBRUSH and SOLIDBRUSHEXT (108, 109) are different members from this pair.
        /// </summary>
        TKNSOLIDBRUSHEXT = 406,
    }
}
