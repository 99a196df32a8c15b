using MELMEREN.SourceCode;

namespace MELMEREN.IDE
{
	/// <summary>
	/// Undoable change of a value: performing sets the new value, reversing puts the old one back.
	/// Without an old value given, the value it holds when the command is made is the old one.
	/// </summary>
	public class ValueChangeCommand : CommandManager.Command
	{
		private string name;
		private IGeneralValue value;
		private object oldValue;
		private object newValue;

		public ValueChangeCommand(CommandManager commandManager, string name, IGeneralValue value, object newValue) : this(commandManager, name, value, value == null ? null : value.UntypedValue, newValue)
		{
		}

		public ValueChangeCommand(CommandManager commandManager, string name, IGeneralValue value, object oldValue, object newValue) : base(commandManager)
		{
			if (value == null)
				throw new System.ArgumentNullException("value");

			this.name = name;
			this.value = value;
			this.oldValue = oldValue;
			this.newValue = newValue;
		}

		public override string Name
		{
			get { return name; }
		}

		protected internal override void Perform()
		{
			value.UntypedValue = newValue;
		}

		protected internal override void Reverse()
		{
			value.UntypedValue = oldValue;
		}
	}
}
