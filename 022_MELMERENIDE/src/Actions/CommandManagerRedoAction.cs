/*
 * Exposes the command manager's redo as an action. It is enabled only when a manager is set and
 * that manager has a RedoCommand, and executing it asks the manager to redo.
 */
using MELMEREN.Windows.Forms.UICommandManagement;

namespace MELMEREN.IDE.Actions
{
    public class CommandManagerRedoAction : AbstractCommandManagerAction
    {
        public CommandManagerRedoAction(CommandManager commandManager)
            : base(commandManager)
        {
        }
        public CommandManagerRedoAction()
            : this(null)
        {
        }
        public override global::MELMEREN.Windows.Forms.UICommandManagement.ActionState State
        {
            get
            {
                CommandManager commandManager = CommandManager;
                // A missing manager is treated like having no RedoCommand, so State reports
                // Disabled instead of failing.
                if ((null == commandManager) || (null == commandManager.RedoCommand))
                    return ActionState.Disabled;
                return ActionState.Enabled;
            }
        }
        public override void Execute()
        {
            CommandManager commandManager = CommandManager;
            // With no manager this does nothing; it does not check State first.
            if (null != commandManager)
                commandManager.Redo();
        }
    }
}
