/*
 * An icon command with no state of its own; its dynamic help resolves to the character's generated
 * variable name followed by ".Conjure", or to nothing when no character is set.
 */
using System;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
	[Serializable]
	public class BaltieConjureCommand : BaltieModelCommand
	{
		public override HelpResolverStrategy[] DynamicHelp
		{
			get 
			{
				if (Character == null) 
					return null;
				return new HelpResolverStrategy[] { new HelpResolverStrategyStaticMethod(Character.GenerateVariableName() + ".Conjure") };
			}
		}

		protected BaltieConjureCommand(XmlLoaderInfo info)
			: base(info)
		{
		}


		public BaltieConjureCommand()
		{
		}
		
		public BaltieConjureCommand(string modelName)
			: base(modelName)
		{
		}
	}
}
