/*
 * Connects a text editor's gutter bar to the debugger markers in the editor's document. It mirrors
 * DebuggerMarker entries from the document's effect set into the gutter, paints an icon for each
 * one, and turns gutter clicks and F9 into calls to the subclass's ToggleBreakpoint. When the
 * document changes, the DocumentChanging handler unhooks the old document's marker events and
 * clears the gutter. The DocumentChanged handler then hooks the new document and adds its existing
 * markers. Dispose removes the keyboard controller and runs the changing handler to detach from
 * the current document before dropping its event subscriptions.
 */
using System;
using MELMEREN.SourceCode;
using MELMEREN.XUtility;
using MELMEREN.IDE.Services;
using MELMEREN.Windows.Forms.Editor;
using MELMEREN.TextDocument;

namespace MELMEREN.IDE.TextEditor {
	public abstract class AbstractTextEditorDocumentEditorSlot : DisposableObject {

		#region Debugger Support

		/// <summary>
		/// Static, so the service and icon indices are shared by every instance; they are filled on
		/// the first paint of a debugger marker.
		/// </summary>
		private static IMenuIconService menuIconService=null;
		private static int indexExecutionPoint;
		private static int indexCurrentFrame;
		private static int indexBreakpointUnresolved;
		private static int indexBreakpointActive;
		private static int indexBreakpointInactive;

		private readonly TextPointGutterBar gutterBar;
		private readonly PrivateKeyboardController keyboardController;

		public AbstractTextEditorDocumentEditorSlot(TextPointGutterBar gutterBar) {
			if(gutterBar==null) throw new ArgumentNullException("gutterBar");
			this.gutterBar=gutterBar;
			this.gutterBar.Paint+=new TextPointGutterBarPaintEventHandler(gutterBar_Paint);
			this.gutterBar.MouseClick+=new GutterBarMouseEventHandler(gutterBar_MouseClick);
			this.gutterBar.TextEditor.Controller.DocumentChanging+=new EventHandler(textEditor_Controller_DocumentChanging);
			this.gutterBar.TextEditor.Controller.DocumentChanged+=new EventHandler(textEditor_Controller_DocumentChanged);
			keyboardController=new PrivateKeyboardController(this);
			this.gutterBar.TextEditor.AddKeyboardController(keyboardController,-1);
		}

		protected override void Dispose(bool disposing) {
			if(disposing) {
				this.gutterBar.TextEditor.RemoveKeyboardController(this.keyboardController);
				// Reusing the changing handler detaches from the current document's marker set and
				// clears the gutter before the editor events are unsubscribed.
				textEditor_Controller_DocumentChanging(this,EventArgs.Empty);
				this.gutterBar.Paint-=new TextPointGutterBarPaintEventHandler(gutterBar_Paint);
				this.gutterBar.MouseClick-=new GutterBarMouseEventHandler(gutterBar_MouseClick);
				this.gutterBar.TextEditor.Controller.DocumentChanging-=new EventHandler(textEditor_Controller_DocumentChanging);
				this.gutterBar.TextEditor.Controller.DocumentChanged-=new EventHandler(textEditor_Controller_DocumentChanged);
			}

			base.Dispose (disposing);
		}

		public TextPointGutterBar GutterBar {
			get {
				return gutterBar;
			}
		}

		public void SetCursorCoordinates(TextCoordinates textCoords) {
			gutterBar.TextEditor.Controller.ProcessMovement(textCoords,false,false);
		}
		
		#endregion

		private void textEditor_Controller_DocumentChanging(object sender,EventArgs e) {
			// Runs before the swap, so Controller.Document is still the old document whose marker
			// handlers must be removed.
			Document doc=gutterBar.TextEditor.Controller.Document;
			if(doc!=null) {
				IMarkerSet set=doc.Effects;
				set.Added-=new MarkerChangeEventHandler(effects_Added);
				set.Removed-=new MarkerChangeEventHandler(effects_Removed);
				set.RepaintRequest-=new MarkerChangeEventHandler(effects_RepaintRequest);
				gutterBar.Clear();
			}
		}

		private void textEditor_Controller_DocumentChanged(object sender,EventArgs e) {
			Document doc=gutterBar.TextEditor.Controller.Document;
			if(doc!=null) {
				IMarkerSet set=doc.Effects;
				set.Added+=new MarkerChangeEventHandler(effects_Added);
				set.Removed+=new MarkerChangeEventHandler(effects_Removed);
				set.RepaintRequest+=new MarkerChangeEventHandler(effects_RepaintRequest);
				// Markers already present in the new document are shown at once; markers that are
				// not DebuggerMarker are ignored.
				for(int i=0,cnt=set.Count;i<cnt;++i) {
					DebuggerMarker m=set[i] as DebuggerMarker;
					if(m!=null) this.gutterBar.Add(m,m.ZOrder);
				}
			}
		}

		private void effects_Added(object sender,MarkerChangeEventArgs e) {
			DebuggerMarker dm=e.Marker as DebuggerMarker;
			if(dm!=null) gutterBar.Add(dm,dm.ZOrder);
		}
		
