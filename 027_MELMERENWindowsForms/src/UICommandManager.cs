/*
 * Global registry that maps integer ids to UICommand objects. A command is created the first time
 * an id is needed for registration. Targets are attached to or detached from the command with that
 * id, and UpdateUICommands calls Update on every registered command.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace MELMEREN.Windows.Forms
{
	[System.Obsolete]
	public class UICommandManager
	{
		/// <summary>
		/// The private constructor means that all access goes through the static members.
		/// </summary>
		private UICommandManager()
		{
		}

		#region Static members
		protected static Hashtable tableById = new Hashtable(20);

		public static UICommand FindCommand(int id)
		{
			// The Hashtable indexer gives null for an unknown id, so FindCommand returns null
			// instead of throwing.
			return (UICommand)tableById[id];
		}

		public static UICommand GetCommand(int id)
		{
			UICommand cmd = FindCommand(id);
			if (cmd == null)
			{
				cmd = new UICommand(id);
				tableById.Add(id, cmd);
			}
			return cmd;
		}

		public static void RegisterTarget(int cmdId, IUICommandTarget target)
		{
			UICommand cmd = GetCommand(cmdId);
			cmd.RegisterTarget(target);
		}

		public static void UnRegisterTarget(int cmdId, IUICommandTarget target)
		{
			// Uses FindCommand rather than GetCommand, so unregistering from an unknown id does
			// not create a command.
			UICommand cmd = FindCommand(cmdId);
			if (cmd != null)
			{
				cmd.UnRegisterTarget(target);
			}
		}

		public static void RegisterGlobalTarget(int cmdId, IUICommandTarget target)
		{
			UICommand cmd = GetCommand(cmdId);
			cmd.RegisterGlobalTarget(target);
		}

		public static void UnRegisterGlobalTarget(int cmdId, IUICommandTarget target)
		{
			UICommand cmd = FindCommand(cmdId);
			if (cmd != null)
			{
				cmd.UnRegisterGlobalTarget(target);
			}
		}

		public static void UpdateUICommands()
		{
			foreach (UICommand cmd in tableById.Values)
			{
				cmd.Update();
			}
		}
		#endregion
	}
}
