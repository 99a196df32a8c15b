namespace MELMEREN.IDE
{
	/// <summary>
	/// Several commands made one undo step: performed in their order, reversed in the opposite
	/// order, shown under one name.
	/// </summary>
	public class GroupCommand : CommandManager.Command
	{
		private string name;
		private CommandManager.Command[] commands;

		public GroupCommand(CommandManager commandManager, string name, params CommandManager.Command[] commands) : base(commandManager)
		{
			if (commands == null)
				throw new System.ArgumentNullException("commands");

			this.name = name;
			this.commands = commands;
		}

		public override string Name
		{
			get { return name; }
		}

		protected internal override void Perform()
		{
			for (int i = 0; i < commands.Length; i++)
				commands[i].Perform();
		}

		protected internal override void Reverse()
		{
			for (int i = commands.Length - 1; i >= 0; i--)
				commands[i].Reverse();
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);

			if (disposing && commands != null)
			{
				foreach (CommandManager.Command command in commands)
					command.Dispose();
				commands = null;
			}
		}
	}
}
