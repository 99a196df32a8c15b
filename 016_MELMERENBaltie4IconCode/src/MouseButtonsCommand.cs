/*
 * Macro icon command parameterized by a mouse button value and offered in programming templates;
 * the button is part of both its name and its match.
 */
using System;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
	[XMLAttributeAttribute("mouseButtons", "Button")]
	public class MouseButtonsCommand : MacroCommand
	{
		protected MouseButtonsValue mouseButtons;

		/// <summary>
		/// Unlike the text commands there is no type-only shortcut: after the base check, the
		/// button values must be equal.
		/// </summary>
		public override bool Matchs(IconCommand iconCommand, IconCommandMatchSettings settings)
		{
			if (!base.Matchs(iconCommand, settings))
			{
				return false;
			}
			return this.mouseButtons.Value == ((MouseButtonsCommand) iconCommand).mouseButtons.Value;
		}

		public override bool IsCommandSupported(Template template)
		{
			if (template == null)
			{
				throw new ArgumentNullException("template");
			}
			return template.IsProgrammingCategory;
		}

		public override IconCommand Clone()
		{
			MouseButtonsCommand mouseButtonsCommand = (MouseButtonsCommand) base.Clone();
			mouseButtonsCommand.mouseButtons.Value = this.mouseButtons.Value;
			return mouseButtonsCommand;
		}

		public MouseButtonsValue MouseButtons
		{
			get { return mouseButtons; }
		}

		/// <summary>
		/// The name is the base name, an underscore, then the button value as text.
		/// </summary>
		public override string GetName()
		{
			return string.Concat(base.GetName(), "_", this.mouseButtons.Value);
		}

		protected MouseButtonsCommand(XmlLoaderInfo info) : base(info)
		{
		}

		/// <summary>
		/// Parses the text into a MouseButtonsEnum through XMLSimpleTypeConverter; the
		/// parameterless constructor uses None.
		/// </summary>
		public MouseButtonsCommand(string value) : this((MouseButtonsEnum) XMLSimpleTypeConverter.FromXMLString(typeof(MouseButtonsEnum), value))
		{
		}

        public MouseButtonsCommand() : this(MouseButtonsEnum.None)
		{
		}

        public MouseButtonsCommand(MouseButtonsEnum buttons)
        {
            mouseButtons = new MouseButtonsValue(this, buttons);
        }
    }
}
