/*
 * Icon command for showing a character; beyond what CharacterCommand provides, it carries only an
 * extended flag.
 */
using System;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
    [Serializable]
    [XMLAttributeAttribute("isExtended", "Extended", Default = false)]
    public class BaltieShowCommand : CharacterCommand, IExtendableCommand
	{
		protected BooleanValue isExtended;

		protected BaltieShowCommand(XmlLoaderInfo info) : base(info)
		{

		}

        public BaltieShowCommand()
		{
            isExtended = new BooleanValue(this, false);
        }

        /// <summary>
        /// Copies the extended flag onto the clone made by the base class, since that flag is the
        /// only state this type adds.
        /// </summary>
        public override IconCommand Clone()
		{
			BaltieShowCommand showCommand = (BaltieShowCommand) base.Clone();
			showCommand.isExtended.Value = this.isExtended.Value;
			return showCommand;
		}
        
		/// <summary>
		/// Returns null when there is no character, because help is built from the character's
		/// variable name; for a variable name v the entries are the method v.Show and the property
		/// v.Visible.
		/// </summary>
		public override HelpResolverStrategy[] DynamicHelp
		{
			get
			{
				if (Character == null)
				{
					return null;
				}
				HelpResolverStrategy[] strategyStaticMethod = new HelpResolverStrategy[2];
				strategyStaticMethod[0] = new HelpResolverStrategyStaticMethod(Character.GenerateVariableName() + ".Show");
				strategyStaticMethod[1] = new HelpResolverStrategyStaticProperty(Character.GenerateVariableName() + ".Visible");

                return strategyStaticMethod;
			}
		}
        
		public BooleanValue IsExtended
        {
            get { return isExtended; }
        }
	}
}
