/*
 * Groups editor changes into single undo steps. Between BeginUndoRedoOperation and
 * EndUndoRedoOperation, commands given to AddCommand are collected, and when the outermost
 * operation ends they run together with a command that remembers the scroll position. Calls nest
 * through a depth counter: only the outermost begin names and clears the group, and only the
 * outermost end or cancel acts on it. Every public entry point throws when called off the editor's
 * thread.
 */
using System;
using System.Diagnostics;
using System.Collections;
using System.Windows.Forms;
using MELMEREN.IDE;

namespace MELMEREN.Baltie4.Editor {
	public class UndoRedoEngine : IUndoRedoEngine{
		
		public CommandManager CommandManager {
			get {
				return commandManager;
			}

			set {
				commandManager = value;
			}
		}
		public UndoRedoEngine(BaltieEditorControl editor, CommandManager commandManager) {
			if(editor == null)
				throw new ArgumentNullException("editor");
			this.editor = editor;
			this.commandManager = commandManager;
		}

		public void BeginUndoRedoOperation() {
			__ThreadTest();
			BeginUndoRedoOperation(string.Empty);
		}
		
		/// <summary>
		/// Nested begins only raise the depth, so the name they pass is ignored.
		/// </summary>
		public void BeginUndoRedoOperation(string name) {
			__ThreadTest();
			if(excatingOperation == 0) {
				operationName = name;
				innerCommand.Clear();
			}
			excatingOperation++;
		}

		private void CheckCommands() {
			__ThreadTest();
			// Append / Remove Failed

			if(innerCommand.Count == 2 && innerCommand[0] is IDE.AddIntoCollectionCommand && innerCommand[1] is IDE.RemoveFromCollectionCommand && ((IDE.RemoveFromCollectionCommand)innerCommand[1]).Item == ((IDE.AddIntoCollectionCommand)innerCommand[0]).Item) {
				innerCommand.Clear();
			}
		}
		
		public class BaltieGroupCommand : GroupCommand {

			public BaltieGroupCommand(BaltieEditorControl editor, CommandManager commandManager, string name, params CommandManager.Command[] commands) 
				: base(commandManager, name, commands) {
				this.editor = editor;
			}

			protected override void Dispose(bool disposing) {
				base.Dispose(disposing);
				if(disposing) {
					editor = null;
				}
			}

			/// <summary>
			/// Painting is suspended and the selection reset around the base step. The finally
			/// block makes EndUpdate run even when a command throws.
			/// </summary>
			protected internal override void Perform() {
				try {
					editor.BeginUpdate();
					editor.ResetSelection();
					base.Perform();
				} finally {
					editor.EndUpdate();
				}
			}

			/// <summary>
			/// Lets the engine undo collected commands directly, without executing a new command
			/// through the manager.
			/// </summary>
			public void InternalReverse() {
				Reverse();
			}

			protected internal override void Reverse() {
				try {
					editor.BeginUpdate();
					editor.ResetSelection();
					base.Reverse();
				} finally {
					editor.EndUpdate();
				}
			}

			private BaltieEditorControl editor;
		}
		
		
		public void CancelUndoRedoOperation(bool terminate) {
			__ThreadTest(); 
			if(excatingOperation > 1) {
				excatingOperation--;
			}
			else if(excatingOperation == 1) {
				// An outermost cancel without terminate undoes the collected commands at once;
				// with terminate they are only discarded. A nested cancel just lowers the depth.
				if(!terminate) {
					new BaltieGroupCommand(editor, commandManager, operationName, (CommandManager.Command[])innerCommand.ToArray(typeof(CommandManager.Command))).InternalReverse();
				}
				excatingOperation--;
				innerCommand.Clear();
			}
		}

		/// <summary>
		/// InvokeRequired is true off the control's UI thread. The counter and list here have no
		/// locking, so they are guarded by this thread check.
		/// </summary>
		private void __ThreadTest() {
			if(editor.InvokeRequired) {
				throw new NotSupportedException("Cannot enter undo/redo from another thread");
			}
		}

		[Conditional("DEBUG")]
		private void _ShowStackTrace(string test) {
			
		}

		public void EndUndoRedoOperation() {
			__ThreadTest(); 
			if(excatingOperation > 1) {
				excatingOperation--;
			}
			else if(excatingOperation == 1) {
				excatingOperation--;
				CheckCommands();
				// With an empty list or no command manager nothing runs. The leftover commands are
				// then cleared by the next outermost begin.
				if(innerCommand.Count > 0 && commandManager != null) {
					CommandManager.Command rememberAutoScrollPositionCommand = new RememberAutoScrollPositionCommand(commandManager, editor);
					// A single command goes into a plain unnamed GroupCommand with the scroll
					// command. Two or more go into a BaltieGroupCommand under the operation name,
					// which suspends painting and resets the selection.
					if(innerCommand.Count == 1) {
						new GroupCommand(
							commandManager,
							string.Empty,
							(CommandManager.Command)innerCommand[0],
							rememberAutoScrollPositionCommand
							).Execute(false);
					}
					else {
						innerCommand.Add(rememberAutoScrollPositionCommand);
						new BaltieGroupCommand(
							editor,
							commandManager,
							operationName,
							(CommandManager.Command[])innerCommand.ToArray(typeof(CommandManager.Command))
							).Execute(false);
					}
				}
			}
		}

		public void AddCommand(CommandManager.Command command) {
			__ThreadTest(); 
			// Inside an operation the command is only queued. Outside one it runs at once, paired
			// with a scroll-position command, or is dropped if no command manager is set.
			if(excatingOperation != 0) innerCommand.Add(command);
			else if(commandManager != null) {
				CommandManager.Command rememberAutoScrollPositionCommand = new RememberAutoScrollPositionCommand(commandManager, editor);
				new GroupCommand(
					commandManager,
					string.Empty,
					command,
					rememberAutoScrollPositionCommand
					).Execute(false);
			}
		}

		private CommandManager commandManager;
		private int excatingOperation;
		private string operationName;
		private BaltieEditorControl editor;
		private ArrayList innerCommand = new ArrayList();
	}
}
