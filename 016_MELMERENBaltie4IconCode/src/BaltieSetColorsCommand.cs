/*
 * A character command that holds an array of colors and an extended flag, both mapped to XML
 * through the class attributes. The Colors property copies the array on both get and set, and each
 * set raises a change event. Cloning and matching work on the colors array. The nested
 * ColorChangedCommand swaps whole arrays through that setter, so performing and reversing it both
 * copy the array and notify listeners.
 */
using System;
using System.Drawing;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
	[Serializable]
	[XMLCollection(121, "colors", "Color", typeof(Color))]
	[XMLAttribute("isExtended", "Extended", Default= false)]
	public class BaltieSetColorsCommand : CharacterCommand, IExtendableCommand
	{
		/// <summary>
		/// Seven entries, all white; the parameterless constructor and the XML-loading constructor
		/// both start from this array.
		/// </summary>
		public static readonly Color[] DefaultColors= new Color[] { Color.White, Color.White, Color.White, Color.White, Color.White, Color.White, Color.White };

		protected Color[] colors;
		protected BooleanValue isExtended;
		
		protected BaltieSetColorsCommand(XmlLoaderInfo info)
			: base(info)
		{
			this.colors= DefaultColors;
		}
		
		#region Properties
		/// <summary>
		/// Gets or Sets the colors for a character.
		/// </summary>
		public Color[] Colors
		{
			get
			{
				return (Color[])colors.Clone();
			}
			set
			{
				lock (this)
				{
					if (value == null)
						throw new ArgumentNullException("value");
					this.colors= (Color[])value.Clone();
					// Raised inside the lock after the copy is stored, so listeners read the new
					// colors.
					this.OnChanged(new MELMEREN.SourceCode.ChangeEventArgs(this));
				}
			}
		}
	
		#endregion
		
		public override IconCommand Clone()
		{
			BaltieSetColorsCommand cloned= (BaltieSetColorsCommand)base.Clone();
			// Copies the array so the clone holds its own instance.
			cloned.colors= (Color[])colors.Clone();
			// Copies only the value into the clone's BooleanValue and leaves that object in place.
			cloned.isExtended.Value= isExtended.Value;
			return cloned;
		}
		
		public override bool IsCommandSupported(Template template)
		{ 
			if (template == null)
				throw new ArgumentNullException("template");

			// Supported only in 3D templates that have a project template supporting characters;
			// any other category returns false.
			return (template.Category == "3D") &&
				(template.ProjectTemplate != null) &&
				(template.ProjectTemplate.SupportsCharacters);
		}
		
		public override bool Matchs(IconCommand iconCommand, IconCommandMatchSettings settings)
		{
			if (!base.Matchs(iconCommand, settings))
				return false;
			if (settings.MatchIconTypeOnly)
				return true;

			// The arrays must have the same length and equal colors at each index; for example
			// {White, Red} against {White, Blue} fails at index 1.
			if (colors.Length == ((BaltieSetColorsCommand)iconCommand).colors.Length)
			{
				int pos= 0;
				foreach (Color c in colors)
				{
					if (((BaltieSetColorsCommand)iconCommand).colors[pos] != c)
						return false;
					pos++;
				}
				return true;
			}
			return false;
		}
		
		public BaltieSetColorsCommand(Color[] colors)
		{
			// Goes through the setter, so a null array throws ArgumentNullException and the passed
			// array is copied.
			Colors= colors;
			isExtended= new BooleanValue(this, false);
		}
		
		public BaltieSetColorsCommand()
			: this(DefaultColors)
		{
		}
		

		public BooleanValue IsExtended
		{
			get
			{
				return isExtended;
			}
		}
			
		/// <summary>
		/// An undoable change that stores both arrays and applies one or the other through Colors,
		/// so each direction copies the array and raises the change event.
		/// </summary>
		public class ColorChangedCommand : MELMEREN.IDE.CommandManager.Command
		{
			private BaltieSetColorsCommand cmd;
			private Color[] oldColors;
			private Color[] newColors;
			
			public ColorChangedCommand(MELMEREN.IDE.CommandManager manager, BaltieSetColorsCommand cmd, Color[] oldColors, Color[] newColors)
				: base(manager)
			{
				if (cmd == null)
					throw new ArgumentNullException("cmd");
				if (newColors == null)
					throw new ArgumentNullException("newColors");
				if (oldColors == null)
					throw new ArgumentNullException("oldColors");

				this.cmd= cmd;
				this.oldColors= oldColors;
				this.newColors= newColors;
			}

			public override string Name
			{
				get
				{
					return "";
				}
			}

			protected internal override void Perform()
			{
				cmd.Colors= newColors;
			}

			protected internal override void Reverse()
			{
				cmd.Colors= oldColors;
			}
		}
	}
}
