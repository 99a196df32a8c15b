/*
 * Opening FONT tag command. It names FontClosingTagCommand as its partner and offers color, face
 * and size ahead of id and style.
 */
using System;
using System.Drawing;
using MELMEREN.Baltie4.IconCode.Xml;

namespace MELMEREN.Baltie4.IconCode
{
	namespace Xml
	{
		public class FontOpeningTagCommand : AbstractOpeningXmlTagCommand
		{
			#region Constructors

			protected FontOpeningTagCommand(
				MELMEREN.SourceCode.UserData.XmlLoaderInfo info) : base(info)
			{
			}

			public FontOpeningTagCommand()
			{ }

			#endregion

			public override Type ClosingTagCommandType
			{
				get { return typeof(FontClosingTagCommand); }
			}

			public override string TagName
			{
				get { return "FONT"; }
			}

			public override XmlAttributeInfo[] SupportedAttributes
			{
				get
				{
					// Defaults are strings even for typed entries, such as "3" for the Int32 size
					// and "Arial" for the Font face.
					return new XmlAttributeInfo[]
					{
						new XmlAttributeInfo("color", "black", typeof(Color)),
						new XmlAttributeInfo("face", "Arial", typeof(Font)),
						new XmlAttributeInfo("size", "3", typeof(Int32)),
						new XmlAttributeInfo("id"),
						new XmlAttributeInfo("style")
					};
				}
			}
		}
	}
}
