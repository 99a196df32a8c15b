/*
 * Opening HEAD tag command. It names HeadClosingTagCommand as its partner and keeps the inherited
 * id and style attribute list unchanged.
 */
using System;
using MELMEREN.Baltie4.IconCode.Xml;

namespace MELMEREN.Baltie4.IconCode
{
	namespace Xml
	{
		public class HeadOpeningTagCommand : AbstractOpeningXmlTagCommand
		{
			#region Constructors

			protected HeadOpeningTagCommand(
				MELMEREN.SourceCode.UserData.XmlLoaderInfo info) : base(info)
			{
			}

			public HeadOpeningTagCommand()
			{ }

			#endregion

			public override Type ClosingTagCommandType
			{
				get { return typeof(HeadClosingTagCommand); }
			}

			public override string TagName
			{
				get { return "HEAD"; }
			}
		}
	}
}