		private void effects_Removed(object sender,MarkerChangeEventArgs e) {
			DebuggerMarker dm=e.Marker as DebuggerMarker;
			if(dm!=null) gutterBar.Remove(dm);
		}

		private void effects_RepaintRequest(object sender,MarkerChangeEventArgs e) {
			// Only breakpoint markers trigger a repaint, and the whole gutter is invalidated.
			if(e.Marker as BreakpointMarker!=null) gutterBar.Invalidate();
		}
		
		private void gutterBar_Paint(object sender,TextPointGutterBarPaintEventArgs e) {
			if(!(e.TextPoint is DebuggerMarker)) return;
			// The first call looks up the icon service and resolves each icon index by name; later
			// calls reuse the cached values.
			if(menuIconService==null) {
				menuIconService=(IMenuIconService)XServiceManager.Services.GetService(typeof(IMenuIconService));
				indexExecutionPoint=menuIconService.Icons.GetImageIndex("Debugger.ExecutionPoint");
				indexCurrentFrame=menuIconService.Icons.GetImageIndex("Debugger.CurrentFrame");
				indexBreakpointUnresolved=menuIconService.Icons.GetImageIndex("Debugger.BreakpointNoSymbols");
				indexBreakpointActive=menuIconService.Icons.GetImageIndex("Debugger.Breakpoint");
				indexBreakpointInactive=menuIconService.Icons.GetImageIndex("Debugger.BreakpointInactive");
			}
			int imageIndex;
			BreakpointMarker bm=e.TextPoint as BreakpointMarker;
			if(bm!=null) {
				// Unresolved takes precedence over Enabled, so an unresolved enabled breakpoint
				// shows the no-symbols icon.
				if(bm.Unresolved) imageIndex=indexBreakpointUnresolved;
				else if(bm.Enabled) imageIndex=indexBreakpointActive;
				else imageIndex=indexBreakpointInactive;
			}
			else if(e.TextPoint is ExecutionPointMarker) imageIndex=indexExecutionPoint;
			else if(e.TextPoint is CurrentStackFrameMarker) imageIndex=indexCurrentFrame;
			else return;
			// Centres the icon vertically with a one-pixel offset: bounds Y 40, height 16 and a
			// 16-pixel image give y = 40 + 8 - 8 + 1 = 41.
			int y=e.Bounds.Y+e.Bounds.Height/2-menuIconService.Icons.ImageList.ImageSize.Height/2+1;
			menuIconService.Icons.ImageList.Draw(e.Graphics,e.Bounds.X,y,imageIndex);
		}

		private void gutterBar_MouseClick(object sender,GutterBarMouseEventArgs e) {
			ToggleBreakpoint(e.LineIndex);
		}

		/// <summary>
		/// Returns whether the toggle was handled; only a true result makes F9 report Processed.
		/// </summary>
		protected abstract bool ToggleBreakpoint(int bpTextCoordsLine);

		#region PrivateKeyboardController

		/// <summary>
		/// Claims F9 for breakpoint toggling and ignores all other keys and characters.
		/// </summary>
		private class PrivateKeyboardController : DisposableObject, IKeyboardController {
			private readonly AbstractTextEditorDocumentEditorSlot owner;

			public PrivateKeyboardController(AbstractTextEditorDocumentEditorSlot owner) {
				if(owner==null) throw new ArgumentNullException("owner");
				this.owner=owner;
			}

			#region IKeyboardController Members

			public bool IsAwaited(MELMEREN.Windows.Forms.Editor.TextEditor editor,System.Windows.Forms.Keys keyData) {
				switch(keyData) {
					case System.Windows.Forms.Keys.F9: return true;
				}
				return false;
			}

			public KeyboardProcessResult ProcessDown(MELMEREN.Windows.Forms.Editor.TextEditor editor,System.Windows.Forms.Keys keyData,bool alreadyProcessed) {
				// A key that an earlier controller already processed is left alone.
				if(!alreadyProcessed) switch(keyData) {
					case System.Windows.Forms.Keys.F9:
						// F9 toggles the breakpoint on the line that holds the text cursor.
						if(owner.ToggleBreakpoint(editor.Controller.TextCursor.Coordinates.Line)) return KeyboardProcessResult.Processed;
					break;
				}

				return KeyboardProcessResult.NotSpecial;
			}

			public KeyboardProcessResult ProcessUp(MELMEREN.Windows.Forms.Editor.TextEditor editor,System.Windows.Forms.Keys keyData,bool alreadyProcessed) {
				return KeyboardProcessResult.NotSpecial;
			}

			public bool IsAwaited(MELMEREN.Windows.Forms.Editor.TextEditor editor,char charCode,System.Windows.Forms.Keys modifierKeys) {
				return false;
			}

			public KeyboardProcessResult ProcessChar(MELMEREN.Windows.Forms.Editor.TextEditor editor,char charCode,System.Windows.Forms.Keys modifierKeys,bool alreadyProcessed) {
				return KeyboardProcessResult.NotSpecial;
			}

			#endregion
		}
		
		#endregion
	}
}
