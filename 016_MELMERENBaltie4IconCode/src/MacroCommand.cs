/*
 * Abstract IconCommand base that declares only a parameterless constructor and an XmlLoaderInfo
 * constructor, with no behaviour of its own.
 */
namespace MELMEREN.Baltie4.IconCode
{
    [System.Serializable()]
    public abstract class MacroCommand : IconCommand
    {
        protected MacroCommand()
        {
        }

        protected MacroCommand(MELMEREN.SourceCode.UserData.XmlLoaderInfo info)
            : base(info)
        {
        }
    }
}
