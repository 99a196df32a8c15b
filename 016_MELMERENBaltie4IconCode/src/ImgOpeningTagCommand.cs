/*
 * Opening IMG tag command. It names ImgClosingTagCommand as its partner and offers image
 * placement, size and spacing attributes ahead of id and style.
 */
using System;

namespace MELMEREN.Baltie4.IconCode
{
	namespace Xml
	{
		public class ImgOpeningTagCommand : AbstractOpeningXmlTagCommand
		{
			#region Constructors

			protected ImgOpeningTagCommand(
				MELMEREN.SourceCode.UserData.XmlLoaderInfo info) : base(info)
			{
			}

			public override Type ClosingTagCommandType
			{
				get { return typeof(ImgClosingTagCommand); }
			}

			public ImgOpeningTagCommand()
			{ }

			#endregion

			public override string TagName
			{
				get { return "IMG"; }
			}

			public override XmlAttributeInfo[] SupportedAttributes
			{
				get
				{
					// Width and height default to the untyped string "100%". Border, hspace and
					// vspace are Int32 entries with the default "1". Alt and src have no default.
					return new XmlAttributeInfo[]
						{
							new XmlAttributeInfo("align", "center"),
							new XmlAttributeInfo("alt"),
							new XmlAttributeInfo("src"),
							new XmlAttributeInfo("width", "100%"),
							new XmlAttributeInfo("height", "100%"),
							new XmlAttributeInfo("border", "1", typeof(Int32)),
							new XmlAttributeInfo("hspace", "1", typeof(Int32)),
							new XmlAttributeInfo("vspace", "1", typeof(Int32)),
							new XmlAttributeInfo("id"),
							new XmlAttributeInfo("style")
						};
				}
			}
		}
	}
}
