using System;
using MELMEREN.Baltie4.IconCode;
using MELMEREN.CodeCompletion;

namespace MELMEREN.Baltie4.Editor.Glyphs.Data {
    /// <summary>
    /// Supplies context help for a glyph; OverloadCount and CurrentOverload select among the
    /// candidate signatures it found.
    /// </summary>
    public interface IDynamicHelpProvider {
        void Initialize(Glyph glyph);
        /// <summary>
        /// The second argument chooses whether the glyph's parameters are parsed while
        /// initializing.
        /// </summary>
        void Initialize(Glyph glyph, bool parseParameters);
        int OverloadCount { get; }
        int CurrentOverload { get; set; }
        ICodeCompletionObject CurrentCCObject { get; }
        String Documentation { get; }
        IconCommandExpression Expressions { get; }
        /// <summary>
        /// Raised when CurrentOverload changes, so views showing Documentation or CurrentCCObject
        /// can refresh.
        /// </summary>
        event EventHandler OverloadChanged;

        /// <summary>
        /// Set this to a non-zero length string to make the help provider limit itself to templates
        /// that support the constraint value this property is set to.
        /// For example, set this to "@value" to limit the help provider to global functions whose
        /// names start with an @ sign (i.e. things that can be used as values).
        /// </summary>
        String TemplateCategoryConstraint { get; set; }
    }
}
