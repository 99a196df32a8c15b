/*
 * Base for closing tag commands. It fixes TagDirection to End, which AbstractXmlTagCommand reports
 * as the IParenthesisCommand direction.
 */
using MELMEREN.Localization;

namespace MELMEREN.Baltie4.IconCode
{
	namespace Xml
	{
		public abstract class AbstractClosingXmlTagCommand : AbstractXmlTagCommand
		{
			#region Constructors

			protected AbstractClosingXmlTagCommand(
				MELMEREN.SourceCode.UserData.XmlLoaderInfo info) : base(info)
			{
			}

			public AbstractClosingXmlTagCommand()
			{ }

			#endregion
			
			public override IconDirection TagDirection
			{
				get { return IconDirection.End; }
			}
		}
	}
}
