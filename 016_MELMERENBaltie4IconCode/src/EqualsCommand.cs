/*
 * An icon command with no state of its own that every non-null template supports; a null template
 * throws ArgumentNullException.
 */
using System;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
	[Serializable]
	public class EqualsCommand : IconCommand
	{
		protected EqualsCommand(XmlLoaderInfo info)
			: base(info)
		{
		}

		public EqualsCommand()
		{
		}


		public override bool IsCommandSupported(Template template)
		{ 
			if (template == null)
				throw new ArgumentNullException("template");

			return true;
		}
	}
}
