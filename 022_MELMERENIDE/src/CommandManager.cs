/*
 * Keeps an undo/redo history as a doubly linked chain of Command objects. lastExecuted marks the
 * boundary: commands up to it can be undone, and the redo tail starts at its NextCommand, or at
 * FirstCommand when nothing is executed. Command.Execute links a new command after LastExecuted,
 * or into the inner list of the command that is running at that moment, and then performs every
 * pending command up to itself. Rollback reverses from LastExecuted back to itself. The manager
 * instance is the one lock shared by the manager and all its commands, and executingCommand tells
 * a command whether it runs at top level or nested inside another. A nesting counter decides
 * whether CanUndo and CanRedo report true.
 */
using System.Collections;
using MELMEREN.XUtility;

namespace MELMEREN.IDE
{
	public sealed class CommandManager : DisposableObject
	{
		/// <summary>
		/// The command whose Perform or Reverse is running now, null at top level. Execute,
		/// Rollback and GlobalPerform save the old value, set their own and restore it in finally,
		/// so commands executed during a Perform find their parent here.
		/// </summary>
		private Command	executingCommand;
		private Command firstCommand;
		private Command lastExecuted;
		/// <summary>
		/// Backing delegate for CommandChanged, raised when FirstCommand or LastExecuted is set to
		/// a different reference.
		/// </summary>
		private System.EventHandler CommandChangedHandlers;

		/// <summary>
		/// Nesting counter for DisableUndoRedo: zero means enabled, each Disable adds one and each
		/// Enable takes one away.
		/// </summary>
		private int enableState = 0;

