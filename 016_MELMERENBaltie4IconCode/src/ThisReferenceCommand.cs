/*
 * A data-free icon supported only by programming-category templates, with a null template rejected
 * by ArgumentNullException; all other behaviour comes from IconCommand.
 */
using System;

namespace MELMEREN.Baltie4.IconCode
{
    /// <summary>
    /// This class represents the this reference.
    /// </summary>
    [Serializable]
    public class ThisReferenceCommand : IconCommand
    {
        protected ThisReferenceCommand(SourceCode.UserData.XmlLoaderInfo info) : base(info) { }

        public ThisReferenceCommand() { }

        public override bool IsCommandSupported(Template template)
        {
            if (template == null)
                throw new ArgumentNullException("template");
            return template.IsProgrammingCategory;
        }
    }
}
