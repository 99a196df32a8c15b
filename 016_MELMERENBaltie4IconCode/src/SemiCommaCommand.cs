/*
 * A data-free icon accepted by every template; IsCommandSupported throws ArgumentNullException
 * only when it is passed a null template.
 */
using System;

namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// This class represents the command semicoma.
	/// </summary>
	[Serializable]
	public class SemiCommaCommand : IconCommand
	{
        protected SemiCommaCommand(SourceCode.UserData.XmlLoaderInfo info) : base(info) { }
        
        public SemiCommaCommand(){}

        public override bool IsCommandSupported(Template template)
        {
            if (template == null)
                throw new ArgumentNullException("template");
            return true;
        }
	}
}
