/*
 * Opening B tag command. It names BoldClosingTagCommand as its partner and keeps the inherited id
 * and style attributes.
 */
using System;

namespace MELMEREN.Baltie4.IconCode
{
	namespace Xml
	{
		public class BoldOpeningTagCommand : AbstractOpeningXmlTagCommand
		{
			#region Constructors

			protected BoldOpeningTagCommand(
				MELMEREN.SourceCode.UserData.XmlLoaderInfo info) : base(info)
			{
			}

			public BoldOpeningTagCommand()
			{ }

			#endregion

			public override Type ClosingTagCommandType
			{
				get { return typeof(BoldClosingTagCommand); }
			}

			public override string TagName
			{
				get { return "B"; }
			}
		}
	}
}
