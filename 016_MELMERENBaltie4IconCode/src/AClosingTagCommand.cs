/*
 * Closing half of the A tag pair. It is an End-direction command whose TagName matches the one
 * AOpeningTagCommand returns.
 */
namespace MELMEREN.Baltie4.IconCode
{
	namespace Xml
	{
		public class AClosingTagCommand : AbstractClosingXmlTagCommand
		{
			#region Constructors

			protected AClosingTagCommand(
				MELMEREN.SourceCode.UserData.XmlLoaderInfo info) : base(info)
			{
			}

			public AClosingTagCommand()
			{ }

			#endregion

			public override string TagName
			{
				get { return "A"; }
			}
		}
	}
}
