using System;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// Writes a text into the 3D space. With the Extended flag (persisted under the
	/// "isExtended" attribute, default false) the text and its place are given in brackets.
	/// </summary>
	[Serializable]
	[XMLAttribute("isExtended", "Extended", Default = false)]
	public class RENSANIAWrite3DCommand : MacroCommand, IExtendableCommand
	{
		protected BooleanValue isExtended;

		protected RENSANIAWrite3DCommand(XmlLoaderInfo info) : base(info) { }

		public RENSANIAWrite3DCommand()
		{
			isExtended = new BooleanValue(this, false);
		}

		public BooleanValue IsExtended
		{
			get { return isExtended; }
		}

		/// <summary>
		/// The clone gets its own BooleanValue from the constructor; only the value is copied.
		/// </summary>
		public override IconCommand Clone()
		{
			RENSANIAWrite3DCommand command = (RENSANIAWrite3DCommand)base.Clone();
			command.isExtended.Value = isExtended.Value;
			return command;
		}

		/// <summary>
		/// Offered only in the programming templates of the 3D category.
		/// </summary>
		public override bool IsCommandSupported(Template template)
		{
			if (template == null)
				throw new ArgumentNullException("template");
			return template.IsProgrammingCategory && template.Category == Template.ThreeDCategory;
		}
	}
}
