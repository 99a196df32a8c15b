/*
 * Opening BODY tag command. It names BodyClosingTagCommand as its partner and offers page color,
 * background and style attributes in place of the inherited list.
 */
using System;
using System.Drawing;
using MELMEREN.Baltie4.IconCode.Xml;

namespace MELMEREN.Baltie4.IconCode
{
	namespace Xml
	{
		public class BodyOpeningTagCommand : AbstractOpeningXmlTagCommand
		{
			#region Constructors

			protected BodyOpeningTagCommand(
				MELMEREN.SourceCode.UserData.XmlLoaderInfo info) : base(info)
			{
			}

			public BodyOpeningTagCommand()
			{ }

			#endregion

			public override Type ClosingTagCommandType
			{
				get { return typeof(BodyClosingTagCommand); }
			}

			public override string TagName
			{
				get { return "BODY"; }
			}

			public override XmlAttributeInfo[] SupportedAttributes
			{
				get
				{
					// Color-typed entries take color names such as "white" or "blue" as string
					// defaults. The background entry has neither a default nor a type. The
					// inherited id entry is not repeated here.
					return new XmlAttributeInfo[]
						{
							new XmlAttributeInfo("bgcolor", "white", typeof(Color)),
							new XmlAttributeInfo("text", "black", typeof(Color)),
							new XmlAttributeInfo("background"),
							new XmlAttributeInfo("link", "blue", typeof(Color)),
							new XmlAttributeInfo("alink", "blue", typeof(Color)),
							new XmlAttributeInfo("vlink", "blue", typeof(Color)),
							new XmlAttributeInfo("style"),
						};
				}
			}
		}
	}
}