		public event System.EventHandler CommandChanged
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				CommandChangedHandlers += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				CommandChangedHandlers -= value;
			}
		}

		internal Command FirstCommand
		{
			get
			{
				return firstCommand; 
			}
			set 
			{
				// Assigning the reference already stored raises no event.
				if (firstCommand != value)
				{
					firstCommand = value; 

					OnCommandChanged(System.EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Appends the source manager's current subscribers to this one as a snapshot, so later
		/// subscriptions on the source are not carried over, and calling this twice adds the
		/// handlers twice.
		/// </summary>
		public void InternalCloneEvent (CommandManager sourceManager)
		{
			if (sourceManager == null)
				throw new System.ArgumentNullException ("sourceManager");

			if (sourceManager.CommandChangedHandlers != null)
				CommandChangedHandlers += (System.EventHandler)sourceManager.CommandChangedHandlers.Clone();
		}

		internal Command LastExecuted
		{
			get
			{
				return lastExecuted; 
			}
			set
			{
				if (lastExecuted != value)
				{
					lastExecuted = value; 

					OnCommandChanged(System.EventArgs.Empty);
				}
			}
		}

		#region Commands
		/// <summary>
		/// Undos the last opertation if possible.
		/// </summary>
		public bool Undo()
		{
			// Only CanUndo consults IsUndoRedoEnabled; this does not. Rolling back lastExecuted
			// reverses that single command and moves LastExecuted to its PreviousCommand.
			if (UndoCommand != null)
			{
				UndoCommand.Rollback();
				return true;
			}

			return false;
		}

		/// <summary>
		/// Redos the next operation is possible.
		/// </summary>
		public bool Redo()
		{
			// The redo command is already inserted, so Execute skips relinking and performs the
			// chain from LastExecuted's successor up to it, which is just that command.
			lock(this)
			{
				if (RedoCommand != null)
				{
					RedoCommand.Execute();
					return true;
				}

				return false;
			}
		}

		/// <summary>
		/// Makes one undo step of the commands.
		/// </summary>
		public GroupCommand CreateGroupCommand(string name, Command[] commands)
		{
			return new GroupCommand(this, name, commands);
		}
		#endregion

		#region Dispose
		protected override void Dispose(bool disposing)
		{
			base.Dispose (disposing);

			if (disposing)
			{
				Command	cmd, next;

				lock(this)
				{
					cmd = firstCommand;

					// Walks the top-level chain only, since each command's Dispose releases its
					// own inner commands; next is read first because Command.Dispose clears
					// nextCommand.
					while(cmd != null)
					{
						next = cmd.NextCommand;

						cmd.Dispose();	// release child objects reversed by the order of creation!

						cmd = next;
					}

					// Fields are reset directly rather than through the properties, so no
					// CommandChanged is raised while disposing.
					firstCommand = null;
					lastExecuted = null;
					executingCommand = null;
				}
			}
		}
		#endregion

		#region Internal events
		private void OnCommandChanged(System.EventArgs e)
		{
			if (CommandChangedHandlers != null)
			{
				CommandChangedHandlers(this, e);
			}
		}

		#endregion

		#region Undo-/Redo-Eigenschaften

		public bool ExecutingUndo
		{
			get
			{
				lock(this)
				{
					// True while the running command has stateExecuted set, for example during a
					// top-level Rollback until the target's flag is cleared.
					return IsExecuting && executingCommand.StateExecuted;
				}
			}
		}

		public bool ExecutingRedo
		{
			get
			{
				lock(this)
				{
					// True while the running command is not yet marked as executed, as during
					// Execute and Redo.
					return IsExecuting && (executingCommand.StateExecuted == false);
				}
			}
		}

		public bool IsExecuting
		{
			get
			{
				lock(this)
				{
					return (executingCommand != null);
				}
			}
		}

		public Command UndoCommand
		{
			get
			{
				lock (this)
				{
					return lastExecuted;
				}
			}
		}

		public bool CanRedo
		{
			get
			{
				return (RedoCommand != null && IsUndoRedoEnabled);
			}
		}

		public bool CanUndo
		{
			get
			{
				return (UndoCommand != null && IsUndoRedoEnabled);
			}
		}

		public object SyncRoot
		{
			get
			{ 
				return this; 
			}
		}

		public bool IsUndoRedoEnabled
		{
			get
			{
				// Example: after two DisableUndoRedo calls and one EnableUndoRedo the counter is
				// 1, so this stays false until a second Enable.
				return (this.enableState == 0); 
			}
		}

		private void OnUndoRedoEnabled(System.EventArgs e)
		{
		}

		public void EnableUndoRedo()
		{
			lock (SyncRoot)
			{             
				--enableState;

				if (enableState == 0)
					OnUndoRedoEnabled(System.EventArgs.Empty);  
          
				// An Enable without a matching Disable would leave -1; resetting it to 0 lets a
				// later single Disable disable again.
				if (enableState < 0)
					enableState = 0;
			}
		}

		public void DisableUndoRedo()
		{
			lock (SyncRoot)
			{                            
				++enableState;

				if (enableState == 1)
					OnUndoRedoEnabled(System.EventArgs.Empty);
			}
		}

		public Command RedoCommand
		{
			get
			{
				lock (this)
				{
					// With nothing executed, or everything undone, the whole chain is redoable
					// from its head.
					if (lastExecuted == null)
						return FirstCommand;

					return lastExecuted.NextCommand;
				}
			}
		}
		#endregion

		#region class CommandCollection
		/// <summary>
		/// Typed list of Command references; CollectionBase also routes indexer sets and IList
		/// calls through OnValidate, so null and non-Command values are rejected on every path.
		/// </summary>
		public class CommandCollection : System.Collections.CollectionBase
		{
			public Command this [int i]
			{
				get { return  (Command) this.List[i]; }
				set { this.List[i] = value; }
			}

			public int Add(Command value)
			{
				if (value == null)
					throw new System.ArgumentNullException("value");

				return List.Add(value);
			}

			public void Insert(int index, Command value)
			{
				if (value == null)
					throw new System.ArgumentNullException("value");

				List.Insert(index, value);
			}

			protected override void OnValidate(object value)
			{
				if (value == null)
					throw new System.ArgumentNullException("value");

				if (!(value is Command))
					throw new System.ArgumentException("value");
			}
		}
		#endregion

		#region class Command
		/// <summary>
		/// This class describes an command or an macro of commands.
		/// </summary>
		public abstract class Command : DisposableObject
		{
			/// <summary>
			/// Also the lock object, so a command's steps serialize with the manager's own locked
			/// members.
			/// </summary>
			private CommandManager commandManager;

			/// <summary>
			/// Is true if the command has perfomed partly or totaly.
			/// </summary>
			private bool stateExecuted;		// execution started
			/// <summary>
			/// Set once the command has run; from then on GlobalPerform replays the inner commands
			/// before Perform.
			/// </summary>
			private bool executed;			// execution finished
			/// <summary>
			/// Set on the first Execute, so later calls such as Redo do not relink the command.
			/// </summary>
			private bool inserted;

			private Command nextCommand;

			/// <summary>
			/// Head and tail of the commands executed while this one was running, linked through
			/// the same nextCommand and previousCommand fields as the top-level chain.
			/// </summary>
			private Command innerFirstCommand;
			private Command innerLastCommand;
			private Command previousCommand;

			/// <summary>
			/// A short descrition of the command.
			/// </summary>
			public abstract string Name { get; }

			/// <summary>
			/// Performs the command.
			/// </summary>
			/// <remarks>
			/// This methode must change the state of the opject representation
			/// </remarks>
			protected internal abstract void Perform();

			/// <summary>
			/// Reverses the command.
			/// </summary>
			/// <remarks>
			/// This methode must change the state of the opject representation
			/// </remarks>
			protected internal abstract void Reverse();

			/// <summary>
			/// This defines the consturctor
			/// </summary>
			public Command(CommandManager commandManager)
			{
				if (commandManager == null)
					throw new System.ArgumentNullException("commandManager");

				this.commandManager = commandManager;
			}

			/// <summary>
			/// Executes the command.
			/// if parameter perform is equal to false there will be no call to perform
			/// otherwise perform will be called.
			/// </summary>
			public void Execute(bool perform)
			{
				Command editableCommand, backup;

				lock (commandManager)
				{
					#region Insert the command
					if (inserted == false)
					{
						inserted = true;
						if (commandManager.executingCommand != null)
						{
							if (executed == false)
							{
								lock (this)
								{
									// Nested case: append to the running command's inner list; the
									// first inner command keeps previousCommand null, which ends
									// the backward walk in GlobalReverse.
									if (commandManager.executingCommand.innerFirstCommand == null)
									{
										commandManager.executingCommand.innerLastCommand = 
											commandManager.executingCommand.innerFirstCommand = this;
									}
									else
									{
										commandManager.executingCommand.innerLastCommand.nextCommand = this;  
										previousCommand = commandManager.executingCommand.innerLastCommand;
										commandManager.executingCommand.innerLastCommand = this;
									}
								}
							}
						}
						else
						{
							// Top-level case: link after LastExecuted, overwriting its nextCommand
							// so any former redo tail drops out of the chain; with nothing
							// executed this becomes FirstCommand.
							previousCommand = commandManager.LastExecuted;
							if (commandManager.LastExecuted != null)
								commandManager.LastExecuted.nextCommand = this;
							else
								commandManager.FirstCommand = this;
						}
					}
					#endregion

					#region Execute from the last executed command to the first unexecuted command
					backup = commandManager.executingCommand;

					commandManager.executingCommand = this;
					try
					{
						if (stateExecuted == false)
						{
							if (backup == null)
							{
								// Starts at the first unexecuted command and performs each one up
								// to this. Example: chain A, B, C with LastExecuted A; C.Execute
								// performs B then C and leaves LastExecuted at C.
								editableCommand = (commandManager.LastExecuted != null) ? commandManager.LastExecuted.nextCommand : commandManager.FirstCommand;
							
								try
								{
									if (perform)
										editableCommand.GlobalPerform();

									executed = true;

									editableCommand.stateExecuted = true;
									while (editableCommand != this)
									{
										editableCommand = editableCommand.nextCommand;
										
										if (perform)
											editableCommand.GlobalPerform();

										editableCommand.stateExecuted = true;
									}
								}
								finally
								{
									// In finally, so if a Perform throws, LastExecuted points at
									// the command that failed, whose stateExecuted is still false.
									commandManager.LastExecuted = editableCommand;
								}
							}
							else
							{
								// Nested case: perform directly without setting stateExecuted; the
								// parent records this command through its inner list.
								if (perform)
									GlobalPerform ();

								executed = true;
							}
						}
					}
					finally
					{
						commandManager.executingCommand = backup;
					}
					#endregion
				}
			}
			/// <summary>
			/// Executes the command. Calls the execute method with true.
			/// </summary>
			public void Execute()
			{
				Execute(true);
			}
			/// <summary>
			/// Reverses the command and all commands executed after it.
			/// </summary>
			public void Rollback()
			{
				Command editableCommand, backup;

				lock (commandManager)
				{
					#region Go from the last executed to the (this) command and reverse all.
					backup = commandManager.executingCommand;
					commandManager.executingCommand = this;

					try
					{
						if (stateExecuted)
						{
							if (backup == null)
							{
								// Walks backward from LastExecuted, reversing each command down to
								// and including this. Example: A, B, C executed; B.Rollback
								// reverses C then B and leaves LastExecuted at A, or null if B was
								// first.
								editableCommand = commandManager.LastExecuted;
							
								try
								{
									editableCommand.GlobalReverse();
									editableCommand.stateExecuted = false;
									while (editableCommand != this)
									{
										editableCommand = editableCommand.previousCommand;

										editableCommand.GlobalReverse();
										editableCommand.stateExecuted = false;
									}

									editableCommand = editableCommand.previousCommand;
								}
								finally
								{
									// If a Reverse throws, LastExecuted stays on the command that
									// failed, whose stateExecuted is still true.
									commandManager.LastExecuted = editableCommand;
								}
							}
						}
						else if (backup != null)
						{
							// Nested commands never get stateExecuted set, so this branch reverses
							// a nested command directly.
							GlobalReverse ();
							stateExecuted = false;
						}
					}
					finally
					{
						commandManager.executingCommand = backup;
					}
					#endregion
				}
			}

			protected void GlobalPerform()
			{
				Command newExecutingCommand, backup;
				
				lock (commandManager)
				{
					// Makes this the executing command so commands executed inside Perform nest
					// under it; the previous one is restored in finally.
					newExecutingCommand = SelectCommand (this);

					try
					{
						backup = innerFirstCommand;

						// On a repeat run the recorded inner commands are performed again, first
						// to last, before this command's own Perform.
						if (executed)
						{
							while (backup != null)
							{
								backup.GlobalPerform();
								backup = backup.nextCommand;
							}
						}

						Perform();
					}
					finally
					{
						SelectCommand(newExecutingCommand);
					}
				}
			}

			protected void GlobalReverse()
			{
				Command backup;

				lock (commandManager)
				{
					// Inner commands are reversed from last to first before this command's own
					// Reverse.
					backup = innerLastCommand;
					while (backup != null)
					{
						backup.GlobalReverse();
						backup = backup.previousCommand;
					}

					Reverse ();
				}
			}

			/// <summary>
			/// true if the command was executed
			/// </summary>
			public bool StateExecuted
			{
				get { return stateExecuted; }
			}

			/// <summary>
			/// Installs the given command as executing command and returns the one it replaced so
			/// the caller can restore it.
			/// </summary>
			protected static Command SelectCommand(Command newExecutingCommand)
			{
				Command ret;

				lock (newExecutingCommand.commandManager)
				{
					ret = newExecutingCommand.commandManager.executingCommand;
					newExecutingCommand.commandManager.executingCommand = newExecutingCommand;
				}

				return ret;
			}

			#region Dispose
			protected override void Dispose(bool disposing)
			{
				base.Dispose (disposing);

				if (disposing)
				{
					// Disposes inner commands in creation order and unlinks this command; inserted
					// keeps its value.
					this.executed = false;

					if (innerFirstCommand != null)
					{
						Command	cmd, next;
						next = innerFirstCommand;

						while (next != null)
						{
							cmd = next;
							next = next.nextCommand;

							cmd.Dispose();
						}
					}

					innerFirstCommand = null;
					innerLastCommand = null;

					previousCommand = null;
					nextCommand = null;

					stateExecuted = false;
				}
			}
			#endregion

			#region Internal Properties
			internal Command InnerFirstCommand
			{
				get { return innerFirstCommand; }
			}

			internal Command InnerLastCommand
			{
				get { return innerLastCommand; }
			}

			internal Command NextCommand
			{
				get { return nextCommand; }
			}
			
			internal Command PreviousCommand
			{
				get { return previousCommand; }
			}
			#endregion
		}
		#endregion
	}
}
