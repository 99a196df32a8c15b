/*
 * A data-free icon that is offered only where the template is in the programming category; a null
 * template throws ArgumentNullException.
 */
using System;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// <c>out</c> command.
	/// </summary>
	[Serializable]
	public class OutKeywordCommand : IconCommand
	{
        protected OutKeywordCommand(XmlLoaderInfo info) : base(info) {}
        
        public OutKeywordCommand() {}

        public override bool IsCommandSupported(Template template)
        {
            if (template == null)
                throw new ArgumentNullException("template");

            return template.IsProgrammingCategory;
        }
	}
}
