using System;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// The position of the mouse pointer in the animation panel.
	/// </summary>
	[Serializable]
	public class MousePositionCommand : MacroCommand
	{
		protected MousePositionCommand(XmlLoaderInfo info) : base(info)
		{
		}

		public MousePositionCommand()
		{
		}

		/// <summary>
		/// Offered in the programming templates of the 2D and 3D categories, which have an
	/// animation panel.
		/// </summary>
		public override bool IsCommandSupported(Template template)
		{
			if (template == null)
				throw new ArgumentNullException("template");
			return template.IsProgrammingCategory && (template.Category == Template.TwoDCategory || template.Category == Template.ThreeDCategory);
		}
	}
}
