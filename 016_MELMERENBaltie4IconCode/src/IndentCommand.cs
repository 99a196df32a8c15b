/*
 * A whitespace command for indentation that adds nothing to its base beyond the two constructors.
 */
using System;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
	[Serializable]
	public class IndentCommand : WhitespaceCommand
	{
		protected IndentCommand(XmlLoaderInfo info)
			: base(info)
		{
		}

		#region Constructors
		public IndentCommand()
		{
		}
		#endregion
	}
}
