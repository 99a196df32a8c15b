/*
 * Opening BLOCKQUOTE tag command. It names BlockquoteClosingTagCommand as its partner and keeps
 * the inherited id and style attribute list unchanged.
 */
using System;

namespace MELMEREN.Baltie4.IconCode
{
	namespace Xml
	{
		public class BlockquoteOpeningTagCommand : AbstractOpeningXmlTagCommand
		{
			#region Constructors

			protected BlockquoteOpeningTagCommand(
				MELMEREN.SourceCode.UserData.XmlLoaderInfo info) : base(info)
			{
			}

			public BlockquoteOpeningTagCommand()
			{ }

			#endregion

			public override Type ClosingTagCommandType
			{
				get { return typeof(BlockquoteClosingTagCommand); }
			}

			public override string TagName
			{
				get { return "BLOCKQUOTE"; }
			}
		}
	}
}
