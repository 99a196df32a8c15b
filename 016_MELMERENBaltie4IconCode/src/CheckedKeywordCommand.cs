/*
 * Defines the checked keyword icon. It adds nothing to IconCommand except its availability rule:
 * it is offered only in templates whose IsProgrammingCategory is true, and a null template throws
 * ArgumentNullException.
 */
using System;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
    [System.Serializable()]
    public class CheckedKeywordCommand : IconCommand
    {
        protected CheckedKeywordCommand(MELMEREN.SourceCode.UserData.XmlLoaderInfo info)
            : base(info)
        {
        }

        #region Public Members

        public CheckedKeywordCommand()
        {
        }

        public override bool IsCommandSupported(Template template)
        {
            if (template == null) { throw new System.ArgumentNullException("template"); }

            return template.IsProgrammingCategory;
        }

        #endregion
    }
}
