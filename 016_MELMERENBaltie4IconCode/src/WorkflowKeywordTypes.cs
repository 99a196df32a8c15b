/*
 * Defines the foreach and comma keyword icons, which differ only in which templates accept them.
 * Both throw ArgumentNullException for a null template.
 */
namespace MELMEREN.Baltie4.IconCode
{
    [System.Serializable()]
    public class ForeachKeywordCommand : IconCommand
    {
        protected ForeachKeywordCommand(MELMEREN.SourceCode.UserData.XmlLoaderInfo info)
            : base(info)
        {
        }

        #region Public Members

        public ForeachKeywordCommand()
        {
        }

        /// <summary>
        /// Accepted only for the exact categories 2D, Console, Windows and 3D. Any other category
        /// string returns false.
        /// </summary>
        public override bool IsCommandSupported(Template template)
        {
            if (template == null) { throw new System.ArgumentNullException("template"); }

            return (template.Category == "2D" || template.Category == "Console" || template.Category == "Windows" ||
                    template.Category == "3D");
        }

        #endregion

    }

    [System.Serializable()]
    public class CommaCommand : IconCommand
    {
        protected CommaCommand(MELMEREN.SourceCode.UserData.XmlLoaderInfo info)
            : base(info)
        {
        }

        #region Public Members

        public CommaCommand()
        {
        }

        /// <summary>
        /// The comma is accepted by every template, but a null template still throws
        /// ArgumentNullException.
        /// </summary>
        public override bool IsCommandSupported(Template template)
        {
            if (template == null) { throw new System.ArgumentNullException("template"); }

            return true;
        }

        #endregion
    }
}
