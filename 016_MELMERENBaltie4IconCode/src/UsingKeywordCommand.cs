/*
 * An icon supported only when the template's Category is exactly "2D", "Console", "Windows" or
 * "3D". String == is ordinal and case-sensitive, so "console" or a null category is unsupported,
 * and a null template throws.
 */
using System;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// This class represents the using keyword.
	/// </summary>
	[Serializable]
	public class UsingKeywordCommand : IconCommand
	{
        protected UsingKeywordCommand(XmlLoaderInfo info) : base(info) {}

        public UsingKeywordCommand()  {}

        public override bool IsCommandSupported(Template template)
        {
            if (template == null)
                throw new ArgumentNullException("template");

            return template.Category == "2D" ||
                template.Category == "Console" ||
                template.Category == "Windows" ||
                template.Category == "3D";
        }
	}
}
