/*
 * A character command offered only in 3D templates whose project template supports characters. It
 * carries an extended flag persisted as the "Extended" attribute with default false, and a clone
 * copies that flag. Dynamic help points at GoUp on the character's generated variable name, or at
 * nothing when no character is set.
 */
using System;


using MELMEREN.SourceCode;
using MELMEREN.SourceCode.UserData;
using MELMEREN.SourceCode.ReflectedData;
using BooleanValue = MELMEREN.SourceCode.UserData.BooleanValue;

using MELMEREN.Localization;
using MELMEREN.CodeCompletion;

namespace MELMEREN.Baltie4.IconCode {
	[Serializable]
	[XMLAttribute("isExtended", "Extended", Default=false)]
	public class BaltieUpCommand : CharacterCommand, IExtendableCommand {
		protected BooleanValue isExtended;

		protected BaltieUpCommand(XmlLoaderInfo info) : base(info) {
		}
		public override HelpResolverStrategy[] DynamicHelp { get {
			if(Character==null) return null;
				else return new HelpResolverStrategy[] {
							new HelpResolverStrategyStaticMethod(Character.GenerateVariableName() + ".GoUp")
					   };
		} }
		
		public override IconCommand Clone() {
			BaltieUpCommand command = (BaltieUpCommand) base.Clone();
			command.isExtended.Value = isExtended.Value;
			return command;
		}
		public override bool IsCommandSupported(Template template) {
			if(template==null) throw new ArgumentNullException("template");
			
			// All three tests must pass; a null ProjectTemplate yields false instead of throwing.
			return template.Category == Template.ThreeDCategory && template.ProjectTemplate!=null && template.ProjectTemplate.SupportsCharacters;
		}

		/// <summary>
		/// Gets whether the command is extended.
		/// </summary>
		/// <value>The value.</value>
		public BooleanValue IsExtended {
			get { return isExtended; }
		}

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		public BaltieUpCommand() : base() {
			// Only the parameterless constructor creates the flag; the XML-loading constructor
			// leaves it to the base.
			isExtended		= new BooleanValue(this, false);
		}
	}
}
