/*
 * An inline-code icon whose text names a type. It keeps all InlineCodeCommand behaviour but builds
 * its code-completion updater for the StaticBaseType area instead of CodeContent.
 */
using MELMEREN.CSharpParser.CodeCompletion;
using MELMEREN.SourceCode.UserData;
using MELMEREN.SourceCode;

namespace MELMEREN.Baltie4.IconCode
{
    public class TypedKeywordCommand : InlineCodeCommand
    {
        protected TypedKeywordCommand(XmlLoaderInfo info) : base(info) {}
        
        public TypedKeywordCommand(string type) : base(type)
        {}

        protected override CodeCompletionUpdater CreateInstanceUpdater()
        {
            return new CodeCompletionUpdater(CodeCompletionArea.StaticBaseType);
        }
    }
}
