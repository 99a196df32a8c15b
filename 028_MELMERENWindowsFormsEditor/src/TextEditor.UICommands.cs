/*
 * Builds the editor's command layer in three lazily created tiers: primitive predicates that
 * mirror the controller's state, actions enabled by combinations of those predicates, and named
 * commands with captions and shortcuts bound to the actions of the same name. Reading UICommands
 * reads UIActions, which reads UIPredicates, so the first access to any tier builds every tier
 * below it. UpdateUIState copies the controller's state into the primitives. It is called from the
 * main editor file and from undo buffer events, which are moved onto the control's thread first.
 * The context menu is built from the commands on the first right click and kept until its icons
 * change.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

using MELMEREN.TextDocument;
using MELMEREN.Windows.Forms.MenuManagement;
using MELMEREN.Windows.Forms.UICommandManagement;

namespace MELMEREN.Windows.Forms.Editor
{
	/// <summary>
	/// The user interface commands of the editor (undo, clipboard, selection, find) and its
	/// context menu built from them.
	/// </summary>
	public partial class TextEditor
	{
		#region State
		/// <summary>
		/// Null until UIPredicates is first read. UpdateUIState treats a null
		/// predicateDocumentPresent as the sign that nothing has been built yet.
		/// </summary>
		private PredicateContainer uiPredicates;
		private ActionContainer uiActions;
		private UICommandContainer uiCommands;
		private PrimitivePredicate predicateDocumentPresent;
		private PrimitivePredicate predicateNotReadOnly;
		private PrimitivePredicate predicateCanUndo;
		private PrimitivePredicate predicateCanRedo;
		private PrimitivePredicate predicateSelectionPresent;
		/// <summary>
		/// Built once by ShowContextMenu and then reused; the custom items are appended only at
		/// that moment.
		/// </summary>
		private MenuTemplate contextMenuTemplate;
		private readonly MenuTemplate customContextMenuItems = new MenuTemplate();
		/// <summary>
		/// Disposed and cleared whenever ContextMenuIcons changes, so the next right click rebuilds
		/// it from the kept template.
		/// </summary>
		private TemplateContextMenu contextMenu;
		private IImageListProvider contextMenuIcons;
		/// <summary>
		/// The buffer whose CanUndoChanged and CanRedoChanged events currently reach this editor.
		/// It is kept so those handlers can be removed when the controller switches buffers.
		/// </summary>
		private IUndoRedoBuffer watchedUndoRedoBuffer;
		#endregion

		#region Properties
		/// <summary>
		/// Gets the predicates the commands of the editor depend on.
		/// </summary>
		[Browsable(false)]
		public IPredicateProvider UIPredicates
		{
			get
			{
				if (uiPredicates == null)
				{
					uiPredicates = new PredicateContainer();
					InitializeUIPredicates(uiPredicates);
				}
				return uiPredicates;
			}
		}

		/// <summary>
		/// Gets the actions of the editor.
		/// </summary>
		[Browsable(false)]
		public IActionProvider UIActions
		{
			get
			{
				if (uiActions == null)
				{
					// Assigned before InitializeUIActions runs, so a read of UIActions during
					// initialization returns this container instead of building another one.
					uiActions = new ActionContainer();
					// InitializeUIActions reads UIPredicates, so the predicates are built here if
					// they do not exist yet.
					InitializeUIActions(uiActions);
				}
				return uiActions;
			}
		}

		/// <summary>
		/// Gets the commands of the editor.
		/// </summary>
		[Browsable(false)]
		public IUICommandProvider UICommands
		{
			get
			{
				if (uiCommands == null)
				{
					uiCommands = new UICommandContainer();
					// InitializeUICommands reads UIActions, so the first read of UICommands builds
					// all three tiers.
					InitializeUICommands(uiCommands);
				}
				return uiCommands;
			}
		}

		/// <summary>
		/// Gets the items users of the editor add to its context menu, shown after its own.
		/// </summary>
		[Browsable(false)]
		public MenuTemplate CustomContextMenuItems
		{
			get { return customContextMenuItems; }
		}

		/// <summary>
		/// Gets or sets the icons of the context menu.
		/// </summary>
		[Browsable(false), DefaultValue(null)]
		public IImageListProvider ContextMenuIcons
		{
			get { return contextMenuIcons; }
			set
			{
				contextMenuIcons = value;
				// Only the built menu is dropped; the template is kept and gets the new icons when
				// the menu is rebuilt.
				if (contextMenu != null)
				{
					contextMenu.Dispose();
					contextMenu = null;
				}
			}
		}
		#endregion

		#region Initialization
		/// <summary>
		/// Adds the predicates: Document.Present, Controller.NotReadOnly, Edit.UndoAvailable,
		/// Edit.RedoAvailable, Selection.Present.
		/// </summary>
		protected virtual void InitializeUIPredicates(PredicateContainer uiPredicates)
		{
			// All five start false; the UpdateUIState call below gives them their real values.
			predicateDocumentPresent = new PrimitivePredicate(false);
			predicateNotReadOnly = new PrimitivePredicate(false);
			predicateCanUndo = new PrimitivePredicate(false);
			predicateCanRedo = new PrimitivePredicate(false);
			predicateSelectionPresent = new PrimitivePredicate(false);
			// Undo steps are recorded after the text changes, so the buffer itself is watched.
			controller.UndoRedoBufferChanged += controller_UndoRedoBufferChanged;
			// Subscribes to the current buffer; later buffers are picked up by
			// controller_UndoRedoBufferChanged.
			WatchUndoRedoBuffer(controller.UndoRedoBuffer);
			// Runs now that predicateDocumentPresent is set, so the guard in UpdateUIState no
			// longer skips it.
			UpdateUIState();

			// Not being read-only is not enough, because with no document nothing can be edited.
			// So "Controller.NotReadOnly" is published as this conjunction rather than the raw
			// primitive: a null document with ReadOnly false gives false.
			IPredicate editable = new AndPredicate(predicateDocumentPresent, predicateNotReadOnly);
			uiPredicates.Add("Document.Present", predicateDocumentPresent);
			uiPredicates.Add("Controller.NotReadOnly", editable);
			// Undo and redo also need an editable document, so a read-only editor shows them
			// disabled even when the buffer holds steps.
			uiPredicates.Add("Edit.UndoAvailable", new AndPredicate(editable, predicateCanUndo));
			uiPredicates.Add("Edit.RedoAvailable", new AndPredicate(editable, predicateCanRedo));
			uiPredicates.Add("Selection.Present", new AndPredicate(predicateDocumentPresent, predicateSelectionPresent));
		}

		/// <summary>
		/// Adds the actions Edit.Undo, Edit.Redo, Edit.Cut, Edit.Copy, Edit.Paste, Edit.Delete,
		/// Edit.SelectAll, Edit.Find and Edit.Replace.
		/// </summary>
		protected virtual void InitializeUIActions(ActionContainer uiActions)
		{
			IPredicateProvider uiPredicates = UIPredicates;
			IPredicate editable = uiPredicates["Controller.NotReadOnly"];
			IPredicate selection = uiPredicates["Selection.Present"];
			// Each action is paired with the predicate that must hold for it, looked up by the
			// names registered in InitializeUIPredicates.
			uiActions.Add("Edit.Undo", new AutomaticStateAction(uiPredicates["Edit.UndoAvailable"], new MethodInvoker(action_Edit_Undo)));
			uiActions.Add("Edit.Redo", new AutomaticStateAction(uiPredicates["Edit.RedoAvailable"], new MethodInvoker(action_Edit_Redo)));
			// The clipboard is a demo limitation, as on the keyboard.
			uiActions.Add("Edit.Cut", new AutomaticStateAction(new AndPredicate(editable, selection), new MethodInvoker(controller.DemoLimitation)));
			uiActions.Add("Edit.Copy", new AutomaticStateAction(selection, new MethodInvoker(controller.DemoLimitation)));
			uiActions.Add("Edit.Paste", new AutomaticStateAction(editable, new MethodInvoker(controller.DemoLimitation)));
			// Delete needs both an editable document and a non-empty selection, the same condition
			// as Cut.
			uiActions.Add("Edit.Delete", new AutomaticStateAction(new AndPredicate(editable, selection), new MethodInvoker(action_Edit_Delete)));
			uiActions.Add("Edit.SelectAll", new AutomaticStateAction(uiPredicates["Document.Present"], new MethodInvoker(controller.SelectAll)));
			uiActions.Add("Edit.Find", new AutomaticStateAction(uiPredicates["Document.Present"], new MethodInvoker(findController.Find)));
			// Find only reads the text, so it needs just a document; Replace changes text, so it
			// needs the editable predicate.
			uiActions.Add("Edit.Replace", new AutomaticStateAction(editable, new MethodInvoker(findController.Replace)));
		}

		/// <summary>
		/// Adds a command for each action, with the edit captions of the library.
		/// </summary>
		protected virtual void InitializeUICommands(UICommandContainer uiCommands)
		{
			// Edit.SelectAll has an action but no command is added for it here, so it does not
			// appear in the context menu.
			IActionProvider uiActions = UIActions;
			// The second argument is a resource key, which the string overload resolves to a
			// localized caption.
			AddUICommand(uiCommands, uiActions, "Edit.Undo", "MELMEREN.Windows.Forms.StructureControl.DefaultContextMenuUndo", Shortcut.CtrlZ);
			AddUICommand(uiCommands, uiActions, "Edit.Redo", "MELMEREN.Windows.Forms.StructureControl.DefaultContextMenuRedo", Shortcut.CtrlY);
			AddUICommand(uiCommands, uiActions, "Edit.Cut", "MELMEREN.Windows.Forms.StructureControl.DefaultContextMenuCut", Shortcut.CtrlX);
			AddUICommand(uiCommands, uiActions, "Edit.Copy", "MELMEREN.Windows.Forms.StructureControl.DefaultContextMenuCopy", Shortcut.CtrlC);
			AddUICommand(uiCommands, uiActions, "Edit.Paste", "MELMEREN.Windows.Forms.StructureControl.DefaultContextMenuPaste", Shortcut.CtrlV);
			AddUICommand(uiCommands, uiActions, "Edit.Delete", "MELMEREN.Windows.Forms.StructureControl.DefaultContextMenuDelete", Shortcut.Del);
			AddUICommand(uiCommands, uiActions, "Edit.Find", "MELMEREN.Windows.Forms.Editor.FindWindow.Caption_FIND", Shortcut.CtrlF);
			AddUICommand(uiCommands, uiActions, "Edit.Replace", "MELMEREN.Windows.Forms.Editor.FindWindow.Caption_REPLACE", Shortcut.CtrlH);
		}

		/// <summary>
		/// Registers a command whose caption is a localized string of the calling assembly.
		/// </summary>
		protected static void AddUICommand(UICommandContainer uiCommands, IActionProvider uiActions, string name, string captionResKey, Shortcut shortcut)
		{
			if (captionResKey == null)
				throw new ArgumentNullException("captionResKey");
			// The key is looked up in the assembly whose code called this overload, as reported by
			// GetCallingAssembly.
			AddUICommand(uiCommands, uiActions, name, new LocalizedString(Assembly.GetCallingAssembly(), captionResKey), shortcut);
		}

		/// <summary>
		/// Registers a command for the action of the same <paramref name="name"/>.
		/// </summary>
		protected static void AddUICommand(UICommandContainer uiCommands, IActionProvider uiActions, string name, MutableString caption, Shortcut shortcut)
		{
			if (uiCommands == null)
				throw new ArgumentNullException("uiCommands");
			if (uiActions == null)
				throw new ArgumentNullException("uiActions");
			if (name == null)
				throw new ArgumentNullException("name");
			if (caption == null)
				throw new ArgumentNullException("caption");
			// uiActions[name] looks up the action registered under the same name, and the command
			// is registered under that name too.
			uiCommands.Add(name, new LocalizedDefaultUICommand(caption, name, shortcut, uiActions[name]));
		}

		/// <summary>
		/// Creates the template of the context menu.
		/// </summary>
		protected virtual MenuTemplate CreateContextMenuTemplate()
		{
			IUICommandProvider uiCommands = UICommands;
			// The order of the arguments is the order of the menu. Every command named here is one
			// that InitializeUICommands registered.
			return new MenuTemplate(
				new MenuTemplateCommand(uiCommands["Edit.Undo"]),
				new MenuTemplateCommand(uiCommands["Edit.Redo"]),
				MenuTemplateSeparator.DefaultInstance,
				new MenuTemplateCommand(uiCommands["Edit.Cut"]),
				new MenuTemplateCommand(uiCommands["Edit.Copy"]),
				new MenuTemplateCommand(uiCommands["Edit.Paste"]),
				new MenuTemplateCommand(uiCommands["Edit.Delete"]),
				MenuTemplateSeparator.DefaultInstance,
				new MenuTemplateCommand(uiCommands["Edit.Find"]),
				new MenuTemplateCommand(uiCommands["Edit.Replace"]));
		}
		#endregion

		#region Partial hooks
		/// <summary>
		/// Sets the predicates to the state of the controller.
		/// </summary>
		partial void UpdateUIState()
		{
			// The main file calls this from InvalidateText and from the ReadOnly setter, which can
			// happen before anything reads UIPredicates. Until then there are no predicates to
			// update.
			if (predicateDocumentPresent == null)
				return;
			Document document = controller.Document;
			IUndoRedoBuffer undoRedoBuffer = controller.UndoRedoBuffer;
			predicateDocumentPresent.Value = document != null;
			predicateNotReadOnly.Value = !controller.ReadOnly;
			predicateCanUndo.Value = undoRedoBuffer.CanUndo;
			predicateCanRedo.Value = undoRedoBuffer.CanRedo;
			predicateSelectionPresent.Value = !controller.Selection.IsEmpty;
		}

		/// <summary>
		/// Shows the context menu at the client point.
		/// </summary>
		partial void ShowContextMenu(Point location)
		{
			if (contextMenuTemplate == null)
			{
				// A null template means no menu is shown. contextMenuTemplate stays null, so the
				// next right click asks again.
				contextMenuTemplate = CreateContextMenuTemplate();
				if (contextMenuTemplate == null)
					return;
				// This check runs only when the template is first built. If the custom list is
				// empty at that moment, neither the separator nor the custom items are added.
				if (customContextMenuItems.Count > 0)
					contextMenuTemplate.Add(MenuTemplateSeparator.DefaultInstance, customContextMenuItems);
			}
			// This rebuilds the menu after ContextMenuIcons has dropped it.
			if (contextMenu == null)
				contextMenu = new TemplateContextMenu(contextMenuIcons, contextMenuTemplate);
			// A template that produces no menu items shows nothing.
			if (contextMenu.MenuItems.Count > 0)
				contextMenu.Show(this, location);
		}
		#endregion

		#region Undo buffer
		private void WatchUndoRedoBuffer(IUndoRedoBuffer undoRedoBuffer)
		{
			// Detaching first stops a replaced buffer from updating these predicates, and stops a
			// buffer watched twice from receiving two handlers.
			if (watchedUndoRedoBuffer != null)
			{
				watchedUndoRedoBuffer.CanUndoChanged -= undoRedoBuffer_Changed;
				watchedUndoRedoBuffer.CanRedoChanged -= undoRedoBuffer_Changed;
			}
			watchedUndoRedoBuffer = undoRedoBuffer;
			// A null buffer leaves nothing watched.
			if (watchedUndoRedoBuffer != null)
			{
				watchedUndoRedoBuffer.CanUndoChanged += undoRedoBuffer_Changed;
				watchedUndoRedoBuffer.CanRedoChanged += undoRedoBuffer_Changed;
			}
		}

		private void controller_UndoRedoBufferChanged(object sender, UndoRedoBufferChangeArgs e)
		{
			// Subscriptions are switched before refreshing, because the new buffer's CanUndo and
			// CanRedo may differ from those of the old buffer.
			WatchUndoRedoBuffer(e.NewBuffer);
			undoRedoBuffer_Changed(sender, e);
		}

		/// <summary>
		/// Updates the predicates on the thread of the editor.
		/// </summary>
		private void undoRedoBuffer_Changed(object sender, EventArgs e)
		{
			// Buffer events can arrive on another thread. BeginInvoke posts this same method to
			// the control's thread, where InvokeRequired is false and the update runs.
			if (InvokeRequired)
			{
				// Without a window handle nothing can be posted, so this update is dropped; the
				// next call to UpdateUIState catches up.
				if (IsHandleCreated)
					BeginInvoke(new EventHandler(undoRedoBuffer_Changed), sender, e);
				return;
			}
			UpdateUIState();
		}
		#endregion

		#region Actions
		private void action_Edit_Undo()
		{
			IUndoRedoBuffer undoRedoBuffer = controller.UndoRedoBuffer;
			// Checked again because the predicates are refreshed asynchronously and can lag behind
			// the buffer.
			if (undoRedoBuffer.CanUndo)
				undoRedoBuffer.Undo(controller);
		}

		private void action_Edit_Redo()
		{
			IUndoRedoBuffer undoRedoBuffer = controller.UndoRedoBuffer;
			if (undoRedoBuffer.CanRedo)
				undoRedoBuffer.Redo(controller);
		}

		private void action_Edit_Delete()
		{
			ISelection selection = controller.Selection;
			// Delete is done by replacing the selected range with an empty string through the
			// controller.
			if (!selection.IsEmpty)
				controller.ProcessText(selection.Start, selection.End, string.Empty);
		}
		#endregion
	}
}
