/*
 * An object-creation icon whose type text and StaticBaseType completion come from
 * TypedKeywordCommand, offered only in programming-category templates. Its dynamic help is one
 * static-method strategy built from the current text.
 */
using System;


namespace MELMEREN.Baltie4.IconCode
{
    /// <summary>
    /// This class represents the <c>new</c> keyword.
    /// </summary>
    [Serializable]
    public class ObjectCreateCommand : TypedKeywordCommand
    {
        protected ObjectCreateCommand(SourceCode.UserData.XmlLoaderInfo info) : base(info) { }
        /// <summary>
        /// A fresh icon starts with an empty type text.
        /// </summary>
        public ObjectCreateCommand() : base("") { }
        public ObjectCreateCommand(string type) : base(type) { }

        public override bool IsCommandSupported(Template template)
        {
            if (template == null)
                throw new ArgumentNullException("template");
            return template.IsProgrammingCategory;
        }

        public override HelpResolverStrategy[] DynamicHelp
        {
            get
            {
                return new HelpResolverStrategy[]
                {
                    new HelpResolverStrategyStaticMethod(this.Text.Value)
                };
            }
        }
    }
}
