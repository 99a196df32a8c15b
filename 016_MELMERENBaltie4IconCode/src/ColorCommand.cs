/*
 * Color-valued icon commands. An abstract base keeps a ColorValue and two flags: the extended flag
 * and a plain bool named BaltieColor. Three subclasses differ only in which templates accept them
 * and which drawing type their help points to: Color for every template, Pen and SolidBrush only
 * in programming templates. Matching, cloning and undo all compare or copy both the color and the
 * bool. ColorChangedCommand lets the command manager set and restore both together, and ColorValue
 * raises a change event only when the color actually changes.
 */
using System;
using System.Drawing;
using MELMEREN.Baltie4;
using MELMEREN.Baltie4.IconCode;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.UserData;
using MELMEREN.Localization;
using MELMEREN.IDE;
using MELMEREN.XUtility;
using MELMEREN.Windows.Forms;

namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// The "Color" XML attribute defaults to black, while the parameterless constructors of the
	/// subclasses start with white.
	/// </summary>
	[Serializable]
	[XMLAttribute("color", "Color",
		Default = "Black", DefaultType = typeof(Color))]
	[XMLAttribute("isExtended", "Extended", Default = false)]
	public abstract class AbstractColorCommand : IconCommand, IExtendableCommand
	{
		protected BooleanValue isExtended;
		protected ColorValue color;
		public bool BaltieColor 
		{
			get
			{
				return baltieColor;
			}
			set
			{
				baltieColor = value;
			}
		}
		/// <summary>
		/// Starts as true. Unlike the color and the extended flag, it is a plain field rather than
		/// a value object, and it is not among the class's XML attributes.
		/// </summary>
		private bool baltieColor = true;

		#region Constructors
		protected AbstractColorCommand(XmlLoaderInfo info)
			: base(info)
		{
		}

		/// <summary>
		/// The public constructor creates both value objects; the XML-loading constructor creates
		/// neither.
		/// </summary>
		public AbstractColorCommand(Color color)
		{
			this.color = new ColorValue(this, color);
			this.isExtended = new BooleanValue(this, false);
		}
		#endregion

		#region Properties
		public BooleanValue IsExtended
		{
			get { return isExtended; }
		}

		public override bool Matchs(IconCommand iconCommand, IconCommandMatchSettings settings)
		{
			// A false base match ends here, so the cast below only runs for commands the base
			// accepted. When only the icon type matters, the color and the bool are skipped.
			if (!base.Matchs(iconCommand, settings))
				return false;

			if (settings.MatchIconTypeOnly)
				return true;

			AbstractColorCommand cmd = (AbstractColorCommand) iconCommand;

			// Color equality also compares names, so a named color and the same ARGB value given
			// numerically do not match.
			return color.Value == cmd.Color.Value &&
				baltieColor ==  cmd.BaltieColor;
		}
		#endregion

		#region Flow control
		public override IconCommand Clone()
		{
			AbstractColorCommand newCmd = (AbstractColorCommand) base.Clone();

			// Values are copied into the clone's own value objects rather than handing over these
			// objects.
			newCmd.color.Value = color.Value;
			newCmd.IsExtended.Value = isExtended.Value;
			newCmd.baltieColor = baltieColor;

			return newCmd;
		}
		#endregion

		public ColorValue Color
		{
			get
			{
				return color;
			}
			set
			{
				// A null assignment is ignored and raises no change event. A non-null one replaces
				// the value object and always raises OnChanged, even if the color is the same.
				if (value != null)
				{
					color = value;
					OnChanged(new ChangeEventArgs(this));
				}
			}
		}

		public string ColorName
		{
			get
			{
				// Prefers a registered color-name service. Without one it falls back to
				// Color.Name, which for an unnamed color gives its hex ARGB text.
				IColorNameService service = (IColorNameService) XServiceManager.Services[typeof(IColorNameService)];
				if (service != null)
					return service.GetColorName(color.Value);
				return color.Value.Name;
			}
		}


		#region Inner classes
		/// <summary>
		/// A command that changes the pen color.
		/// </summary>
		/// <seealso cref="Command"/>
		public class ColorChangedCommand : CommandManager.Command
		{
			AbstractColorCommand cmd;
			ColorValue oldColor, newColor;
			private bool oldBaltieColor;
			private bool newBaltieColor;

			public ColorChangedCommand(CommandManager manager, AbstractColorCommand cmd, 
				ColorValue oldColor, ColorValue newColor, bool oldBaltieColor, 
				bool newBaltieColor)
				: base(manager)
			{
				// All three references are required so that Perform and Reverse never assign a
				// null color, which the Color setter would ignore.
				if (cmd == null)
				{
					throw new ArgumentNullException("cmd");
				}

				if (newColor == null)
				{
					throw new ArgumentNullException("newColor");
				}

				if (oldColor == null)
				{
					throw new ArgumentNullException("oldColor");
				}

				this.cmd = cmd;
				this.oldColor = oldColor;
				this.newColor = newColor;
				this.oldBaltieColor = oldBaltieColor;
				this.newBaltieColor = newBaltieColor;
			}

			/// <summary>
			/// The name of the command.
			/// </summary>
			public override string Name
			{
				get { return ""; }
			}

			/// <summary>
			/// Perform applies the new color and flag, and Reverse restores the old pair. The color
			/// goes through the Color setter and raises its change event, while the bool is set
			/// without one.
			/// </summary>
			protected internal override void Perform()
			{
				cmd.Color = newColor;
				cmd.BaltieColor = newBaltieColor;
			}

			protected internal override void Reverse()
			{
				cmd.Color = oldColor;
				cmd.BaltieColor = oldBaltieColor;
			}
		}
		#endregion

	} // end class AbstractColorCommand
	//-----------------------------------------------------------------------
	/// <summary>
	/// Represents a color.
	/// </summary>
	/// <seealso cref="BooleanIconCommand"/>
	[Serializable]
	public class ColorCommand : AbstractColorCommand, IExtendableCommand
	{
		protected ColorCommand(XmlLoaderInfo info)
			: base(info)
		{
		}

		#region Constructors
		public ColorCommand()
			: this(System.Drawing.Color.White)
		{
		}

		public ColorCommand(Color color)
			: base(color)
		{
		}

		public override string ToolTip
		{
			get
			{
				// In design mode or when extended, the base tooltip is used. Otherwise the
				// editable tooltip key is filled with the color's display name.
				if (DesignMode || IsExtended.Value)
					return base.ToolTip;

				return LocalizationManager.GetString(ToolTipBaseKey + ".ToolTip.Editable",
					MakeToolTipSafeString(ColorName));
			}
		}
		#endregion

		#region IIconCommand Members

		public override HelpResolverStrategy[] DynamicHelp
		{
			get
			{
				return new HelpResolverStrategy[] 
						{ 
							new HelpResolverStrategyStaticMethod("System.Drawing.Color.FromArgb"),
						};
			}
		}

		public override bool IsCommandSupported(Template template)
		{
			if (template == null)
			{
				throw new ArgumentNullException("template");
			}

			// Every non-null template supports a plain color.
			return true;
		}
		#endregion
	}

	//-----------------------------------------------------------------------
	/// <summary>
	/// Represents a pen.
	/// </summary>
	/// <seealso cref="BooleanIconCommand"/>
	public class PenCommand : AbstractColorCommand, IExtendableCommand
	{
		protected PenCommand(XmlLoaderInfo info)
			: base(info)
		{
		}

		#region Constructors
		public PenCommand()
			: this(System.Drawing.Color.White)
		{
		}

		public PenCommand(Color color)
			: base(color)
		{
		}
		#endregion

		#region IIconCommand Members
		public override bool IsCommandSupported(Template template)
		{
			if (template == null)
			{
				throw new ArgumentNullException("template");
			}

			// Pens are offered only in programming templates.
			return template.IsProgrammingCategory;
		}

		public override string ToolTip
		{
			get
			{
				if (DesignMode || IsExtended.Value)
					return base.ToolTip;

				return LocalizationManager.GetString(ToolTipBaseKey + ".ToolTip.Editable",
					MakeToolTipSafeString(ColorName));
			}
		}

		public override HelpResolverStrategy[] DynamicHelp
		{
			get
			{
				return new HelpResolverStrategy[] 
						{ 
							new HelpResolverStrategyStaticMethod("System.Drawing.Pen"),
						};
			}
		}
		#endregion
	}

	//-----------------------------------------------------------------------
	/// <summary>
	/// Represents a SolidBrush color.
	/// </summary>
	/// <seealso cref="BooleanIconCommand"/>
	public class SolidBrushCommand : AbstractColorCommand, IExtendableCommand
	{
		protected SolidBrushCommand(XmlLoaderInfo info)
			: base(info)
		{
		}

		#region Constructors
		public SolidBrushCommand()
			: this(System.Drawing.Color.White)
		{
		}

		public SolidBrushCommand(Color color)
			: base(color)
		{
		}
		#endregion

		public override string ToolTip
		{
			get
			{
				if (DesignMode || IsExtended.Value)
					return base.ToolTip;

				return LocalizationManager.GetString(ToolTipBaseKey + ".ToolTip.Editable",
					MakeToolTipSafeString(ColorName));
			}
		}

		#region IIconCommand Members

		public override bool IsCommandSupported(Template template)
		{
			if (template == null)
			{
				throw new ArgumentNullException("template");
			}

			return template.IsProgrammingCategory;
		}

		public override HelpResolverStrategy[] DynamicHelp
		{
			get
			{
				return new HelpResolverStrategy[] 
						{ 
							new HelpResolverStrategyStaticMethod("System.Drawing.SolidBrush"),
						};
			}
		}
		#endregion
	}
	
	//-----------------------------------------------------------------------
	#region
	/// <summary>
	/// Represents the value of a color argument in an icon command.
	/// </summary>
	/// <seealso cref="GeneralValue"/>
	public class ColorValue : GeneralValue
	{
		protected Color val;

		protected ColorValue(XmlLoaderInfo info)
			: base(info)
		{
		}

		public ColorValue(DataObject owner)
			: this(owner, Color.Black)
		{
		}

		public ColorValue(DataObject owner, Color color)
			: base(owner)
		{
			this.val = color;
		}

		public override object UntypedValue
		{
			get { return Value; }
			// A non-Color value throws on the cast, and so does null, since Color is a struct.
			set { Value = (Color)value; }
		}

		public override Type ValueType
		{
			get { return typeof(Color); }
		}

		/// <summary>
		/// The argument value.
		/// </summary>
		public Color Value
		{
			get
			{
				return val;
			}
			set
			{
				// Setting an equal color is a no-op with no change event. For example, assigning
				// Color.Black to a value already holding Color.Black returns here.
				if (value == val)
					return;

				val = value;
				OnChanged(new ChangeEventArgs(this));
			}
		}
	}
	#endregion
}
