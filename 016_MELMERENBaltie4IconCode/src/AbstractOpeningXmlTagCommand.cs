/*
 * Base for opening tag commands. Each reports Start direction and names its closing partner type,
 * which CreateClosingTagCommand instantiates. Each offers id and style as default attributes and
 * carries an isExtended flag that Clone copies over.
 */
using System;
using MELMEREN.Localization;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
	namespace Xml
	{
		[Serializable]
		[XMLAttribute("isExtended", "Extended", Default = false)]
		public abstract class AbstractOpeningXmlTagCommand : AbstractXmlTagCommand,
			IExtendableCommand
		{
			#region Constructors

			protected AbstractOpeningXmlTagCommand(
				MELMEREN.SourceCode.UserData.XmlLoaderInfo info) : base(info)
			{
			}

			public AbstractOpeningXmlTagCommand()
			{
				// The flag starts false, which matches the Default given in the XMLAttribute on
				// the class.
				this.isExtended = new BooleanValue(this, false);
			}

			#endregion
			
			public override IconCommand Clone()
			{
				AbstractOpeningXmlTagCommand result =
					(AbstractOpeningXmlTagCommand)base.Clone();
				result.isExtended.Value = this.isExtended.Value;
				return result;
			}
			
			public AbstractClosingXmlTagCommand CreateClosingTagCommand()
			{
				Type closingType = this.ClosingTagCommandType;
				if (closingType == null)
					return null;
				// Activator.CreateInstance needs a public parameterless constructor, and every
				// closing tag class here declares one. A null partner type yields null instead.
				return (AbstractClosingXmlTagCommand)Activator.CreateInstance(closingType);
			}

			public virtual XmlAttributeInfo[] SupportedAttributes
			{
				get
				{
					return new XmlAttributeInfo[]
					{
						new XmlAttributeInfo("id"),
						new XmlAttributeInfo("style")
					};
				}
			}

			public abstract Type ClosingTagCommandType { get; }

			public override IconDirection TagDirection
			{
				get { return IconDirection.Start; }
			}

			protected BooleanValue isExtended;
			public BooleanValue IsExtended
			{
				get { return isExtended; }
			}
		}
	}
}
