using System;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
    [Serializable]
    public class SwitchKeywordCommand : MacroCommand
	{
        protected SwitchKeywordCommand(XmlLoaderInfo info) : base(info) {}
        /// <summary>
        /// Initializes a new instance of the <see cref="SwitchKeywordCommand"/> class.
        /// </summary>
		public SwitchKeywordCommand() {}


        /// <summary>
        /// Determines if the template is from the programming category.
        /// </summary>
        /// <param name="template">A <see cref="Template"/> instance.</param>
        /// <returns>True, if <paramref name="template"/> is of the programming category. False, otherwise.</returns>
        /// <exception cref="ArgumentNullException">Thrown if <paramref name="template"/> is null.</exception>
        public override bool IsCommandSupported(Template template) {
            if (template == null) throw new ArgumentNullException("template");
            // Switch is available only in templates of the programming category.
            return template.IsProgrammingCategory;
        }
	}
}
