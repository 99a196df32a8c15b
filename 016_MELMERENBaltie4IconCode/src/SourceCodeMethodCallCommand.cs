/*
 * Icon command that calls a method of the enclosing class by name and carries an optional user
 * image string. FindMethod walks from the icon code to its method and then to that method's class,
 * and returns the first IconMethod there with the same name. The name also drives matching, the
 * tooltip and the help.
 */
using System;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.UserData;
using MELMEREN.Localization;

namespace MELMEREN.Baltie4.IconCode
{
	[Serializable]
	[XMLAttributeAttribute("name", "Name")]
	public class SourceCodeMethodCallCommand : IconCommand, IHasUserImage
	{
		private StringValue name;

		private StringValue userImage;

		/// <summary>
		/// Returns null when there is no icon code, when its parent is not an IMethod, when that
		/// method's parent is not an IClass, or when no member matches. The name test is
		/// case-sensitive under the current UI culture.
		/// </summary>
		public IconMethod FindMethod()
		{
            if (IconCode == null)
            {
                return null;
            }
            IMethod method = IconCode.Parent as IMethod;
            if (method != null)
            {
                IClass owner = method.Parent as IClass;
                if (owner != null)
                {
                    foreach (ITypeMember member in owner.Members)
                    {
                        IconMethod iconMethod = member as IconMethod;
                        if (iconMethod != null && string.Compare(iconMethod.Name.Value, Name.Value, false, LocalizationManager.CurrentUICulture) == 0)
                        {
                            return iconMethod;
                        }
                    }
                }
            }
			return null;
		}
		
		/// <summary>
		/// Accepted in every template; only a null template throws.
		/// </summary>
		public override bool IsCommandSupported(Template template)
		{
			if (template == null)
			{
				throw new ArgumentNullException("template");
			}
            return true;
        }

        public override IconCommand Clone()
		{
			SourceCodeMethodCallCommand sourceCodeMethodCallCommand = (SourceCodeMethodCallCommand)base.Clone();
			sourceCodeMethodCallCommand.name.Value = name.Value;
			sourceCodeMethodCallCommand.userImage.Value = userImage.Value;
			return sourceCodeMethodCallCommand;
		}

		public override bool Matchs(IconCommand iconCommand, IconCommandMatchSettings settings)
		{
			if (!base.Matchs(iconCommand, settings))
			{
				return false;
			}
			if (settings.MatchIconTypeOnly)
			{
				return true;
			}
			return string.Compare(name.Value, ((SourceCodeMethodCallCommand) iconCommand).name.Value, !settings.MatchCase) == 0;
		}
		
		/// <summary>
		/// Creates only the user image here and marks it as generated; the name is not created
		/// here, and it is the field listed for the Name XML attribute.
		/// </summary>
		protected SourceCodeMethodCallCommand(XmlLoaderInfo info) : base(info)
		{
            userImage = new StringValue(this, string.Empty);
            userImage.SetFlag(DataObject.IsGeneratedFlagObject, true);
        }

        public StringValue UserImage
        {
            get { return userImage; }
        }

        public SourceCodeMethodCallCommand() : this(string.Empty)
		{
		}

        /// <summary>
        /// Every constructor marks the user image with IsGeneratedFlagObject.
        /// </summary>
        public SourceCodeMethodCallCommand(string text, string userimage)
        {
            this.name = new StringValue(this, text);
            this.userImage = new StringValue(this, userimage);
            userImage.SetFlag(DataObject.IsGeneratedFlagObject, true);
        }

		public SourceCodeMethodCallCommand(string text)
		{
            name = new StringValue(this, text);
            userImage = new StringValue(this, string.Empty);
            userImage.SetFlag(DataObject.IsGeneratedFlagObject, true);
        }
        
        public override HelpResolverStrategy[] DynamicHelp
		{
			get
			{
                HelpResolverStrategy[] helpResolverStrategy = new HelpResolverStrategy[1];
                // The name is converted to a string with an explicit cast on the StringValue.
                helpResolverStrategy[0] = new HelpResolverStrategyMethod((string)Name);
                return helpResolverStrategy;
            }
		}

		public override string ToolTip
		{
			get
			{
				if (base.DesignMode)
				{
					return base.ToolTip;
				}
				// Outside design mode the name is made tooltip-safe, then bold, and placed into
				// the ToolTip.Editable string.
				return LocalizationManager.GetString(ToolTipBaseKey + ".ToolTip.Editable", new object[] { MakeBoldTooltip(MakeToolTipSafeString(Name.Value)) });
			}
		}

		public StringValue Name
		{
			get { return name; }
        }

        /// <summary>
        /// Passes a name change on as a change of this command.
        /// </summary>
        private void name_ValueChanged(object sender, ChangeEventArgs e)
        {
            OnChanged(e);
        }
    }
}
