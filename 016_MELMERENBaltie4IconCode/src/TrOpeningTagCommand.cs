/*
 * Opening TR tag command. It names TrClosingTagCommand as its partner and offers row alignment,
 * color and background attributes.
 */
using System;
using System.Drawing;

namespace MELMEREN.Baltie4.IconCode
{
	namespace Xml
	{
		public class TrOpeningTagCommand : AbstractOpeningXmlTagCommand
		{
			#region Constructors

			protected TrOpeningTagCommand(MELMEREN.SourceCode.UserData.XmlLoaderInfo info) : base(info)
			{
			}

			public TrOpeningTagCommand()
			{ }

			#endregion

			public override Type ClosingTagCommandType
			{
				get { return typeof(TrClosingTagCommand); }
			}

			public override string TagName
			{
				get { return "TR"; }
			}

			public override XmlAttributeInfo[] SupportedAttributes
			{
				get
				{
					// Bgcolor and bordercolor are Color-typed, with "white" and "black" as their
					// defaults. Background takes a plain string with no default.
					return new XmlAttributeInfo[]
					{
						new XmlAttributeInfo("align", "center"),
						new XmlAttributeInfo("valign", "middle"),
						new XmlAttributeInfo("bgcolor", "white", typeof(Color)),
						new XmlAttributeInfo("bordercolor", "black", typeof(Color)),
						new XmlAttributeInfo("background"),
						new XmlAttributeInfo("id"),
						new XmlAttributeInfo("style")
					};
				}
			}
		}
	}
}
