/*
 * Defines a character command that is offered only in "3D" templates whose project template
 * supports characters. It carries an Extended flag, serialized as the isExtended attribute, which
 * Clone copies by value. Its dynamic help points at the GoDown member of the selected character's
 * generated variable.
 */
using System;
using MELMEREN.Localization;
using MELMEREN.SourceCode.UserData;
using MELMEREN.CSharpParser;
using MELMEREN.CodeCompletion;
using MELMEREN.XUtility;

namespace MELMEREN.Baltie4.IconCode
{
	[Serializable]
	[XMLAttribute("isExtended", "Extended", Default = false)]
	public class BaltieDownCommand : CharacterCommand, IExtendableCommand
	{
		protected BooleanValue isExtended;

		protected BaltieDownCommand(XmlLoaderInfo info) : base(info) { }

		#region Properties

		/// <summary>
		/// With no character selected there is no help. Otherwise a single entry is built from the
		/// local variable name, for example "this.b1.GoDown".
		/// </summary>
		public override HelpResolverStrategy[] DynamicHelp
		{
			get
			{
				if (Character == null)
					return null;
				HelpResolverStrategy[]	helpResolverStrategyStaticMethods = new HelpResolverStrategy[1];
				helpResolverStrategyStaticMethods[0] = new HelpResolverStrategyStaticMethod(Character.GenerateVariableName() + ".GoDown");
				return helpResolverStrategyStaticMethods;
			}
		}

		#endregion Properties

		#region IExtendableCommand Members

		public BooleanValue IsExtended
		{
			get
			{
				return isExtended;
			}
		}

		#endregion

		#region Methods

		public override bool IsCommandSupported(Template template)
		{
			if (template == null)
				throw new ArgumentNullException("template");
			// The category must equal "3D" exactly (case-sensitive), and a missing project
			// template makes the command unsupported rather than throwing.
			return template.Category == "3D" && template.ProjectTemplate != null && template.ProjectTemplate.SupportsCharacters;
		}

		public BaltieDownCommand()
		{
			isExtended = new BooleanValue(this, false);
		}

		/// <summary>
		/// After the base clone, the flag's value is written into the clone's own BooleanValue, so
		/// the two commands do not share one flag.
		/// </summary>
		public override IconCommand Clone()
		{
			BaltieDownCommand command = (BaltieDownCommand)base.Clone();

			command.isExtended.Value = isExtended.Value;
			return command;
		}

		#endregion Methods
	}
}
