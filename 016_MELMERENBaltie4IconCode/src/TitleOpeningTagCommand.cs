/*
 * Opening TITLE tag command. It names TitleClosingTagCommand as its partner and keeps the
 * inherited id and style attributes.
 */
using System;

namespace MELMEREN.Baltie4.IconCode
{
	namespace Xml
	{
		public class TitleOpeningTagCommand : AbstractOpeningXmlTagCommand
		{
			#region Constructors

			protected TitleOpeningTagCommand(
				MELMEREN.SourceCode.UserData.XmlLoaderInfo info) : base(info)
			{
			}

			public TitleOpeningTagCommand()
			{ }

			#endregion

			public override Type ClosingTagCommandType
			{
				get { return typeof(TitleClosingTagCommand); }
			}

			public override string TagName
			{
				get { return "TITLE"; }
			}
		}
	}
}
