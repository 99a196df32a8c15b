/*
 * Exposes undo as a UI action over a CommandManager. The action reports itself enabled only while
 * a manager exists and has a pending undo command, and Execute asks that manager to undo.
 */
namespace MELMEREN.IDE.Actions {
	public class CommandManagerUndoAction : AbstractCommandManagerAction
	{
        public CommandManagerUndoAction(CommandManager commandManager) : base(commandManager)
		{
		}
		
		public CommandManagerUndoAction() : this(null)
		{
		}
		public override MELMEREN.Windows.Forms.UICommandManagement.ActionState State {
			get {
                CommandManager m = CommandManager;
                if (m == null || m.UndoCommand == null)
                {
                    return MELMEREN.Windows.Forms.UICommandManagement.ActionState.Disabled;
				} else {
                    return MELMEREN.Windows.Forms.UICommandManagement.ActionState.Enabled;
				}
            }
        }
		
		public override void Execute()
		{
            CommandManager m = CommandManager;
            // With no manager, Execute does nothing.
            if (m != null) {
                m.Undo();
			}
		}
	}
}
