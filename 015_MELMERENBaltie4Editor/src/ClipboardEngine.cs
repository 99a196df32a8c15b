/*
 * Implements copy, cut, paste and delete for the editor's glyphs. Copy clones the glyphs and puts
 * two formats on the clipboard: a screenshot bitmap and a byte buffer in a private format. Paste
 * reads that private format, plain Unicode text, or a PNG chunk found in HTML data, and turns each
 * into icon code and glyphs. It then hands the glyphs to the editor's drag-and-drop engine so the
 * user places them. The glyphs of the drag in progress are kept in a field for DragDropFinished,
 * and each drag is wrapped in one undo operation.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.Drawing;
using System.Drawing.Imaging;

using MELMEREN.XUtility;
using MELMEREN.Windows.Forms;

using MELMEREN.Baltie4.Editor.Glyphs;
using MELMEREN.Baltie4.Editor.Glyphs.Data;
using MELMEREN.Baltie4.IconCode;

using static MELMEREN.SourceCode.UserData.DataObject;
using MELMEREN.SourceCode.UserData;
using MELMEREN.SourceCode;

using MELMEREN.IDE.Controls;
using MELMEREN.IDE.HtmlHelp;
using System.IO;


namespace MELMEREN.Baltie4.Editor
{
	using IconCode = MELMEREN.Baltie4.IconCode.IconCode;
	using DataObject = System.Windows.Forms.DataObject;

	public class ClipboardEngine
	{
		private BaltieEditorControl editor;
		/// <summary>
		/// Glyphs of the most recent drag started here; DragDropFinished reads them back.
		/// </summary>
		Glyph[] glyphs;
		/// <summary>
		/// Set by Copy when writing to the clipboard fails, so Cut keeps the glyphs.
		/// </summary>
		private bool clipboardWriteFailed;

		public ClipboardEngine(BaltieEditorControl editor)
		{
			this.editor = editor;
		}

		internal Glyph[] GetSelectedGlyphs() 
		{
			return editor.GetSelectedGlyphs();
		}

		/// <summary>
		/// Only a Move or Copy result notifies the glyphs, and only those still attached to an
		/// editor; the undo operation begun in StartDragDrop is closed in every case.
		/// </summary>
		private void DragDropFinished(DragDropFinishedArgs e)
		{
			SpecialDragDropEffects effects = e.Effects;
			bool canNotify = effects == SpecialDragDropEffects.Move || effects == SpecialDragDropEffects.Copy;
			if (canNotify)
			{
				AfterDragDropEventArgs args = new AfterDragDropEventArgs(glyphs, effects);
				foreach (Glyph g in glyphs)
					if (g.Editor != null) 
						g.AfterDragDrop(args);
			}
			editor.UndoRedoEngine.EndUndoRedoOperation();
		}

		/// <summary>
		/// Returns true when the private format holds data, when Unicode text is present, or when
		/// the HTML data carries a PNG chunk. Thread abort and interrupt exceptions are rethrown;
		/// any other failure is logged and counts as nothing to paste.
		/// </summary>
		public bool CanPaste()
		{
			try
			{
				IDataObject o = Clipboard.GetDataObject();
				// An empty clipboard gives no data object (under Mono): nothing to paste.
				if (o == null)
					return false;
				if (o.GetDataPresent("Baltie4EditorInternalExchange_1.1"))
					return o.GetData("Baltie4EditorInternalExchange_1.1") != null;
				if (o.GetDataPresent(DataFormats.UnicodeText,true))
					return true;
				if (GetPngCodeForDataObject(o) != null)
					return true;
			}
			catch (ThreadAbortException) {
				throw;
			}
			catch (System.Threading.ThreadInterruptedException) {
				throw;
			}
			catch (XThreadAbortException) {
				throw;
			}
			catch (Exception e) {
				ErrorReportingLogger.ReportNonfatalException(e);
			}
			return false;
		}

		/// <summary>
		/// Looks for a png file inside the HTML drag-and-drop data and returns the chunk read from
		/// it, or null when there is no HTML or no such file.
		/// </summary>
		public static byte[] GetPngCodeForDataObject(IDataObject o) 
		{
			if (o == null)
				throw new ArgumentNullException("o");
			if (o.GetDataPresent(DataFormats.Html))
			{
				Stream stream = HTMLHelpUtility.FindFileInDragDropHTMLFormat((string)o.GetData(DataFormats.Html),"png");
				if (stream != null)
					return PngFileGenerator.ReadChunk(stream);
			}
			return null;
		}

		/// <summary>
		/// The three formats are checked one after another, not as alternatives, so data carrying
		/// several of them goes through each matching branch. When a glyph editor is open, text
		/// goes to it instead of being turned into glyphs.
		/// </summary>
		public void Paste()
		{
			IDataObject o = null;
			try 
			{
				o = Clipboard.GetDataObject();
			}	
			catch (Exception ex) 
			{
				HandledExceptionForm.ShowHandledException(ex);
				return;
			}
			// An empty clipboard gives no data object (under Mono): nothing to paste.
			if (o == null)
				return;
			
			if (o.GetDataPresent("Baltie4EditorInternalExchange_1.1")) 
				ProcessIconCommands(o);

			if (o.GetDataPresent(DataFormats.UnicodeText,true)) 
			{
				if (editor.EditingGlyph != null)
				{
					editor.EditingGlyph.CurrentUIGlyphEditor.Paste();
				}
				else
				{
					ProcessUnicodeText(o);
				}
			}
			
			byte[] buffer = GetPngCodeForDataObject(o);
			if (buffer != null)
				ProcessByteArray(buffer);
		}

		/// <summary>
		/// Turns each line into icon commands. Leading whitespace gives one IndentCommand per
		/// started pair of whitespace characters, the rest of the line becomes one
		/// InlineCodeCommand, and every line, even an empty one, ends with an EndOfLineCommand. For
		/// example, three spaces followed by "x" give two indents, an inline "x" and an end of
		/// line.
		/// </summary>
		private void ProcessUnicodeText(IDataObject dataObject)
		{
			string text = (string)dataObject.GetData(DataFormats.UnicodeText);
			if (text == null || text.Length == 0) 
				text = string.Empty;
			
			string[] lines = XStringUtility.SplitToLines(text);

			IconCode code = new IconCode(null);
			foreach (string s in lines)
			{
				// i advances by two characters per indent: once inside the loop body and once in
				// the for header.
				int i = 0;
				for (; i < s.Length; i++)
				{
					if (!char.IsWhiteSpace(s,i))
						break;
					code.Icons.Add(new IndentCommand());
					i++;
					if (i >= s.Length || !char.IsWhiteSpace(s,i))
						break;
				}
				if (i < s.Length)
					code.Icons.Add(new InlineCodeCommand(s.Substring(i)));
				code.Icons.Add(new EndOfLineCommand());
			}
			StartDragDrop(code,IconCodeFragmentFlags.KeepSameIndent);
        }

		/// <summary>
		/// The private format is expected to hold a byte array.
		/// </summary>
		private void ProcessIconCommands(IDataObject dataObject)
		{            
			object o = dataObject.GetData("Baltie4EditorInternalExchange_1.1");
			if (o != null) 
			{
				byte[] buffer = (byte[]) o;
				ProcessByteArray(buffer);
			}		
		}

		/// <summary>
		/// Nothing happens when the buffer does not decode to a fragment.
		/// </summary>
		public void ProcessByteArray(byte[] buffer)
		{
			IconCodeFragment fragment = CodeFragmentGenerator.FromByteArray(buffer);
			if (fragment != null)
				StartDragDrop(fragment);
		}

		/// <summary>
		/// Uses the fragment's own IconCode when it has one. Otherwise the fragment must have
		/// methods, and the second of its available icon codes is used if there are at least two.
		/// </summary>
		public void StartDragDrop(IconCodeFragment iconCodeFragment)
		{
			if (iconCodeFragment == null)
				throw new ArgumentNullException("iconCodeFragment");

			if (iconCodeFragment != null && iconCodeFragment.IconCode != null)
			{
				StartDragDrop(iconCodeFragment.IconCode, iconCodeFragment.Flags);
			}
			else
			{
				if (iconCodeFragment.Methods.Count == 0)
					throw new InvalidOperationException("No data input");
				IconCode[] codes = iconCodeFragment.AvailableIconCodes;
				if (codes != null && codes.Length >= 2)
					StartDragDrop(codes[1],iconCodeFragment.Flags);
			}
		}

		/// <summary>
		/// Icons are cloned before the glyphs are built, so the dragged glyphs share no commands
		/// with the source code. An empty code starts no drag.
		/// </summary>
		public void StartDragDrop(IconCode iconCode, IconCodeFragmentFlags flags)
		{
			if (iconCode == null)
				throw new ArgumentNullException("iconCode");
			
			if (iconCode.Icons.Count == 0) return;
			editor.SetSelection(null,null);
			glyphs = new Glyph[iconCode.Icons.Count];
			int i = 0;
			foreach (IconCommand icon in (DataObjectCollection)iconCode.Icons)
			{   
				glyphs[i] = GlyphFactory.CreateInstance(icon.Clone());
				i++;
			}
			StartDragDrop(glyphs,flags);
		}

		public void StartDragDrop(Glyph[] glyphs)
		{
			StartDragDrop(glyphs,IconCodeFragmentFlags.None);
		}

		/// <summary>
		/// Opens an undo operation and starts a copy drag through the editor. DragDropFinished
		/// closes the operation, and when DoDragDrop returns true it is also closed here.
		/// </summary>
		public void StartDragDrop(Glyph[] glyphs,IconCodeFragmentFlags flags)
		{
			if (glyphs == null)
				throw new ArgumentNullException("glyphs");
			this.glyphs = glyphs;
			editor.UndoRedoEngine.BeginUndoRedoOperation();
			editor.DragDropClassEngine.suppressLimit = true;
			if (editor.DragDropEngine.DoDragDrop(
				new GlyphExchange(glyphs,null,true,true,flags).GetDataObject(),
				DragDropEffects.Copy,
				DragDropFinished))						
				editor.UndoRedoEngine.EndUndoRedoOperation();
            
		}

		/// <summary>
		/// Cut, delete and copy all require a non-empty selection.
		/// </summary>
		public bool CanCut()
		{
			return editor.SelectionLength > 0;
		}

		public bool CanDelete()
		{
			return editor.SelectionLength > 0;
		}

		public bool CanCopy()
		{
			return editor.SelectionLength > 0;
		}

		/// <summary>
		/// A fragment whose first glyph sits at index 0 is marked KeepSameIndent.
		/// </summary>
		internal static IconCodeFragmentFlags CheckFlags(Glyph[] glyphs)
		{
			if (glyphs != null && glyphs.Length > 0 && glyphs[0].Index == 0)                        
				return IconCodeFragmentFlags.KeepSameIndent;                            
			return IconCodeFragmentFlags.None;
		}

		/// <summary>
		/// The clipboard receives clones, while the screenshot is taken of the glyphs passed in. A
		/// clipboard write failure is shown to the user and recorded for Cut; any other failure is
		/// rethrown wrapped in an ApplicationException.
		/// </summary>
		public void Copy(Glyph[] glyphs)
		{
			if (glyphs != null) 
			{
				try 
				{					
					Glyph[] clone = BaltieEditorControl.CreateGlyphsClone(glyphs);

					if (clone == null || clone.Length == 0)
						return;

					//
					//Create code fragment for clipboard
					GlyphExchange glyphExchange = new GlyphExchange(clone,null,true,false,CheckFlags(glyphs));
					
					//
					//Create screenshot for clipboard
					Image screenShot = new GlyphScreenshotGenerator(editor.BackColor,editor.Font).CreateScreenshot(glyphs);					

					//
					//Create dataObject
					byte[] buffer = CodeFragmentGenerator.GenerateCodeFragment(glyphExchange.NewGlyphs, CheckFlags(glyphs));
					
					try 
					{
                        DataObject dataObject = new DataObject();                        

                        if (screenShot != null)
                            dataObject.SetData(DataFormats.Bitmap, true, screenShot);

						// With autoConvert false, the buffer is not offered as other formats.
						dataObject.SetData("Baltie4EditorInternalExchange_1.1",false,buffer);
						
						ClipboardUtility.SetDataObject(dataObject,true);
					}
					catch (Exception ex) 
					{
						clipboardWriteFailed = true;
						HandledExceptionForm.ShowHandledException(ex);
					}
				}
				catch (Exception exception) 
				{                    
					throw new ApplicationException(exception.Message,exception);
				}
			}
		}

		public void Copy()
		{
			Copy(GetSelectedGlyphs());
		}

		/// <summary>
		/// The flag is reset first because Copy only ever sets it. Delete is skipped when writing
		/// failed, so the glyphs are kept; an exception thrown by Copy skips Delete as well.
		/// </summary>
		public void Cut(Glyph[] glyphs) 
		{
			clipboardWriteFailed = false;
			Copy(glyphs);
			if (!clipboardWriteFailed)
				Delete(glyphs);		
		}

		public void Cut() 
		{
			Cut(GetSelectedGlyphs());
		}

		/// <summary>
		/// The selection is cleared only when something was removed.
		/// </summary>
		public bool Delete(Glyph[] glyphs) 
		{
			bool removed = editor.RemoveGlyphs(glyphs);
			if (removed) 
			{
				editor.SetSelection(null,null);
				return removed;			
			}
			return false;
		}

		public bool Delete()
		{
			return Delete(GetSelectedGlyphs());
		}
	}
}
