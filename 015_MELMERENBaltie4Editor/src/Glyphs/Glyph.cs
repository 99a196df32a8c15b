/*
 * Implements the abstract base for one icon in the Baltie editor's icon-code grid. A glyph wraps a
 * single IconCommand, knows its row through a GlyphCollection and its owning BaltieEditorControl,
 * and measures, draws, hit-tests and edits itself. Input from the editor enters through the
 * internal Fire* methods, each of which runs a virtual On* hook first and then the public event
 * subscribers. Layout uses grid cells that default to 40 by 29 units: Width counts cells, and
 * Bounds sums the widths of the glyphs before this one in its row. Visual flags live in the State
 * bit set, whose setter repaints; painting runs FirePaint, DrawGlyph, then background, content and
 * shadow, and editing picks a UIGlyphEditor from per-editor caches built from
 * UIGlyphEditorAttribute.
 */
using System;
using System.Collections;
using System.CodeDom.Compiler;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Reflection;
using System.Windows.Forms;
using System.ComponentModel;
using MELMEREN.Win32;
using MELMEREN.Baltie4.IconCode;
using MELMEREN.Baltie4.Editor.Glyphs.Data;
using MELMEREN.Baltie4.Editor.Glyphs.Design;
using MELMEREN.Windows.Forms;
using MELMEREN.XUtility;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.Data;
using MELMEREN.Localization;
using MELMEREN.Tools.Utility;
using System.Text;
using System.CodeDom;
using MELMEREN.IDE.TextEditor;
using MELMEREN.CodeCompletion;
using DrawTextFlags = MELMEREN.Win32.Utilities.DrawTextFlags;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	[Serializable]
	public abstract partial class Glyph : DisposableObject, ICloneable
	{
		/// <summary>
		/// Keys into Editor.DesignerVariables. For the extended-command key, every check in this
		/// class treats a missing entry as enabled and only an explicit false as disabled.
		/// </summary>
		public const string BehaviorExtendedCommandEnabledKey = "Behavior.ExtendedCommandEnabled";
		public const string BehaviorAllowCommentSelectionKey = "Behavior.AllowCommentSelection";
		public const string BehaviorAllowFindAndReplaceKey = "Behavior.AllowFindAndReplace";
		
		public abstract int ImageIndex
		{
			get;
		}

		/// <summary>
		/// Returns false for a null glyph; otherwise this glyph's IconCommand compares itself with
		/// the other glyph's command under the given settings.
		/// </summary>
		public virtual bool Matchs(Glyph glyph, IconCommandMatchSettings settings)
		{
			if (glyph == null)
			{
				return false;
			}

			return IconCommand.Matchs(glyph.IconCommand, settings);
		}

		
		protected internal virtual Color DragCancelCrossColor
		{
			get { return GraphicsTheme.DarkDarkGray; }
		}

		/// <summary>
		/// A null value comes back unchanged. The value is rewritten only when the project service
		/// exists and its current template asks for URI paths: Uri.TryCreate with
		/// RelativeOrAbsolute yields the Uri's string form, and if parsing fails each backslash
		/// becomes a doubled forward slash, so a\b becomes a//b. In every other case the input is
		/// returned as is.
		/// </summary>
		public static string FormatFilePathURI(string value)
		{
			if (value == null)
			{
				return value;
			}
			else
			{
				// The service lookup can yield null, which is why each link of the template chain
				// is checked before FormatPathAsURI is read.
				IIconCodeProjectService projectService = (IIconCodeProjectService)XServiceManager.Services[typeof(IIconCodeProjectService)];

				if (projectService != null &&
					projectService.CurrentTemplate != null &&
					projectService.CurrentTemplate.ProjectTemplate != null &&
					projectService.CurrentTemplate.ProjectTemplate.FormatPathAsURI)
				{
					Uri uri;
					if (Uri.TryCreate(value, UriKind.RelativeOrAbsolute, out uri))
					{
						return uri.ToString();
					}
					else
					{
						return value.Replace("\\", "//");
					}
				}
				else
				{
					return value;
				}
			}
		}

		protected internal virtual void ValidateDragDropType(ValidateDragDropTypeEventArgs args)
		{
		}

		protected internal virtual void AfterDragDrop(AfterDragDropEventArgs args)
		{
		}

		/// <summary>
		/// Empty hooks called around inserting dropped glyphs; because the position, index and
		/// line-number values are passed by ref, an override can change what the caller uses after
		/// the call.
		/// </summary>
		protected internal virtual void DragDropAfterInsert(
			BaltieEditorControl editor,
			DragEventArgs e,
			ref int iter,
			ref Point location,
			ref int index,
			Glyph[] newGlyphs,
			ref bool moveLineNumbers,
			IconCodeFragmentFlags flags)
		{
		}

		protected internal virtual void DragDropBeforeInsert(
			BaltieEditorControl editor,
			DragEventArgs e,
			ref int iter,
			ref Point location,
			ref int index,
			Glyph[] newGlyphs,
			ref bool moveLineNumbers,
			IconCodeFragmentFlags flags)
		{
		}

		/// <summary>
		/// Set while Remove is running, so a nested call to Remove on this same glyph returns at
		/// once instead of removing twice.
		/// </summary>
		bool removing;

		/// <summary>
		/// Detaches the glyph from its collection if it has one; a glyph with no collection is left
		/// alone. The finally block clears the flag even when the collection throws, so a later
		/// call is not blocked.
		/// </summary>
		public void Remove()
		{
			try
			{
				if (removing == true)
				{
					return;
				}
            
				removing = true;
            
				if (GlyphCollection != null)
				{
					GlyphCollection.Remove(this);
				}
			}
			finally
			{
				removing = false;
			}
		}

		/// <summary>
		/// Puts glyph at this glyph's position and then removes this one. The index is read before
		/// anything moves; glyph is first taken out of any collection holding it, then inserted,
		/// then this glyph is removed. With an undo engine the three steps form one undo operation.
		/// Example: in [A, B, C], B.ReplaceWith(X) for a free X inserts at 1 giving [A, X, B, C],
		/// then removes B, leaving [A, X, C]. Throws ArgumentException when this glyph is in no
		/// collection.
		/// </summary>
		public void ReplaceWith(Glyph glyph)
		{
			if (glyph == null)
			{
				throw new ArgumentNullException("glyph");
			}

			int index = Index;

			if (GlyphCollection != null)
			{
				BaltieEditorControl editor = Editor;
				bool undo = editor != null && editor.UndoRedoEngine != null;
                
				if (undo == true)
				{
					editor.UndoRedoEngine.BeginUndoRedoOperation();
				}

				// Taking glyph out first keeps it from staying in its old collection once inserted
				// here.
				glyph.Remove();
				GlyphCollection.Insert(index, glyph);

				Remove();

				if (undo == true)
				{
					editor.UndoRedoEngine.EndUndoRedoOperation();
				}
			}
			else
			{
				throw new ArgumentException("this.GlyphCollection cannot be null");
			}
		}

		/// <summary>
		/// Menu items shared by every glyph and every editor; OnBuildContextMenu creates them the
		/// first time it runs.
		/// </summary>
		static MenuItem miEditGlyph;
		static MenuItem miConvertToExtendedVersion;
		/// <summary>
		/// Plain object used as the key under which the context menu's Memorizer remembers which
		/// glyph the Edit item acts on.
		/// </summary>
		static object contextMenuEditableGlyph;

		/// <summary>
		/// Handler for the convert item. It walks from the clicked item to its ContextMenu and the
		/// BaltieEditorControl that showed it, then converts the first selected glyph if it is
		/// extendable. BeginUpdate and EndUpdate bracket the conversion, and the finally block
		/// ensures EndUpdate runs even if conversion throws.
		/// </summary>
		static void OnConvertToExtendedVersion(object sender, EventArgs e)
		{
			Glyph[] glyphs = ((BaltieEditorControl)((ContextMenu)((MenuItem)sender).Parent).SourceControl).ContextMenuStrategy.GetActualGlyphs();

			if (glyphs != null && glyphs[0] != null)
			{
				Glyph glyph = glyphs[0];
				if (glyph is IExtendableGlyph)
				{
					BaltieEditorControl editor = glyph.Editor;
					editor.BeginUpdate();
					try
					{
						((IExtendableGlyph)glyph).ConvertToExtendedVersion();
					}
					finally
					{
						editor.EndUpdate();
					}
				}
			}
		}

		/// <summary>
		/// Handler for the Edit item. Instead of reading the current selection it uses the glyph
		/// stored in the memo by OnBuildContextMenu, and does nothing if none is stored.
		/// </summary>
		static void OnEditGlyph(object sender, EventArgs e)
		{
			Glyph glyph = (Glyph)((BaltieEditorControl)((ContextMenu)((MenuItem)sender).Parent).SourceControl).ContextMenuStrategy.Memorizer.GetMemo(contextMenuEditableGlyph);
			if (glyph != null)
			{
				glyph.BeginEdit();
			}
		}

		#region Static constructor

		/// <summary>
		/// Runs once before the type is first used, creating the memo key and initializing
		/// GraphicsTheme, whose colours and brushes the drawing code reads.
		/// </summary>
		static Glyph()
		{
			contextMenuEditableGlyph = new object();

			GraphicsTheme.Initialize();
		}

		#endregion

		#region Construction / Destruction

		/// <summary>
		/// Binds the command through AssignCommand. Clone creates copies by reflection through a
		/// constructor of exactly this shape, so derived classes need one too.
		/// </summary>
		public Glyph(IconCommand command)
		{
			AssignCommand(command);
		}

		#endregion

		#region Events

		#region Enter

		EventHandler onEnter;

		#region public event EventHandler Enter

		/// <summary>
		/// Add and remove lock on the glyph instance via MethodImplOptions.Synchronized, so
		/// concurrent subscriptions cannot lose handlers; the other events here follow the same
		/// pattern.
		/// </summary>
		public event EventHandler Enter
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { onEnter += value; }

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { onEnter -= value; }
		}

		#endregion

		#endregion

		#region Leave

		EventHandler onLeave;

		#region public event EventHandler Leave

		public event EventHandler Leave
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { onLeave += value; }

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { onLeave -= value; }
		}

		#endregion

		#endregion

		#region KeyDown

		/// <summary>
		/// Lets subclasses stop AfterInsertedFromTable from generating and inserting documentation
		/// glyphs after a lone inserted glyph.
		/// </summary>
		protected virtual bool AutoExpandExtendedGlyphs
		{
			get
			{
				return true;
			}
		}


		/// <summary>
		/// Called with the glyphs just inserted. It acts only when persistant and focus are both
		/// true and the glyph is in an editor: it activates this glyph and takes the best UI
		/// editor. If that editor is the form editor hosting DynamicHelpEditor and the command
		/// counts as extended, a lone inserted glyph is expanded into documentation glyphs instead
		/// of being edited; any other editor starts editing directly.
		/// </summary>
		public virtual void AfterInsertedFromTable(bool focus, bool persistant, Glyph[] glyphsx)
		{
			if (persistant == true)
			{
				if (focus == true && Editor != null)
				{
					// A missing Behavior.EditAfterEditing entry counts as true.
					if (Editor.DesignerVariables["Behavior.EditAfterEditing"] == null || (bool)Editor.DesignerVariables["Behavior.EditAfterEditing"])
					{
						Activate();
						UIGlyphEditor editor = GetBestEditor;
						if (editor != null)
						{
							// Commands that are not extendable count as extended here, so they
							// also take the documentation branch.
							bool ipc = IconCommand is IExtendableCommand ? ((IExtendableCommand)IconCommand).IsExtended.Value : true;

							if (ipc == true && editor is UIFormEditor && ((UIFormEditor)editor).UIEditorControl is DynamicHelpEditor)
							{
								// Expansion happens only when exactly one glyph was inserted; with
								// more, or with none, nothing further is done on this branch.
								if (glyphsx != null && glyphsx.Length == 1 &&
									this.AutoExpandExtendedGlyphs == true)
								{
									XmlDocumentationDynamicHelpProvider idhp = new XmlDocumentationDynamicHelpProvider();
									idhp.TemplateCategoryConstraint = IconCommand.CurrentTemplateCategory;
									idhp.Initialize(this, false);
									Glyph[] glyphs = new XmlDocumentationDynamicHelpGenerator(this, idhp).CreateGlyphs(false);

									// The generated glyphs go directly after this one in the same
									// row, and a GlyphCollectionEditor over them is then asked to
									// EditNext.
									GlyphCollection.InsertRange(Index + 1, glyphs);

									new GlyphCollectionEditor(
										this.Editor,
										glyphs
										).EditNext();
								}
							}
							else
							{
								BeginEdit(editor);
							}
						}
					}
				}
			}
		}

		#region public event KeyEventHandler KeyDown

		KeyEventHandler onKeyDown;

		/// <summary>
		/// Occurs when key is down.
		/// </summary>
		public event KeyEventHandler KeyDown
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { onKeyDown += value; }

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { onKeyDown -= value; }
		}

		#endregion

		/// <summary>
		/// The default ignores the point and opens the best editor; overrides can use the logical
		/// point to choose which part of the glyph to edit.
		/// </summary>
		protected virtual void FindAndBeginEdit(Point mousePosition)
		{
			BeginEdit();
		}

		/// <summary>
		/// Handles keys only inside an editor and only when no earlier handler claimed them: F2 or
		/// Return starts editing, F3 converts to the extended form, F1 opens help for the command's
		/// keyword, and F6 searches for examples of this command.
		/// </summary>
		protected virtual void OnKeyDown(KeyEventArgs e)
		{
			if (Editor != null && !e.Handled)
			{
				if (e.KeyData == Keys.F2 || e.KeyData == Keys.Return)
				{
					// A key press has no mouse coordinates, so the cursor's screen position is
					// converted to client and then logical coordinates, giving FindAndBeginEdit
					// the same kind of point a double-click would.
					Point mousePosition = Control.MousePosition;
					mousePosition = Editor.PointToClient(mousePosition);
					mousePosition = editor.ViewportToLogical(mousePosition);
					FindAndBeginEdit(mousePosition);
					e.Handled = true;
				}
				else if (e.KeyData == Keys.F3)
				{
					// An explicit false for the extended-command setting disables F3 entirely,
					// leaving the key unhandled.
					if (Editor != null && Editor.DesignerVariables[Glyph.BehaviorExtendedCommandEnabledKey] != null && !(bool)Editor.DesignerVariables[Glyph.BehaviorExtendedCommandEnabledKey])
					{
						return;
					}

					// Conversion runs only when the command is not yet extended; e.Handled is set
					// only after conversion returns without throwing.
					if (this is IExtendableGlyph && !((IExtendableGlyph)this).IconCommand.IsExtended.Value)
					{
						Editor.BeginUpdate();
						try
						{
							((IExtendableGlyph)(this)).ConvertToExtendedVersion();
							e.Handled = true;
						}
						finally
						{
							Editor.EndUpdate();
						}
					}
				}
				else if (e.KeyData == Keys.F1)
				{
					ApplicationManager.ShowHelp(IconCommand.HelpKeyword, Editor);
					e.Handled = true;
				}
				else if (e.KeyData == Keys.F6)
				{
					new SearchExamplesEngine(Editor.ClipboardEngine).SearchFor(IconCommand, Editor);
					e.Handled = true;
					
				}
			}
		}

		/// <summary>
		/// The virtual hook runs before external subscribers, so a handled flag set by a subclass
		/// is already visible to them.
		/// </summary>
		internal void FireKeyDown(KeyEventArgs e)
		{
			OnKeyDown(e);
			if (onKeyDown != null) onKeyDown(this, e);
		}

		#endregion

		#region KeyUp

		#region public event KeyEventHandler KeyUp

		KeyEventHandler onKeyUp;

		/// <summary>
		/// Occurs when key is up.
		/// </summary>
		public event KeyEventHandler KeyUp
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { onKeyUp += value; }

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { onKeyUp -= value; }
		}

		#endregion

		#endregion

		#region MouseUp

		#region public event MouseEventHandler MouseUp

		MouseEventHandler onMouseUp;

		/// <summary>
		/// Occurs when a mouse button is released above the glyph.
		/// </summary>
		public event MouseEventHandler MouseUp
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { onMouseUp += value; }

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { onMouseUp -= value; }
		}

		#endregion

		protected virtual void OnMouseUp(MouseEventArgs e)
		{
		}

		internal void FireMouseUp(MouseEventArgs e)
		{
			OnMouseUp(e);
			if (onMouseUp != null) onMouseUp(this, e);
		}

		#endregion

		#region MouseDown

		MouseEventHandler onMouseDown;

		public event MouseEventHandler MouseDown
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { onMouseDown += value; }

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { onMouseDown -= value; }
		}

		#endregion

		#region MouseMove

		MouseEventHandler onMouseMove;

		public event MouseEventHandler MouseMove
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { onMouseMove += value; }

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { onMouseMove -= value; }
		}

		protected virtual void OnMouseMove(MouseEventArgs e)
		{
		}

		/// <summary>
		/// A left double-click on an editable glyph starts editing at the click point, passed on as
		/// e.X and e.Y.
		/// </summary>
		protected virtual void OnMouseDown(MouseEventArgs e)
		{
			if (this.Editable &&
				e.Button == System.Windows.Forms.MouseButtons.Left &&
				e.Clicks == 2
				)
			{
				FindAndBeginEdit(new Point(e.X, e.Y));
			}
		}

		internal void FireMouseDown(MouseEventArgs e)
		{
			OnMouseDown(e);
			if (onMouseDown != null) onMouseDown(this, e);
		}

		internal void FireMouseMove(MouseEventArgs e)
		{
			OnMouseMove(e);
			if (onMouseMove != null) onMouseMove(this, e);
		}

		#endregion


		protected virtual void OnKeyUp(KeyEventArgs e)
		{
		}

		internal void FireKeyUp(KeyEventArgs e)
		{
			OnKeyUp(e);
			if (onKeyUp != null) onKeyUp(this, e);
		}

		/// <summary>
		/// Holds a meaningful value only while FirePaint is running; it is reset to Default
		/// afterwards.
		/// </summary>
		protected DrawGlyphState DrawingState
		{
			get { return drawingState; }
		}

		/// <summary>
		/// Renders the glyph into a new bitmap one grid cell in size, 40 by 29 with the default
		/// grid, with the hot spot at its centre, (20, 14) after integer division. The paint
		/// rectangle is GridWidth wide, so for a wider glyph only the part inside the bitmap is
		/// kept. Both round-end flags and DrawDragDropImage are forced on, which makes
		/// DrawBackground fill a transparent glyph with the editor's or a black background. The
		/// caller owns and disposes the bitmap.
		/// </summary>
		public virtual Bitmap CreateDragDropImage(Control control, out Point hotSpot)
		{
			if (control == null)
			{
				throw new ArgumentNullException("control");
			}

			Bitmap bitmap = new Bitmap(EditorGridWidth, EditorGridHeight);

			hotSpot = new Point(bitmap.Width / 2, bitmap.Height / 2);

			using (Graphics g = Graphics.FromImage(bitmap))
			{
				g.Clear(Color.Transparent);

				FirePaint(new DrawGlyphEventArgs(
					g,
					this,
					new Rectangle(0, 0, GridWidth, EditorGridHeight),
					control.Font,
					State | DrawGlyphState.DrawLeftRound | DrawGlyphState.DrawRightRound | DrawGlyphState.DrawDragDropImage,
					0,
					0));
			}

			return bitmap;
		}

		protected virtual void OnEnter(EventArgs e)
		{
		}

		internal void FireEnter(EventArgs e)
		{
			OnEnter(e);
			if (onEnter != null) onEnter(this, e);
		}

		/// <summary>
		/// Leaving a glyph while it is being edited cancels the edit.
		/// </summary>
		protected virtual void OnLeave(EventArgs e)
		{
			if (IsEditing)
			{
				EndEdit(true);
			}
		}

		internal void FireLeave(EventArgs e)
		{
			OnLeave(e);
			if (onLeave != null) onLeave(this, e);
		}

		#endregion

		#region DesignMode

		/// <summary>
		/// The flag is stored on the IconCommand; the setter writes it and calls
		/// OnDesignModeChanged only when the value actually changes.
		/// </summary>
		public bool DesignMode
		{
			get { return IconCommand.DesignMode; }
			set
			{
				if (DesignMode != value)
				{
					IconCommand.DesignMode = value;
					OnDesignModeChanged();
				}
			}
		}

		protected internal virtual void InitializeUIGlyphEditor(UIGlyphEditor
			glyphEditor)
		{
			
		}

		protected virtual void OnDesignModeChanged()
		{
		}

		#endregion

		#region IconCommand

		IconCommand iconCommand;

		public IconCommand IconCommand
		{
			get { return iconCommand; }
		}

		#endregion

		#region Brushes

		#region Back

		/// <summary>
		/// Cached brushes are not serialized; a deserialized glyph rebuilds them on first use.
		/// </summary>
		[NonSerialized]
		Brush backBrush;
		[NonSerialized]
		Color backBrushColor;

		/// <summary>
		/// Lazily builds a SolidBrush for the current BackColor and rebuilds it when BackColor
		/// differs from the colour it was made with. The check is repeated inside the lock so two
		/// threads cannot both dispose and replace the brush. Because BackColor depends on
		/// adornment, comment and high-contrast state, the brush follows those changes without an
		/// explicit reset.
		/// </summary>
		protected internal Brush BackBrush
		{
			get
			{
				if (backBrush == null || backBrushColor != BackColor)
				{
					lock (this)
					{
						if (backBrush == null || backBrushColor != BackColor)
						{
							if (backBrush != null)
							{
								backBrush.Dispose();
							}

							backBrushColor = BackColor;
							backBrush = new SolidBrush(backBrushColor);
						}
					}
				}

				return backBrush;
			}
		}

		#endregion

		#region Fore

		[NonSerialized]
		Brush foreBrush;
		[NonSerialized]
		Color foreBrushColor;

		/// <summary>
		/// Same lazy cache as BackBrush, keyed on ForeColor.
		/// </summary>
		protected internal Brush ForeBrush
		{
			get
			{
				if (foreBrush == null || foreBrushColor != ForeColor)
				{
					lock (this)
					{
						if (foreBrush == null || foreBrushColor != ForeColor)
						{
							if (foreBrush != null)
							{
								foreBrush.Dispose();
							}

							foreBrushColor = ForeColor;
							foreBrush = new SolidBrush(foreBrushColor);
						}
					}
				}

				return foreBrush;
			}
		}

		#endregion


		/// <summary>
		/// Disposes both cached brushes under the lock the getters use; the next getter call
		/// recreates them.
		/// </summary>
		protected void DestroyBrushes()
		{
			lock (this)
			{
				if (backBrush != null)
				{
					backBrush.Dispose();
				}
				backBrush = null;

				if (foreBrush != null)
				{
					foreBrush.Dispose();
				}
				foreBrush = null;
			}
		}

		#endregion

		#region Colors

		/// <summary>
		/// Default fill colour; BackColor compares against it to show white instead in
		/// high-contrast mode.
		/// </summary>
		public static readonly Color DefaultBackColor = Color.FromArgb(255, 190, 0);

		Color backColor = Glyph.DefaultBackColor;
		Color foreColor = Color.Black;

		/// <summary>
		/// Resolved in order: a non-transparent AdornmentBackColor wins; otherwise a commented
		/// glyph with a border shows GraphicsTheme.DarkGray; otherwise in high-contrast mode the
		/// default colour is shown as white; otherwise the stored colour. The setter only stores
		/// the base colour, so a change stays invisible while an adornment or the commented look
		/// applies.
		/// </summary>
		public virtual Color BackColor
		{
			get
			{
				if (adornmentBackColor != Color.Transparent)
				{
					return adornmentBackColor;
				}
				else if (IsCommented == true && (State & DrawGlyphState.Border) != 0)
				{
					return GraphicsTheme.DarkGray;
				}
				else
				{
					if (SystemInformation.HighContrast && backColor == DefaultBackColor)
					{
						return Color.White;
					}
					return backColor;
				}
			}
			// A new value drops the cached brushes and repaints; setting the same value does
			// nothing.
			set
			{
				lock (this)
				{
					if (value != backColor)
					{
						backColor = value;
						DestroyBrushes();
						Invalidate();
					}
				}
			}
		}

		public virtual Color ForeColor
		{
			get
			{
				return foreColor;
			}
			set
			{
				lock (this)
				{
					if (value != foreColor)
					{
						foreColor = value;
						DestroyBrushes();
						Invalidate();
					}
				}
			}
		}

		#endregion

		#region Width

		/// <summary>
		/// Width counted in grid cells, so 1 is one cell; GridWidth converts it to units.
		/// </summary>
		double width = 1;
		bool _needRemeasure = true;

		protected void RemeasureGlyph()
		{
			NeedRemeasure = true;
		}

		/// <summary>
		/// Outside an editor the width is measured at once with a screen Graphics; inside one the
		/// glyph is only flagged and the editor measures it.
		/// </summary>
		public void Measure()
		{
			if (Editor == null)
			{
				SetWidth(MeasureGlyph());
			}
			else
			{
				NeedRemeasure = true;
			}
		}

		/// <summary>
		/// Graphics.FromHwnd(IntPtr.Zero) gives a desktop-based Graphics, disposed as soon as the
		/// measurement is taken.
		/// </summary>
		protected double MeasureGlyph()
		{
			using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
			{
				return MeasureGlyph(g);
			}
		}

		/// <summary>
		/// Returns the width in grid cells; the base glyph is one cell wide.
		/// </summary>
		protected internal virtual double MeasureGlyph(Graphics g)
		{
			return 1;
		}

		#region public event DrawGlyphEventHandler Paint

		DrawGlyphEventHandler painting;

		public event DrawGlyphEventHandler Paint
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				painting += value;
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				painting -= value;
			}
		}

		#endregion

		public event EventHandler ToolTipChanged;

		/// <summary>
		/// Raised from OnCommandChanged when the command reports error changes, so listeners can
		/// refresh the tooltip text.
		/// </summary>
		protected void OnToolTipChanged(EventArgs e)
		{
			if(ToolTipChanged != null)
				ToolTipChanged(this, e);
		}

		/// <summary>
		/// Width in units, truncated: a Width of 2.5 on a 40-unit grid gives (int)100.0 = 100, and
		/// 1.33 gives (int)53.2 = 53.
		/// </summary>
		public int GridWidth
		{
			get { return (int)(Width * EditorGridWidth); }
		}

		public double Width
		{
			get { return width; }
		}

		/// <summary>
		/// Setting true asks the editor to remeasure this glyph, but only when the editor exists,
		/// is not disposed and has a window handle; otherwise the flag just stays set.
		/// </summary>
		internal bool NeedRemeasure
		{
			get { return _needRemeasure; }

			set
			{
				lock (this)
				{
					_needRemeasure = value;
					if (value == true && editor != null && !editor.IsDisposed && editor.IsHandleCreated)
					{
						editor.RemeasureGlyph(this);
					}
				}
			}
		}

		/// <summary>
		/// Stores the measured width; Clone copies width directly without going through this
		/// method.
		/// </summary>
		protected internal virtual void SetWidth(double newWidth)
		{
			width = newWidth;
		}

		#endregion

		#region Editable

		/// <summary>
		/// Gets a boolean value indicating whether glyph is editable
		/// </summary>
		public virtual bool Editable
		{
			// Editing is refused in read-only or viewer mode and when the extended-command setting
			// is explicitly false; otherwise the command decides through SupportsDynamicHelp.
			get
			{
				if (Editor != null)
				{
					if (Editor.IsReadOnly || Editor.IsViewerMode)
					{
						return false;
					}
				}

				if (Editor != null && Editor.DesignerVariables[Glyph.BehaviorExtendedCommandEnabledKey] != null && !(bool)Editor.DesignerVariables[Glyph.BehaviorExtendedCommandEnabledKey])
				{
					return false;
				}
				return this.IconCommand.SupportsDynamicHelp;
			}
		}

		#endregion

		#region EditingGlyph

		/// <summary>
		/// The editor's currently edited glyph, which may be a different glyph; null outside an
		/// editor.
		/// </summary>
		public Glyph EditingGlyph
		{
			get
			{
				if (editor != null)
				{
					return editor.EditingGlyph;
				}
				return null;
			}
		}

		#endregion

		#region ToolTip

		#region CreateTooltip

		/// <summary>
		/// Builds the markup tooltip. With errors, a bold red block lists compiler errors and
		/// warnings and then syntax errors, one per line, before the command's tooltip text,
		/// dynamic help, group preview and the localized usage hint. Without errors the same parts
		/// follow without the error block.
		/// </summary>
		protected void CreateTooltip(StringBuilder builder)
		{
			IconCommand command = IconCommand;
			if (command == null)
				return;
			// Counts the error texts written so far; it decides whether a newline precedes the
			// next entry and whether the style-reset markup is appended.
			int position = 0;

			if (command.HasSyntaxError || command.HasError || command.HasWarning)
			{
				// The backslash-delimited markup switches style and colour; each error text passes
				// through MarkupStringPainterBase.EscapeString before being inserted into it.
				builder.Append("\\style:Bold\\\\color:Red\\");
				if (command.HasError || command.HasWarning)
					foreach (CompilerError error in command.Errors)
					{
						if (position++ > 0)
							builder.Append(Environment.NewLine);

						string errtext = error.ErrorText;
						if (errtext != null)
							builder.Append(MarkupStringPainterBase.EscapeString(errtext));
						else
							position--;
					}

				if (command.HasSyntaxError)
					foreach (Baltie4.IconCode.SyntaxError error in command.SyntaxErrors)
					{
						if (position++ > 0)
							builder.Append(Environment.NewLine);

						string errtext = error.ErrorText;
						if (errtext != null)
							builder.Append(MarkupStringPainterBase.EscapeString(errtext));
						else
							position--;
					}

				// Colour and style are reset before the normal tooltip text only when at least one
				// entry was counted.
				if (position > 0)
				{
					builder.Append("\\color:Black\\\\style:Regular\\");
					builder.Append(Environment.NewLine);
				}

				builder.Append(command.ToolTip);
				FormatDynamicHelpContent(builder);
				GroupIconPreview(builder);
				builder.Append(LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.Glyph.HowToUseThisIcon"));
			}
			else
			{
				// Without errors, dynamic help is only formatted inside an editor;
				// FormatDynamicHelpContent also returns early without one.
				builder.Append(command.ToolTip);
				if (Editor != null)
				{
					FormatDynamicHelpContent(builder);
				}
				GroupIconPreview(builder);
				builder.Append(LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.Glyph.HowToUseThisIcon"));
			}
		}

		#endregion

		#region FormatDynamicHelpContent

		/// <summary>
		/// Single-entry cache shared by all glyphs: the weak reference names the glyph whose help
		/// header was formatted last, and lastFormattedMessage holds that text, so repeated tooltip
		/// reads for the same glyph skip rebuilding it. The weak reference does not keep that glyph
		/// alive.
		/// </summary>
		static WeakReference fdhcReference = new WeakReference(null);
		static string lastFormattedMessage;

		protected virtual void GroupIconPreview(StringBuilder builder)
		{
		}

		/// <summary>
		/// Rebuilt from CreateTooltip on every read, which may reuse the cached dynamic help
		/// header.
		/// </summary>
		[Browsable(false)]
		public virtual string ToolTip
		{
			get
			{
				StringBuilder builder = new StringBuilder();
				CreateTooltip(builder);
				return builder.ToString();
			}
		}

		#region FormatDynamicHelpContent

		/// <summary>
		/// Three cases. With no dynamic help or no editor, the cache is pointed at this glyph with
		/// no text. For a glyph other than the last one, an XML documentation provider is
		/// initialized and, if it finds a code-completion object, a header for it is formatted,
		/// cached and appended. For the same glyph as last time, any cached text is appended.
		/// </summary>
		void FormatDynamicHelpContent(StringBuilder builder)
		{
			
			
			if(IconCommand.DynamicHelp == null || IconCommand.DynamicHelp.Length == 0 || Editor == null)
			{
				fdhcReference.Target = this;
				lastFormattedMessage = null;
				return;
			}
			else if (fdhcReference.Target != this)
			{
				IDynamicHelpProvider xmlIDHP = new XmlDocumentationDynamicHelpProvider();
				try
				{
					// An initialization failure leaves the cache untouched and adds nothing to the
					// tooltip.
					xmlIDHP.Initialize(this, true);
				}
				catch (Exception)
				{
					return;
				}

				if (xmlIDHP.CurrentCCObject != null)
				{
					StringBuilder csb = new StringBuilder();
					csb.Append(Environment.NewLine);
					CodeCompletionUIFormatting.FormatHeader(
						csb,
						new ObjectResolutionItem(
							xmlIDHP.CurrentCCObject,
							MELMEREN.CodeCompletion.TypeSubstitutionMap.EmptyMap
							),
						-1,
						-1,
						false,
						true);
					lastFormattedMessage = csb.ToString();
					csb = null;
					

					builder.Append(lastFormattedMessage);
				}
				// Recorded even when no header was produced, so the next call for this glyph does
				// not initialize the provider again.
				fdhcReference.Target = this;
			}
			else if (lastFormattedMessage != null)
			{
				builder.Append(lastFormattedMessage);
			}
		}

		#endregion

		#endregion

		#region ToolTip

		#endregion

		[Browsable(false)]
		public virtual System.Windows.Forms.Cursor Cursor
		{
			get { return BaltieCursors.HandHold; }
		}

		/// <summary>
		/// True only when the editor's current editing glyph is this very instance.
		/// </summary>
		public bool IsEditing
		{
			get { return EditingGlyph == this; }
		}

		#endregion

		#region GetPanicGlyph

		/// <summary>
		/// Reads the integer stored under type + ".Level", such as "Brace.Level"; a missing entry
		/// or a level of zero or less gives false.
		/// </summary>
		protected bool TestParenthesis(string type, ValidateSelectionArgs e)
		{
			string level_id = type + ".Level";
			if (e.Properties[level_id] != null)
			{
				int level = (int)e.Properties[level_id];
				if (level > 0)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// While any brace, round-bracket or square-bracket level is open, this glyph does not
		/// become LastGlyph, so the selection end is not moved inside an open pair.
		/// </summary>
		protected internal virtual void ValidateSelection(ValidateSelectionArgs e)
		{
			if (TestParenthesis("Brace", e) == true ||
				TestParenthesis("RoundBracket", e) == true ||
				TestParenthesis("SquareBracket", e) == true)
			{
				return;
			}


			e.LastGlyph = this;

			return;
		}

		#endregion

		#region CanInsertBefore

		/// <summary>
		/// The base glyph accepts any glyph inserted before it.
		/// </summary>
		protected internal virtual bool CanInsertBefore(Glyph glyph)
		{
			return true;
		}

		#endregion

		/// <summary>
		/// The base glyph treats every point as its caption.
		/// </summary>
		public virtual HitTestInfo HitTest(Point point)
		{
			return HitTestInfo.Caption;
		}

		#region Invalidate

		/// <summary>
		/// Grows the rectangle by 3 on each side, so (40, 29, 40, 29) becomes (37, 26, 46, 35);
		/// nothing happens without an editor or when its RedrawController reports IsNull. The
		/// rectangle is a struct copy, so the caller's value is unchanged.
		/// </summary>
		public virtual void Invalidate(Rectangle rectangle)
		{
			if (editor != null && !editor.RedrawController.IsNull)
			{
				rectangle.Y -= 3;
				rectangle.Height += 6;

				rectangle.X -= 3;
				rectangle.Width += 6;

				editor.InvalidateGlyph(rectangle);
			}
		}

		public void Invalidate()
		{
			if (editor != null && !editor.RedrawController.IsNull)
			{
				Invalidate(Bounds);
			}
		}

		#endregion

		/// <summary>
		/// Adds the convert and edit items to the menu. The shared items are inserted at index 0,
		/// so later inserts land above earlier ones: starting from [M], the convert step gives
		/// [Convert, -, M] and the edit step then gives [Edit, -, Convert, -, M]. A separator is
		/// added only when the menu already has items.
		/// </summary>
		protected internal virtual void OnBuildContextMenu(IContextMenuProvider menu, Glyph[] glyphs)
		{
			if (miConvertToExtendedVersion == null)
			{
				miConvertToExtendedVersion = new MenuItem(LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.Glyph.ConvertToExtendedVersion"), OnConvertToExtendedVersion, Shortcut.F3);
				miEditGlyph = new MenuItem(LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.Glyph.EditGlyph"), OnEditGlyph, Shortcut.F2);
				miEditGlyph.DefaultItem = true;
			}

			// Convert is offered only when this glyph is first in the selection, is extendable and
			// not yet extended, and the extended-command setting is not explicitly false; it is
			// enabled only in an editor that is neither read-only nor in viewer mode.
			if (glyphs != null && glyphs[0] == this && this is IExtendableGlyph && !((IExtendableGlyph)this).IconCommand.IsExtended.Value)
			{
				if (Editor == null || Editor.DesignerVariables[Glyph.BehaviorExtendedCommandEnabledKey] == null || (bool)Editor.DesignerVariables[Glyph.BehaviorExtendedCommandEnabledKey])
				{
					if (menu.ContextMenu.MenuItems.Count > 0)
					{
						menu.ContextMenu.MenuItems.Add(0, new MenuItem("-"));
					}

					menu.ContextMenu.MenuItems.Add(0, miConvertToExtendedVersion);
					menu.SetImageIndex(miConvertToExtendedVersion, "Edit.ConvertToExtendedVersion");
                    
					miConvertToExtendedVersion.Enabled = Editor != null && !Editor.IsReadOnly && !Editor.IsViewerMode;
				}
			}

			if (Editable && glyphs != null)
			{
				// Edit is added for a single selected glyph, or for the active glyph in a larger
				// selection; the Contains check keeps it from being added twice when several
				// glyphs build the same menu.
				if (glyphs.Length == 1 || (Editor != null && this == Editor.ActiveGlyph))
				{
					if (!menu.ContextMenu.MenuItems.Contains(miEditGlyph))
					{
						if (menu.ContextMenu.MenuItems.Count > 0)
						{
							menu.ContextMenu.MenuItems.Add(0, new MenuItem("-"));
						}

						menu.ContextMenu.MenuItems.Add(0, miEditGlyph);
                        
						OnPrepareEditMenuItem(miEditGlyph);

						// Stores this glyph in the memo so OnEditGlyph edits it even if the
						// selection changes before the click.
						menu.Memorizer.SetMemo(contextMenuEditableGlyph, this);
					}
				}
			}
		}

		/// <summary>
		/// Resets text, enabled state and default flag on the shared item each time, because the
		/// same MenuItem may have been configured for another glyph or editor.
		/// </summary>
		protected virtual void OnPrepareEditMenuItem(MenuItem item)
		{
			miEditGlyph.Text = LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.Glyph.EditGlyph");
			miEditGlyph.Enabled = Editor != null && !Editor.IsReadOnly && !Editor.IsViewerMode;
			miEditGlyph.DefaultItem = true;
		}

		#region Drawing

		#region fast drawing background

		static ImageAttributes disabledImageAttr;

		/// <summary>
		/// Lazily builds a single ImageAttributes with a colour matrix for drawing disabled images
		/// and returns that same instance to every caller, so callers share it.
		/// </summary>
		public static ImageAttributes GetImageDisabledImageAttributes()
		{
			if (disabledImageAttr == null)
			{
				// Create a color matrix that turns the image into
				// lightened gray scales.
				float[][] colorMatrixElements =
					{														   
						new float[]{0.2125f,  0.2125f,  0.2125f,  0,  0},
						new float[]{0.2577f,  0.2577f,  0.2577f,  0,  0},
						new float[]{0.0361f,  0.0361f,  0.0361f,  0,  0},
						new float[]{     0,       0,       0,   1f,  0},
						new float[]{  0.38f,    0.38f,   0.38f,   0, 1}
					};

				ColorMatrix saturationMatrix = new ColorMatrix(colorMatrixElements);

				// Create the ImageAttributes that uses new matrix
				disabledImageAttr = new ImageAttributes();
				disabledImageAttr.ClearColorKey();
				disabledImageAttr.SetColorMatrix(saturationMatrix);
			}
			return disabledImageAttr;
		}



		/// <summary>
		/// The base glyph supplies no image attributes.
		/// </summary>
		protected virtual ImageAttributes GetImageAttributes()
		{
			return null;
		}

		protected virtual GraphicsUnit GetGraphicsUnit()
		{
			return GraphicsUnit.Pixel;
		}

		#region BackgroundInfo

		/// <summary>
		/// Drawing resources for one background colour: the source colour and its solid brush,
		/// derived colours B to E, pens for C to E, and a gradient texture brush, linked into a
		/// list through NextItem.
		/// </summary>
		class BackgroundInfo
		{
			public Color SourceColor;

			public Color ColorB;
			public Color ColorC;
			public Color ColorD;
			public Color ColorE;

			public Pen ColorPenC;
			public Pen ColorPenD;
			public Pen ColorPenE;

			public TextureBrush BackBrush;
			public Brush SourceBrush;
			/// <summary>
			/// Vertical offset that BackBrush is currently translated by; FastRenderGlyphBackground
			/// compares against it so glyphs on the same row band reuse the transform.
			/// </summary>
			public int BrushOffset;

			public BackgroundInfo NextItem;
		}

		/// <summary>
		/// Head of a static list of BackgroundInfo entries and the entry returned last; both are
		/// shared across all glyphs.
		/// </summary>
		static BackgroundInfo FirstBackgroundInfo;
		static BackgroundInfo LRUBackgroundInfo;

		/// <summary>
		/// Returns the resources for a colour, building them on first use. The last hit is checked
		/// first, then the list is walked from the head; a miss creates an entry, appends it at the
		/// tail and makes it the last hit. This method never unlinks entries, and every glyph using
		/// a colour shares its pens and brushes, so callers must not dispose them.
		/// </summary>
		BackgroundInfo GetBackgroundInfo(Color backColor)
		{
			if (LRUBackgroundInfo != null && LRUBackgroundInfo.SourceColor == backColor)
			{
				return LRUBackgroundInfo;
			}

			BackgroundInfo current = FirstBackgroundInfo;
			BackgroundInfo last = FirstBackgroundInfo;
			while (current != null)
			{
				if (current.SourceColor == backColor)
				{
					LRUBackgroundInfo = current;
					return current;
				}
				last = current;
				current = current.NextItem;
			}

			current = new BackgroundInfo();
			current.SourceColor = backColor;
			current.SourceBrush = new SolidBrush(backColor);
            
			// B is the source colour with its hue shifted by -3; D, E and C are B with luminosity
			// changed by -8, -3 and -18.
			HLSColor hls = HLSColor.ChangeHueRelative(HLSColor.FromRGB(backColor), -3);

			current.ColorB = hls.ToRGB();
			current.ColorD = HLSColor.ChangeLuminosityRelative(hls, -8).ToRGB();
			current.ColorE = HLSColor.ChangeLuminosityRelative(hls, -3).ToRGB();
			current.ColorC = HLSColor.ChangeLuminosityRelative(hls, -18).ToRGB();

			// The gradient runs vertically over one row height from the source colour to B; the
			// 32-wide bitmap is then tiled with TileFlipXY.
			Bitmap bmp = new Bitmap(
					   32,
					   EditorGridHeight,
					   PixelFormat.Format24bppRgb);
			using (LinearGradientBrush brush = new LinearGradientBrush(
					   new Rectangle(0, 0, 1, EditorGridHeight),
					   current.SourceColor,
					   current.ColorB,
					   90,
					   false))
			{
				using (Graphics g = Graphics.FromImage(bmp))
				{
					g.FillRectangle(brush, 0, 0, 32, EditorGridHeight);
				}
                
				current.BackBrush = new TextureBrush(bmp, WrapMode.TileFlipXY);
				current.BrushOffset = 0;
			}

			current.ColorPenC = new Pen(current.ColorC);
			current.ColorPenC.EndCap = LineCap.Square;
			current.ColorPenC.StartCap = LineCap.Square;

			current.ColorPenD = new Pen(current.ColorD);
			current.ColorPenD.EndCap = LineCap.Square;
			current.ColorPenD.StartCap = LineCap.Square;

			current.ColorPenE = new Pen(current.ColorE);
			current.ColorPenE.EndCap = LineCap.Square;
			current.ColorPenE.StartCap = LineCap.Square;

			// last is null only when the list was empty, so the new entry becomes the head;
			// otherwise it is appended at the tail.
			if (last == null)
			{
				FirstBackgroundInfo = current;
			}
			else
			{
				last.NextItem = current;
			}

			LRUBackgroundInfo = current;

			return current;
		}

		#endregion

		/// <summary>
		/// Fills a glyph background and draws its edge lines from the cached resources for
		/// backColor. The fill is adjusted by half units at each end depending on the round-end
		/// flags, then the edges are drawn with whole coordinates when not zoomed and half-unit
		/// coordinates when zoomed.
		/// </summary>
		public void FastRenderGlyphBackground(Graphics g, bool zoommed, Color backColor, DrawGlyphState state, Rectangle rectangle)
		{
			BackgroundInfo info = GetBackgroundInfo(backColor);

			RectangleF theRectangle = rectangle;
			// The gradient tile is one row tall, so it is shifted to the rectangle's position
			// within its row: Top 70 with a height of 29 gives 12, and Top 58 gives 0. The
			// transform is reset only when that offset differs from the one last used with this
			// colour.
			if ((int)theRectangle.Top % EditorGridHeight != info.BrushOffset)
			{
				info.BackBrush.ResetTransform();
				info.BackBrush.TranslateTransform(
					0,
					theRectangle.Top % EditorGridHeight
					);
				info.BrushOffset = (int)theRectangle.Top % EditorGridHeight;
			}

			bool leftInset = false;
			bool rightInset = false;

			// A round left end without the round-background flag is inset by half a unit;
			// otherwise the fill reaches half a unit past the edge. For X 0 and width 40, the
			// inset gives X 0.5 and width 39.5, no inset gives X -0.5 and width 40.5.
			bool lcr = ((state & DrawGlyphState.DrawLeftRound) != 0);
			if (lcr == true)
			{
				leftInset = (((state & DrawGlyphState.DrawLeftRoundBackground) != DrawGlyphState.DrawLeftRoundBackground));
			}
			if (leftInset == true)
			{
				

				theRectangle.X += 0.5f;
				theRectangle.Width -= 0.5f;
			}
			else
			{
				theRectangle.X -= 0.5f;
				theRectangle.Width += 0.5f;
			}




			// The right end follows the same rule, shrinking or growing the width by half a unit.
			bool rcr = ((state & DrawGlyphState.DrawRightRound) != 0);
			if (rcr == true)
			{
				rightInset = (((state & DrawGlyphState.DrawRightRoundBackground) != DrawGlyphState.DrawRightRoundBackground));
			}
			if (rightInset == true)
			{
				theRectangle.Width -= 0.5f;
			}
			else
			{
				theRectangle.Width += 0.5f;
			}

			// Top moves down half a unit and height shrinks by 1.5, so a 29-high row fills 27.5
			// and leaves the bottom edge lines uncovered.
			theRectangle.Y += 0.5f;
			theRectangle.Height -= 1.5f;

			// SolidBackground fills with the plain source colour instead of the gradient texture.
			if ((state & DrawGlyphState.SolidBackground) == DrawGlyphState.SolidBackground)
			{
				g.FillRectangle(info.SourceBrush, theRectangle);
			}
			else
			{
				g.FillRectangle(info.BackBrush, theRectangle);
			}

			// Edge lines are drawn from the unadjusted rectangle.
			theRectangle = rectangle;

			if (zoommed == false)
			{
				// Top edge in pen C, one unit shorter at each inset end.
				g.DrawLine(info.ColorPenC,
					theRectangle.X + 1 - ((leftInset == true) ? 0 : 1),
					theRectangle.Y,
					theRectangle.Right - 2 + ((rightInset == true) ? 0 : 1),
					theRectangle.Y
					);

		

				if (lcr == true)
				{
					// Round left end: a short D stroke at the corner and a vertical C line down
					// the left side.
					g.DrawLine(info.ColorPenD,
						theRectangle.X,
						theRectangle.Y + 1,
						theRectangle.X + 1,
						theRectangle.Y + 1
						);

					g.DrawLine(info.ColorPenC,
						theRectangle.X,
						theRectangle.Y + 1,
						theRectangle.X,
						theRectangle.Bottom - 2
						);
				}

				// Two bottom lines, D one unit above C, both shortened at inset ends.
				g.DrawLine(info.ColorPenD,
					theRectangle.Right - 3 + ((rightInset == true) ? 0 : 2),
					theRectangle.Bottom - 2,
					theRectangle.X + 1 - ((leftInset == true) ? 0 : 1),
					theRectangle.Bottom - 2
					);

				g.DrawLine(info.ColorPenC,
					theRectangle.Right - 2 + ((rightInset == true) ? 0 : 1),
					theRectangle.Bottom - 1,
					theRectangle.X + 1 - ((leftInset == true) ? 0 : 1),
					theRectangle.Bottom - 1
					);

				// Round right end: a C corner stroke, an inner E vertical line and an outer C
				// vertical line.
				if (rcr == true)
				{
					g.DrawLine(info.ColorPenC,
						theRectangle.Right - 2,
						theRectangle.Bottom - 2,
						theRectangle.Right - 1,
						theRectangle.Bottom - 2
						);

					g.DrawLine(info.ColorPenE,
						theRectangle.Right - 2,
						theRectangle.Y + 1,
						theRectangle.Right - 2,
						theRectangle.Bottom - 2
						);

					g.DrawLine(info.ColorPenC,
						theRectangle.Right - 1,
						theRectangle.Y + 1,
						theRectangle.Right - 1,
						theRectangle.Bottom - 2
						);
				}
			}
			else
			{
				// Zoomed path: the same lines placed on half-unit coordinates.
				g.DrawLine(info.ColorPenC,
					theRectangle.X + 1.5f - ((leftInset == true) ? 0 : 1),
					theRectangle.Y + 0.5f,
					theRectangle.Right - 1.5f + ((rightInset == true) ? 0 : 1),
					theRectangle.Y + 0.5f
					);

				if (lcr == true)
				{
					g.DrawLine(info.ColorPenD,
						theRectangle.X + 1,
						theRectangle.Y + 1.5f,
						theRectangle.X + 1.5f,
						theRectangle.Y + 1.5f
						);

					g.DrawLine(info.ColorPenC,
						theRectangle.X + 0.5f,
						theRectangle.Y + 1.5f,
						theRectangle.X + 0.5f,
						theRectangle.Bottom - 1.5f
						);
				}

				g.DrawLine(info.ColorPenD,
					theRectangle.Right - 2.5f + ((rightInset == true) ? 0 : 2),
					theRectangle.Bottom - 1.5f,
					theRectangle.X + 1.5f - ((leftInset == true) ? 0 : 1),
					theRectangle.Bottom - 1.5f
					);

				g.DrawLine(info.ColorPenC,
					theRectangle.Right - 1.5f + ((rightInset == true) ? 0 : 1),
					theRectangle.Bottom - 0.5f,
					theRectangle.X + 1.5f - ((leftInset == true) ? 0 : 1),
					theRectangle.Bottom - 0.5f
					);

				if (rcr == true)
				{
					g.DrawLine(info.ColorPenE,
						theRectangle.Right - 1.5f,
						theRectangle.Y + 1.5f,
						theRectangle.Right - 1.5f,
						theRectangle.Bottom - 2.5f
						);

					g.DrawLine(info.ColorPenC,
						theRectangle.Right - 0.5f,
						theRectangle.Y + 1.5f,
						theRectangle.Right - 0.5f,
						theRectangle.Bottom - 1.5f
						);

					g.DrawLine(info.ColorPenC,
						theRectangle.Right - 1,
						theRectangle.Bottom - 1.5f,
						theRectangle.Right - 2,
						theRectangle.Bottom - 1.5f
						);
				}
			}
		}

		#endregion

		#region Background

		/// <summary>
		/// Draws the bordered background through FastRenderGlyphBackground, switching to
		/// high-quality rendering only while it runs.
		/// </summary>
		void NEW_DrawBackgroundBorder(DrawGlyphEventArgs e)
		{
			Graphics g = e.Graphics;
			CompositingQuality oldCQ = g.CompositingQuality;
			PixelOffsetMode oldPOM = g.PixelOffsetMode;

			// Element 0 of the cached transform is its horizontal scale; above 1.05, or when
			// printing, high-quality pixel offset and compositing are switched on for this call
			// and restored after it.
			if (e.CachedTransformMatrix.Elements[0] > 1.05f || e.IsPrinting)
			{
				g.PixelOffsetMode = PixelOffsetMode.HighQuality;
				g.CompositingQuality = CompositingQuality.HighQuality;
			}

			FastRenderGlyphBackground(
				g,
				e.CachedTransformMatrix.Elements[0] > 1.05f,
				BackColor,
				e.State,
				e.Bounds
				);

			if (e.IsPrinting || e.CachedTransformMatrix.Elements[0] > 1.05f)
			{
				g.CompositingQuality = oldCQ;
				g.PixelOffsetMode = oldPOM;
			}
		}

		/// <summary>
		/// A non-transparent colour gets the bordered rendering when the Border bit is set, or a
		/// plain fill with e.BackBrush otherwise. A transparent glyph is only filled for a drag
		/// image, with the editor's background brush or black outside an editor.
		/// </summary>
		protected virtual void DrawBackground(DrawGlyphEventArgs e)
		{
			Graphics g = e.Graphics;
			Rectangle rectangle = e.Bounds;

			// The Border check reads the glyph's own state field, while the round-end flags passed
			// on come from e.State.
			if ((this.state & DrawGlyphState.Border) != 0 && BackColor != Color.Transparent)
			{
				NEW_DrawBackgroundBorder(e);
			}
			else if (BackColor != Color.Transparent)
				g.FillRectangle(e.BackBrush, rectangle);
			else if ((e.State & DrawGlyphState.DrawDragDropImage) != 0)
			{
				if (editor != null)
					g.FillRectangle(editor.BackBrush, rectangle);
				else
					g.FillRectangle(Brushes.Black, rectangle);
			}
		}

		#endregion

		#region Film

		/// <summary>
		/// Overlays the bounds with baseColor at alpha 128 out of 255.
		/// </summary>
		protected virtual void DrawFilm(DrawGlyphEventArgs e, Color baseColor)
		{
			using (Brush brush = new SolidBrush(Color.FromArgb(128, baseColor)))
			{
				e.Graphics.FillRectangle(brush, e.Bounds);
			}
		}

		#region RenderExtendedCommandAdornment

		/// <summary>
		/// True for an extendable glyph whose command is currently extended.
		/// </summary>
		protected virtual bool RenderExtendedCommandAdornment
		{
			get
			{
				return (
					        this is IExtendableGlyph &&
							((IExtendableGlyph)this).IconCommand != null &&
							((IExtendableGlyph)this).IconCommand.IsExtended.Value
					);
			}
		}

		#endregion

		#endregion

		#region Shadow

		/// <summary>
		/// Skipped when printing. Draws at most one error underline, then the film for a temporary
		/// glyph, then the selection overlay, so the selection lies on top of everything else.
		/// </summary>
		protected virtual void DrawShadow(DrawGlyphEventArgs e)
		{
			

			if (!e.IsPrinting)
			{
				e.Bounds.Inflate(-1, -1);

                // One underline is chosen, in order: warning, compiler error, syntax error.
                if(iconCommand.HasWarning)
                    DrawErrorShadow(e, ErrorType.Warning);
                else if (HasError)
                    DrawErrorShadow(e, ErrorType.Compiler);
                else if (HasSyntaxError)
                    DrawErrorShadow(e, ErrorType.Parser);

				if(IsTemporary)
				{
					DrawFilm(e, Color.Black);
				}

				if (this.IsSelected == true)
				{
					e.Graphics.FillRectangle(GraphicsTheme.SelectionBrush, e.Bounds);
				}
			}
		}

		#region DrawErrorShadow

		/// <summary>
		/// Without a border the underline spans the whole width; with a border it skips 2 units at
		/// each round end, so an 80-wide glyph rounded at both ends gets x 2 and width 76.
		/// </summary>
		protected virtual void DrawErrorShadow(DrawGlyphEventArgs e, ErrorType type)
		{
			if ((state & DrawGlyphState.Border) == 0)
			{
				DrawErrorUnderline(e, 0, e.Bounds.Width, type);
			}
			else
			{
				DrawErrorUnderline(
					e,
					(e.State & DrawGlyphState.DrawLeftRound) != 0 ? 2 : 0,
					e.Bounds.Width - ((e.State & DrawGlyphState.DrawLeftRound) != 0 ? 2 : 0) - ((e.State & DrawGlyphState.DrawRightRound) != 0 ? 2 : 0),
					type
					);
			}
		}

		/// <summary>
		/// Warnings use light gray, compiler errors blue, and parser or any other type red.
		/// Coordinates are scaled by the transform's horizontal scale on both axes and shifted by
		/// its offsets, giving device positions for two wave lines on the bottom two rows. Example:
		/// zoom 2, bounds X 40, x 2, OffsetX 10 gives (int)(42 * 2) + 10 = 94.
		/// </summary>
		protected virtual void DrawErrorUnderline(DrawGlyphEventArgs e, int x, int width, ErrorType type)
		{
			Color color;



			switch (type)
			{
				case ErrorType.Warning:
					color = Color.LightGray;
					break;
				case ErrorType.Compiler:
					color = Color.Blue;
					break;
				case ErrorType.Parser:
				default:
					color = Color.Red;
					break;
			}

			float zoomLevel = e.CachedTransformMatrix.Elements[0];

			ImageUtility.DrawWaveLine(e.Graphics,
				((int)((e.Bounds.X + x) * zoomLevel)) + e.CachedTransformMatrix.OffsetX, (int)((e.Bounds.Bottom - 2) * zoomLevel) + e.CachedTransformMatrix.OffsetY, (int)(width * zoomLevel), color);

						ImageUtility.DrawWaveLine(e.Graphics,
				((int)((e.Bounds.X + x) * zoomLevel)) + e.CachedTransformMatrix.OffsetX, (int)((e.Bounds.Bottom - 1) * zoomLevel) + e.CachedTransformMatrix.OffsetY, (int)(width * zoomLevel), color);
		}

		#endregion // Shadow

		#endregion

		#region Content

		/// <summary>
		/// Draws content and shadow without the background, for callers that paint the background
		/// themselves.
		/// </summary>
		internal void RenderContent(DrawGlyphEventArgs e)
		{
			DrawContent(e);
			DrawShadow(e);
		}

		protected virtual void DrawContent(DrawGlyphEventArgs e)
		{
		}

		#endregion

		#region Drawing

		DrawGlyphState drawingState;

		/// <summary>
		/// Exposes e.State through DrawingState while drawing, runs DrawGlyph and then the Paint
		/// subscribers, and resets the state to Default afterwards.
		/// </summary>
		public void FirePaint(DrawGlyphEventArgs e)
		{
			drawingState = e.State;

			DrawGlyph(e);

            if (painting != null)
				painting(this, e);

			drawingState = DrawGlyphState.Default;
		}

		/// <summary>
		/// The background can be skipped with SkipRenderingBackground; content comes before the
		/// shadow so underlines, film and selection lie over it.
		/// </summary>
		protected virtual void DrawGlyph(DrawGlyphEventArgs e)
		{
			if ((e.State & DrawGlyphState.SkipRenderingBackground) == 0)
			{
				DrawBackground(e);
			}
			DrawContent(e);
			DrawShadow(e);
		}

		#region IsInactive

		/// <summary>
		/// Each flag property works alike: the setter removes the bit with XOR when it is set and
		/// adds it with OR when it is not, going through State so the glyph repaints; assigning the
		/// current value does nothing.
		/// </summary>
		public bool IsInactive
		{
			get { return (state & DrawGlyphState.Inactive) != 0; }
			set
			{
				lock (this)
				{
					if (value != IsInactive)
					{
						if (IsInactive)
							State ^= DrawGlyphState.Inactive;
						else
							State |= DrawGlyphState.Inactive;
					}
				}
			}
		}

		#endregion

		#region IsCommented

		/// <summary>
		/// A commented glyph that also has a border changes its BackColor.
		/// </summary>
		public bool IsCommented
		{
			get { return (state & DrawGlyphState.Commented) != 0; }
			set
			{
				lock (this)
				{
					if (value != IsCommented)
					{
						if (IsCommented)
							State ^= DrawGlyphState.Commented;
						else
							State |= DrawGlyphState.Commented;
					}
				}
			}
		}

		#endregion

		/// <summary>
		/// Asks the editor to scroll this glyph into view; does nothing outside an editor.
		/// </summary>
		public void EnsureVisible()
		{
			if (editor != null)
			{
				editor.EnsureVisible(this);
			}
		}

		#region IsTemporary

		/// <summary>
		/// Temporary glyphs get a half-transparent black film in DrawShadow.
		/// </summary>
		public bool IsTemporary
		{
			get { return (state & DrawGlyphState.Temporary) != 0; }
			set
			{
				lock (this)
				{
					if (value != IsTemporary)
					{
						if (IsTemporary)
							State ^= DrawGlyphState.Temporary;
						else
							State |= DrawGlyphState.Temporary;
					}
				}
			}
		}

		#endregion // IsTemporary

		protected internal virtual bool AlwaysJoin
		{
			get
			{
				return false;
			}
		}

		#region HasBorder

		/// <summary>
		/// Border selects the edged background in DrawBackground and the inset underline in
		/// DrawErrorShadow; new glyphs start with it set.
		/// </summary>
		protected bool HasBorder
		{
			get { return (state & DrawGlyphState.Border) != 0; }
			set
			{
				lock (this)
				{
					if (value != HasBorder)
					{
						if (HasBorder)
							State ^= DrawGlyphState.Border;
						else
							State |= DrawGlyphState.Border;
					}
				}
			}
		}

		#endregion

		#region IsSelected

		/// <summary>
		/// Selected glyphs get the theme selection brush over everything else in DrawShadow.
		/// </summary>
		public bool IsSelected
		{
			get { return (state & DrawGlyphState.Selected) != 0; }
			set
			{
				lock (this)
				{
					if (value != IsSelected)
					{
						if (IsSelected)
							State ^= DrawGlyphState.Selected;
						else
							State |= DrawGlyphState.Selected;
					}
				}
			}
		}

		#endregion

		#region IsIndent

		public bool IsIndent
		{
			get { return (state & DrawGlyphState.Indent) != 0; }
			set
			{
				lock (this)
				{
					if (value != IsIndent)
					{
						if (IsIndent)
							State ^= DrawGlyphState.Indent;
						else
							State |= DrawGlyphState.Indent;
					}
				}
			}
		}

		#endregion

		#endregion

		#endregion

		#region Font

		/// <summary>
		/// Null means inherit: the editor's font, or Control.DefaultFont outside an editor. Setting
		/// a different font triggers a remeasure, since text width depends on it.
		/// </summary>
		private Font font;

		public Font Font
		{
			get
			{
				if (font != null)
				{
					return font;
				}
				else if (Editor != null)
				{
					return Editor.Font;
				}
				else
				{
					return Control.DefaultFont;
				}
			}
			set
			{
				if (font != value)
				{
					font = value;
					RemeasureGlyph();
				}
			}
		}

		#endregion

		#region Location

		#region Editor

		/// <summary>
		/// Assigned by LinkObject and not serialized or copied by Clone, so deserialized and cloned
		/// glyphs start detached.
		/// </summary>
		[NonSerialized]
		internal BaltieEditorControl editor;

		public BaltieEditorControl Editor
		{
			get { return editor; }
		}

		#endregion

		#region Line

		/// <summary>
		/// Gets line number where the item is.
		/// </summary>
		public int Line
		{
			// Line is Row and Column is Index under other names.
			get { return Row; }
		}

		#endregion

		#region Character

		/// <summary>
		/// Gets column number of the item.
		/// </summary>
		public int Column
		{
			get { return Index; }
		}

		#endregion

		#region Collection

		[NonSerialized]
		internal GlyphCollection collection;

		#endregion

		#region Row

		/// <summary>
		/// Gets row (line) containing current item.
		/// </summary>
		public int Row
		{
			get
			{
				// Throws InvalidOperationException when the glyph is in no collection, unlike
				// Index, which returns -1.
				if (collection == null)
				{
					throw new InvalidOperationException();
				}

				return collection.Row;
			}
		}

		#endregion

		#region Position

		/// <summary>
		/// Gets position of the item in grid cells.
		/// </summary>
		public PointF Position
		{
			// Bounds converted to cells: X 120 and Y 58 on a 40 by 29 grid give (3.0, 2.0).
			get
			{
				Point point = Bounds.Location;

				return new PointF(point.X / (float)EditorGridWidth, point.Y / (float)EditorGridHeight);
			}
		}

		#endregion

		#endregion

		#region State

		/// <summary>
		/// Bit set of DrawGlyphState flags; glyphs start with only Border set.
		/// </summary>
		internal DrawGlyphState state = DrawGlyphState.Border;

		public DrawGlyphState State
		{
			get { return state; }
			set
			{
				lock (this)
				{
					if (state != value)
					{
						state = value;
						Invalidate();
					}
				}
			}
		}

		/// <summary>
		/// Reads and writes the bits without the lock and repaint that State performs.
		/// </summary>
		public DrawGlyphState StateInternal
		{
			get { return state; }
			set { state = value; }
		}

		#endregion

		#region Location

		/// <summary>
		/// -1 outside a collection; otherwise the position reported by IndexOfFast.
		/// </summary>
		public int Index
		{
			get
			{
				if (GlyphCollection == null)
				{
					return -1;
				}

				return GlyphCollection.IndexOfFast(this);
			}
		}

		/// <summary>
		/// In an editor with a valid row, x is the sum of GridWidth over the glyphs before this one
		/// and y is the row times the cell height: widths of 1, 2 and 1 cells on row 2 give the
		/// third glyph (120, 58, 40, 29). If the glyph is missing from its collection, x is the
		/// full row width and width stays one cell. Otherwise the rectangle sits at the origin with
		/// GridWidth. Each call walks the row.
		/// </summary>
		public Rectangle Bounds
		{
			get
			{
				if (editor != null)
				{
					// Read without a null check, so a glyph linked to an editor is expected to be
					// in a collection.
					int line = collection.Row;
					if (line != -1)
					{
						int x = 0;
						int width = EditorGridWidth;
						for (int index = 0; index < collection.Count; index++)
						{
							Glyph glyph = collection[index];
							if (glyph == this)
							{
								width = glyph.GridWidth;
								break;
							}
							x += glyph.GridWidth;
						}
						int y = line * EditorGridHeight;

						return new Rectangle(x, y, width, EditorGridHeight);
					}
				}

				return new Rectangle(0, 0, GridWidth, EditorGridHeight);
			}
		}

		public GlyphCollection GlyphCollection
		{
			get { return collection; }
			set { collection = value; }
		}

		protected internal virtual void LinkObjectComplete(BaltieEditorControl editor, GlyphCollection collection)
		{
		}

		/// <summary>
		/// Moves the glyph to a new editor and collection. A running edit is cancelled and the old
		/// editor is told of the removal before the fields change; the new editor is told of the
		/// addition afterwards.
		/// </summary>
		protected internal virtual void LinkObject(BaltieEditorControl editor, GlyphCollection collection)
		{
			if (IsEditing)
			{
				EndEdit(true);
			}

			if (this.editor != null)
			{
				this.editor.NotifyGlyphRemoved(this);
			}
			// Set before and after the swap: the first reaches the old editor, the second the new
			// one.
			NeedRemeasure = true;
			this.editor = editor;
			this.collection = collection;
			NeedRemeasure = true;
			if (this.editor != null)
			{
				this.editor.NotifyGlyphAdded(this);
			}
		}

		#endregion

		#region Compiler and parser errors

		public bool HasError
		{
			get { return iconCommand.HasError; }
		}

		public bool HasSyntaxError
		{
			get { return iconCommand.HasSyntaxError; }
		}

		public ICollection SyntaxErrors
		{
			get { return iconCommand.SyntaxErrors; }
		}

		#endregion

		#region Static Rendering Features

		/// <summary>
		/// Drops cached brushes so they are rebuilt from colours read after the system change.
		/// </summary>
		protected internal virtual void OnSystemColorsChanged(EventArgs e)
		{
			DestroyBrushes();
		}

		protected virtual void OnJoinedChanged(object sender, EventArgs e)
		{
			Invalidate();
		}

		/// <summary>
		/// Draws without a selection, using -1 for index and length.
		/// </summary>
		protected static void DrawString(DrawGlyphEventArgs e, Font font, string text, Rectangle bounds, Color foreColor, Brush foreBrush, Color backColor, Brush backBrush, DrawTextFlags flags, bool preferTransparency)
		{
			DrawString(e, font, text, bounds, foreColor, foreBrush, backColor, backBrush, flags, preferTransparency, -1, -1, Color.Empty, Color.Empty);
		}

        /// <summary>
        /// Per-glyph highlight colours; the static DrawString takes its own highlight colours as
        /// parameters.
        /// </summary>
        Color highlightColor = SystemColors.Highlight;

        public Color HighlightColor
        {
            get { return highlightColor; }
            set { highlightColor = value; }
        }

        Color highlightTextColor = SystemColors.HighlightText;

        public Color HighlightTextColor
        {
            get { return highlightTextColor; }
            set { highlightTextColor = value; }
        }

        /// <summary>
        /// Draws text either with GDI at scale 1 on screen, optionally split into plain,
        /// highlighted and plain parts, or with GDI+ in every other case.
        /// </summary>
        protected internal static void DrawString(DrawGlyphEventArgs e, Font font, string text, Rectangle bounds, Color foreColor, Brush foreBrush, Color backColor, Brush backBrush, DrawTextFlags flags, bool preferTransparency, int selectionIndex, int selectionLength, Color highlightColor, Color highlightTextColor)
		{
			// GDI drawing does not apply the Graphics transform, so its offset is added to the
			// bounds by hand.
			if (!e.IsPrinting && e.CachedTransformMatrix.Elements[0] == 1)
			{
				bounds.X += (int)e.CachedTransformMatrix.OffsetX;
				bounds.Y += (int)e.CachedTransformMatrix.OffsetY;

				// Either selection value at -1 means no highlighted range.
				if (selectionIndex == -1 || selectionLength == -1)
				{
					Utilities.GDIDrawText(e.Graphics, font, text, bounds, foreColor, backColor, flags, 0, 0, 0);
				}
				else
				{
					string str;

					// Each part is measured and the bounds move right by its width. Example:
					// "abcdef" with index 2 and length 3 draws "ab" normally, "cde" highlighted
					// and "f" normally.
					if (selectionIndex > 0)
					{
						str = text.Substring(0, Math.Min(selectionIndex, text.Length));

						Utilities.GDIDrawText(e.Graphics, font, str, bounds, foreColor, backColor, flags, 0, 0, 0);

						// Shrink the bounds and change to the right
						Size size = Utilities.GDIMeasureText(e.Graphics, font, str, Size.Empty, flags);
						int width = size.Width;
						bounds.Width -= width;
						bounds.X += width;
					}

					if (selectionIndex < text.Length)
					{
						str = text.Substring(selectionIndex, Math.Min(selectionLength, text.Length - selectionIndex));

						Utilities.GDIDrawText(e.Graphics, font, str, bounds, highlightTextColor, highlightColor, flags, 0, 0, 0);

						// Shrink the bounds and change to the right
						int width = Utilities.GDIMeasureText(e.Graphics, font, str, Size.Empty, flags).Width;
						bounds.Width -= width;
						bounds.X += width;
					}

					if (selectionIndex + selectionLength < text.Length)
					{
						str = text.Substring(selectionIndex + selectionLength, text.Length - selectionIndex - selectionLength);

						Utilities.GDIDrawText(e.Graphics, font, str, bounds, foreColor, backColor, flags, 0, 0, 0);
					}
				}
			}
			else
			{
				// The StringFormat is built from the flags; the bounds are widened by twice the
				// font height and moved 3 units left, and only foreBrush is drawn, so no
				// background is filled.
				using (StringFormat format = new StringFormat())
				{
					if ((flags & DrawTextFlags.Top) != 0)
					{
						format.LineAlignment = StringAlignment.Near;
					}
					else if ((flags & DrawTextFlags.VerticalCenter) != 0)
					{
						format.LineAlignment = StringAlignment.Center;
					}
					else if ((flags & DrawTextFlags.Bottom) != 0)
					{
						format.LineAlignment = StringAlignment.Far;
					}

					if ((flags & DrawTextFlags.Left) != 0)
					{
						format.Alignment = format.Alignment;
					}
					else if ((flags & DrawTextFlags.Center) != 0)
					{
						format.Alignment |= StringAlignment.Center;
					}
					else if ((flags & DrawTextFlags.Right) != 0)
					{
						format.Alignment |= StringAlignment.Far;
					}

					if ((flags & DrawTextFlags.SingleLine) != 0)
					{
						format.FormatFlags |= StringFormatFlags.NoWrap;
					}
					if ((flags & DrawTextFlags.NoClip) != 0)
					{
						format.FormatFlags |= StringFormatFlags.NoClip;
					}
					bounds.Width += 2 * font.Height;
					bounds.X -= 3;
					e.Graphics.DrawString(text, font, foreBrush, bounds, format);
				}
			}
		}

		/// <summary>
		/// At zoom 1 GDI measures the text; at other zoom levels Graphics.MeasureString measures it
		/// without the format, rounded up to whole units.
		/// </summary>
		protected static Size MeasureString(Graphics g, float zoom, Font font, string text, DrawTextFlags flags)
		{
			if (zoom == 1)
			{
				return Utilities.GDIMeasureText(g, font, text, Size.Empty, flags);
			}
			else
			{
				using (StringFormat format = new StringFormat())
				{
					if ((flags & DrawTextFlags.Top) != 0)
					{
						format.LineAlignment = StringAlignment.Near;
					}
					else if ((flags & DrawTextFlags.VerticalCenter) != 0)
					{
						format.LineAlignment = StringAlignment.Center;
					}
					else if ((flags & DrawTextFlags.Bottom) != 0)
					{
						format.LineAlignment = StringAlignment.Far;
					}

					if ((flags & DrawTextFlags.Left) != 0)
					{
						format.Alignment = format.Alignment;
					}
					else if ((flags & DrawTextFlags.Center) != 0)
					{
						format.Alignment |= StringAlignment.Center;
					}
					else if ((flags & DrawTextFlags.Right) != 0)
					{
						format.Alignment |= StringAlignment.Far;
					}

					if ((flags & DrawTextFlags.SingleLine) != 0)
					{
						format.FormatFlags |= StringFormatFlags.NoWrap;
					}
					if ((flags & DrawTextFlags.NoClip) != 0)
					{
						format.FormatFlags |= StringFormatFlags.NoClip;
					}
					return Size.Ceiling(g.MeasureString(text, font));
				}
			}
		}

		#endregion

		#region Activation

		/// <summary>
		/// Makes this the editor's active glyph; does nothing outside an editor.
		/// </summary>
		public void Activate()
		{
			if (editor != null)
			{
				editor.ActiveGlyph = this;
			}
		}

		#endregion

		/// <summary>
		/// Without an editor the stored default settings decide; inside one, a missing design
		/// variable counts as false.
		/// </summary>
		protected internal bool EditorAlwaysShowCharacterIndicies
		{
			get
			{
				if (Editor == null)
				{
					return PersistantBaltieEditorControlSettings.DefaultPersistantSettings.AlwaysShowCharacterIndicies;
				}
				else
				{
					return Editor.DesignerVariables["Appearance.AlwaysShowCharacterIndicies"] != null &&
						(bool)Editor.DesignerVariables["Appearance.AlwaysShowCharacterIndicies"];
				}
			}
		}

		protected internal bool EditorCatchWholeBlock
		{
			get
			{
				if (Editor == null)
				{
					return PersistantBaltieEditorControlSettings.DefaultPersistantSettings.CatchWholeBlock;
				}
				else
				{
					return Editor.DesignerVariables["Behavior.CatchWholeBlock"] != null &&
						(bool)Editor.DesignerVariables["Behavior.CatchWholeBlock"];
				}
			}
		}

		#region Clone

		object ICloneable.Clone()
		{
			return Clone();
		}

		/// <summary>
		/// Creates the same runtime type through its constructor taking an IconCommand, non-public
		/// ones included, passing a clone of the command. Colours, state, width and the shared
		/// editor array are copied; adornment colour, font, highlight colours, editor and
		/// collection are not, so the clone starts detached.
		/// </summary>
		public virtual Glyph Clone()
		{
			Glyph glyph = (Glyph)Activator.CreateInstance(
				this.GetType(),
				BindingFlags.CreateInstance | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
				null,
				new object[]{iconCommand.Clone()},
				null);

			glyph.backColor = backColor;
			glyph.foreColor = foreColor;
			glyph.state = state;
			glyph.glyphEditors = glyphEditors;
            glyph.glyphEditorsFromControl = glyphEditorsFromControl;

			glyph.width = width;

			return glyph;
		}

		#endregion

		/// <summary>
		/// Any command change drops the cached dynamic help text when it belongs to this glyph,
		/// raises ToolTipChanged for error changes, and asks for remeasure and repaint because the
		/// new command content may change width and look.
		/// </summary>
		protected virtual void OnCommandChanged(object sender, ChangeEventArgs e)
		{
			if (fdhcReference.Target == this)
			{
				lastFormattedMessage = null;
			}

			if (e is IconCommandErrorArgs)
			{
				OnToolTipChanged(e);
			}

			RemeasureGlyph();
			Invalidate();
		}

		#region CanRemove

		/// <summary>
		/// By default every glyph can be removed, moving follows removal, and the reason message is
		/// empty.
		/// </summary>
		public virtual string ReasonMessageCannotRemove
		{
			get { return string.Empty; }
		}

		public virtual string ReasonMessageCannotMove
		{
			get { return ReasonMessageCannotRemove; }
		}

		public virtual bool CanMove
		{
			get { return CanRemove; }
		}

		public virtual bool CanRemove
		{
			get
			{
				return true;
			}
		}

		#endregion

		#region EndEdit

		/// <summary>
		/// Under the glyph lock, and only when this glyph is the one being edited, closes the UI
		/// editor if it is still open, forgets it and raises EndEditing carrying cancel; the
		/// repaint happens either way.
		/// </summary>
		public virtual void EndEdit(bool cancel)
		{
			lock (this)
			{
				if (IsEditing)
				{
					// The editing glyph is cleared before the UI editor closes, so IsEditing is
					// already false for anything the close triggers.
					editor.editingGlyph = null;

					if (currentGlyphEditor != null &&
						currentGlyphEditor.IsEditing)
					{
						currentGlyphEditor.Close();
					}

					currentGlyphEditor = null;

					OnEndEditing(cancel);
				}
				Invalidate();
			}
		}

		protected void OnEndEditing(bool cancel)
		{
			if (endEditing != null)
			{
				endEditing(this, new CancelEventArgs(cancel));
			}
		}

		event CancelEventHandler endEditing;

		public event CancelEventHandler EndEditing
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { endEditing += value; }

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { endEditing -= value; }
		}

		#endregion

		#region BeginEditing

		/// <summary>
		/// Maps each BaltieEditorControl to a Hashtable holding the UIGlyphEditor array for each
		/// glyph type, plus, under the editorsObj key, a cache of editors keyed by control type
		/// that all glyph types in that editor share.
		/// </summary>
		static object editorsObj = new object();
		static Hashtable editorHashTables = new Hashtable();

		EventHandler beginEditing;

		public event EventHandler BeginEditing
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { beginEditing += value; }

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { beginEditing -= value; }
		}

		#region GlyphEditors

		/// <summary>
		/// Filled by CreateGlyphEditors; glyphEditorsFromControl records which editor the array was
		/// built for.
		/// </summary>
		[NonSerialized]
		UIGlyphEditor[] glyphEditors;
        private BaltieEditorControl glyphEditorsFromControl;

		public UIGlyphEditor[] GlyphEditors
		{
			get
			{
				CreateGlyphEditors();

				return glyphEditors;
			}
		}

		#endregion

		#region CurrentUIGlyphEditor

		[NonSerialized]
		UIGlyphEditor currentGlyphEditor;

		protected internal UIGlyphEditor CurrentUIGlyphEditor
		{
			get { return currentGlyphEditor; }
		}

		#endregion

		#region CalcGlyphEditorBounds

		/// <summary>
		/// Places the UI editor directly below the glyph: its logical top-left moved down one row
		/// height is converted to viewport coordinates and paired with the editor's own size.
		/// </summary>
		protected internal virtual Rectangle CalcGlyphEditorBounds(IUIEditorControl glyphEditor)
		{
			Point location = Bounds.Location;

			return new Rectangle(editor.LogicalToViewport(new Point(location.X, location.Y + EditorGridHeight)), glyphEditor.Size);

		}

		#endregion

		/// <summary>
		/// Edits with the best editor for the command.
		/// </summary>
		public void BeginEdit()
		{
			BeginEdit(null);
		}

		/// <summary>
		/// Does nothing outside an editor or when Editable is false. Otherwise, under the glyph
		/// lock, it cancels any other edit, ensures the editor array exists, takes glyphEditor or
		/// the best one, and throws InvalidOperationException if that editor belongs to another
		/// control.
		/// </summary>
		public virtual void BeginEdit(UIGlyphEditor glyphEditor)
		{
			if (editor != null && Editable == true)
			{
				lock (this)
				{
					// Proceeds when another glyph or none is being edited, or when this glyph is
					// being edited but a different UI editor is requested; a repeated request with
					// the same editor does nothing.
					if (EditingGlyph != this ||
						(
							EditingGlyph == this &&
							(
								glyphEditor != currentGlyphEditor ||
								glyphEditor == null && glyphEditor != GetBestEditor
							)
						)
						)
					{
						// Only one glyph per editor is edited at a time, so the current edit is
						// cancelled first.
						if (EditingGlyph != null)
						{
							EditingGlyph.EndEdit(true);
						}

						CreateGlyphEditors();

						if (glyphEditor == null)
						{
							currentGlyphEditor = GetBestEditor;
						}
						else
						{
							currentGlyphEditor = glyphEditor;
						}

						if (currentGlyphEditor.Parent != editor)
						{
							throw new InvalidOperationException("Editor cannot be in difference BaltieEditorControl");
						}

						// If CanEdit refuses, the glyph stays unedited, though any previous edit
						// has already been cancelled.
						if (currentGlyphEditor != null && currentGlyphEditor.CanEdit(this) == true)
						{
							// The editing glyph is recorded before the event and EditValue, so
							// IsEditing is already true inside them.
							editor.editingGlyph = this;

							OnBeginEditing();

							RemeasureGlyph();

							EnsureVisible();

							currentGlyphEditor.EditValue(this);

							InitializeUIGlyphEditor(currentGlyphEditor);
						}
					}


				}
			}
		}

		protected void OnBeginEditing()
		{
			if (beginEditing != null)
			{
				beginEditing(this, EventArgs.Empty);
			}
		}

		#region CreateGlyphEditors

		/// <summary>
		/// Rebuilds the array when it is missing inside an editor or when the glyph now sits in
		/// another editor than the array came from, all under the shared table's lock. The first
		/// glyph in an editor creates that editor's store and its DynamicHelpEditor wrapper; the
		/// first glyph of each type builds the type's array from UIGlyphEditorAttribute entries;
		/// later glyphs of that type reuse it.
		/// </summary>
		void CreateGlyphEditors()
		{
			if ((glyphEditors == null && Editor != null) || glyphEditorsFromControl != Editor)
			{
				lock (editorHashTables.SyncRoot)
				{
					Hashtable htstore = (Hashtable)editorHashTables[Editor];

					if (htstore == null || htstore.Contains(GetType()) == false)
					{
						if (htstore == null)
						{
							editorHashTables[Editor] = htstore = new Hashtable();
							Hashtable htonce = new Hashtable();
							htonce.Add(typeof(DynamicHelpEditor), new UIFormEditor(Editor, new DynamicHelpEditor()));
							htstore[editorsObj] = htonce;
						}

						Hashtable htcache = (Hashtable)htstore[editorsObj];

						// Attributes inherited from base glyph types are included.
						UIGlyphEditorAttribute[] atts = (UIGlyphEditorAttribute[])GetType().GetCustomAttributes(typeof(UIGlyphEditorAttribute), true);

						ArrayList list = new ArrayList();
						if (atts != null)
						{
							foreach (UIGlyphEditorAttribute att in atts)
							{
								try
								{
									object result;

									if (att.Control != null)
									{
										// Editors that wrap a control are cached by control type
										// and shared across glyph types; editors without a control
										// are created new whenever a type's array is built.
										if (htcache.Contains(att.Control) == true)
										{
											result = htcache[att.Control];
										}
										else
										{
											result = Activator.CreateInstance(
												att.EditorType,
												new object[]{
																Editor,
																Activator.CreateInstance(att.Control)
															}
												);
											htcache.Add(att.Control, result);
										}
									}
									else
									{
										result = Activator.CreateInstance(
											att.EditorType,
											new object[]{
															Editor
														}
											);
									}

									// IsSubclassOf rejects UIGlyphEditor itself as well as
									// unrelated types; any failure is rethrown as an
									// ApplicationException naming the editor type.
									if (result.GetType().IsSubclassOf(typeof(UIGlyphEditor)) == false)
									{
										throw new TypeInitializationException("Unexpected type of the editor. The editor must be subtype of UIGlyphEditor.", null);
									}

									list.Add(result);
								}
								catch (Exception e)
								{
									throw new ApplicationException("Creating of " + att.EditorType.FullName + " failed.", e);
								}
							}
						}

						// The shared DynamicHelpEditor wrapper is appended last, so the list is
						// never empty and its last entry is that wrapper.
						list.Add(htcache[typeof(DynamicHelpEditor)]);
						

						if (list.Count > 0)
						{
							glyphEditors = (UIGlyphEditor[])list.ToArray(typeof(UIGlyphEditor));
						}

						// Stored per glyph type, so later glyphs of the same type in this editor
						// take the else branch.
						htstore[GetType()] = glyphEditors;
					}
					else
					{
						glyphEditors = (UIGlyphEditor[])htstore[GetType()];
					}

                    // Recording the editor makes the array rebuild when the glyph moves into
                    // another editor.
                    glyphEditorsFromControl = Editor;
				}
			}
		}

		#endregion

		public int EditorGridWidth
		{
			get
			{
				return editorGridWidth;
			}
		}

		public int EditorGridHeight
		{
			get
			{
				return editorGridHeight;
			}
		}

		/// <summary>
		/// Cell size in units; GridWidth, Bounds, Position, drag images and background tiles all
		/// derive from these.
		/// </summary>
		int editorGridWidth = 40;
		int editorGridHeight = 29;

		/// <summary>
		/// An extended command gets the last entry, the shared DynamicHelpEditor wrapper; other
		/// commands get the first, which is the first attribute editor or that same wrapper when
		/// the type declares none. Null when no editors exist.
		/// </summary>
		protected virtual UIGlyphEditor GetBestEditor
		{
			get
			{
				if (GlyphEditors != null && GlyphEditors.Length > 0)
				{
					if (this.IconCommand is IExtendableCommand &&
								((IExtendableCommand)this.IconCommand).IsExtended.Value)
					{
						return glyphEditors[glyphEditors.Length - 1];
					}
					else
					{
						return glyphEditors[0];
					}
				}

				return null;
			}
		}

		#endregion

		#region CreateCloneForGlyphCollection

		/// <summary>
		/// The default returns this same instance rather than a copy.
		/// </summary>
		public virtual Glyph CreateCloneForGlyphCollection(CreateCloneForGlyphCollectionArgs args)
		{
			return this;
		}

		#endregion

		#region CreateCloneForDragDrop

		/// <summary>
		/// Drag and drop works on one fresh copy made by Clone.
		/// </summary>
		public virtual Glyph[] CreateDragDropClone()
		{
			return new Glyph[]{Clone()};
		}
        #endregion

        #region AdornmentColor

        /// <summary>
        /// Transparent means no adornment; any other value overrides BackColor.
        /// </summary>
        Color adornmentBackColor = Color.Transparent;

        public Color AdornmentBackColor
        {
            get { return adornmentBackColor; }
            // A new value repaints the glyph; an equal one is ignored.
            set
            {
                if (adornmentBackColor != value)
                {
                    adornmentBackColor = value;
                    Invalidate();
                }
            }
        }

        #endregion
    }
}
