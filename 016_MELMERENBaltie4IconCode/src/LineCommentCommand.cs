using System;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// Comment to the end of the line: the tokenizer skips this icon and every icon after it up
	/// to the next end of line.
	/// </summary>
	[Serializable]
	public class LineCommentCommand : IconCommand
	{
		protected LineCommentCommand(XmlLoaderInfo info) : base(info)
		{
		}

		public LineCommentCommand()
		{
		}

		/// <summary>
		/// Every template has comments.
		/// </summary>
		public override bool IsCommandSupported(Template template)
		{
			if (template == null)
				throw new ArgumentNullException("template");
			return true;
		}
	}
}
