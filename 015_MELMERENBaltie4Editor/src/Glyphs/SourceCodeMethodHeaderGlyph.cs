/*
 * Shows a method header in the icon editor as a name glyph that can be edited. It draws a primer
 * image and the name, or the user override image instead of both. Typing in the name is limited to
 * letters, digits, '_' and '@', and the new name must be unique. After a rename, Finder looks for
 * calls that use the old name, and a find-and-replace is posted for them. A Move drag reorders the
 * method among the owning class's members through one undoable group command. The context menu and
 * CreateDragDropClone both produce a call glyph with brackets and commas for its parameters.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using static MELMEREN.Win32.Utilities;
using MELMEREN.XUtility;
using MELMEREN.Localization;
using MELMEREN.IDE;

using MELMEREN.SourceCode;
using MELMEREN.Baltie4.Editor.Glyphs.Data;
using MELMEREN.Baltie4.Editor.Glyphs.Design;
using MELMEREN.Baltie4.Editor.Glyphs.Refactoring;
using MELMEREN.Baltie4.IconCode;

using UD = MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	#region SourceCodeMethodHeaderCommand / SourceCodeMethodHeaderGlyph

	/// <summary>
	/// Wraps a SourceCodeMethodHeaderCommand: editing changes the command's Name, and a nonempty
	/// UserImage replaces the drawn primer and text.
	/// </summary>
	[Serializable]
	[UIGlyphEditor(typeof(FieldEditor), typeof(UIFormEditor))]
	public class SourceCodeMethodHeaderGlyph : TextGlyph, IGlyphDragDropMechanism
	{
		#region Members

		/// <summary>
		/// Put in place of the primer info's own offset while DrawContent requests the header
		/// primer image; it hides the base member.
		/// </summary>
		public new static readonly Point PrimerOffset = new Point(-15, -4);

		/// <summary>
		/// Parses the command's UserImage. It is created in the constructor, copied by Clone and
		/// disposed in Dispose.
		/// </summary>
		private GlyphUserImageOverrideLoader userImageLoader;

		#endregion

		#region IGlyphDragDropMechanism Members

		/// <summary>
		/// Moves the method to the slot among the owning class's members that the drop row implies,
		/// as one GroupCommand so a single undo reverts it. Any effect other than Move throws.
		/// </summary>
		void IGlyphDragDropMechanism.PerformSpecialDragDrop(DragEventArgs e, Point insertLocation)
		{
			if (e.Effect != DragDropEffects.Move)
				throw new NotSupportedException();

			IconMethod method = SourceCodeMethodHeaderCommand.Method;
			// Is insert location valid? 0 was already checked
			if (insertLocation.Y <= Editor.Rows.Count)
			{
				GlyphCollection row;
				bool isLastRow = false;
				// Get row from which to get target location
				if (insertLocation.Y < Editor.Rows.Count)
					row = Editor.Rows[insertLocation.Y];
				else
				{
					// Last row (not in editor rows but something has to be calculated)
					row = Editor.Rows[insertLocation.Y - 1];
					// Uses the previous row to find the region, and the flag stops the index
					// decrement further down.
					isLastRow = true;
				}

				// Valid row glyphs insert position?
				if (row.RowRegion != null)
				{
					int index = -1;

					RowRegion rowRegion = row.RowRegion;
					// The exact type check means only a plain IconCodeRowRegion, not a subclass,
					// climbs to its parent region.
					if (typeof(IconCodeRowRegion).Equals(row.RowRegion.GetType()))
						rowRegion = rowRegion.ParentRegion;

					// Get original and target location if we get to this point
					// From
					IconMethodRowRegion methodRegion;
					if (rowRegion is ClassRowRegion)
					{
						// Regions of class are created in form of class region + method region in this case
						methodRegion = (IconMethodRowRegion)rowRegion.ChildRegions[0];
						// Inserts after the row's method: a method at member position 2 gives
						// index 3.
						index = ((ClassRowRegion)rowRegion).Class.Members.IndexOf(methodRegion.IconMethod) + 1; // Method + Name
					}
					else
					{
						// Global method region, only one
						methodRegion = (IconMethodRowRegion)rowRegion;
						index = ((IClass)methodRegion.IconMethod.Owner).Members.IndexOf(methodRegion.IconMethod) + 1; // Global method -> method, method header, method name

						// What about last column?
						if (!isLastRow && row.RowRegion == rowRegion)
						{
							// The drop is on the method region's own header row, not a code child
							// row, so unless that header is locked the insert goes before that
							// method.
							if (!(row.RowRegion is IconMethodRowRegion) || !((IconMethodRowRegion)row.RowRegion).IconMethod.HeaderLocked.Value)
								--index;	// Global method -> method, method header, method name
						}
					}

					// From new class
					IClass newClass = (IClass)method.Owner;
					int oldIndex = newClass.Members.IndexOf(method);

					// A drop on the method's current slot or the slot right after it leaves the
					// order unchanged. For example, oldIndex 2 with index 3 does nothing, while
					// oldIndex 1 with index 4 removes the method and reinserts it at 3, because
					// the removal shifts later members down by one.
					if (oldIndex != index && oldIndex + 1 != index)
					{
						CommandManager cm = this.Editor.UndoRedoEngine.CommandManager;
						// If the method's icons do not end with an end-of-line command, one is
						// appended inside the same group before the method is reinserted.
						if (!DefaultCommandVisitor.Instance.IsEndOfLineCommand(((MELMEREN.Baltie4.IconCode.IconCode)method.Code.Value).Icons.LastCommand))
							new GroupCommand(cm, "",
											new RemoveFromCollectionCommand(cm, newClass.Members, method),
											new AddIntoIconCollectionCommand(cm, null, ((MELMEREN.Baltie4.IconCode.IconCode)method.Code.Value).Icons, new EndOfLineCommand()),
											new AddIntoCollectionCommand(cm, newClass.Members, method, index + (oldIndex < index ? -1 : 0))).Execute();
						else
							new GroupCommand(cm, "",
											new RemoveFromCollectionCommand(cm, newClass.Members, method),
											new AddIntoCollectionCommand(cm, newClass.Members, method, index + (oldIndex < index ? -1 : 0))).Execute();
					}
				}
			}
			else
				throw new NotImplementedException();
		}

		bool IGlyphDragDropMechanism.SupportsSpecialDragDrop(DragEventArgs e)
		{
			// The special drop applies only to a Move of a method whose header is not locked.
			return (e.Effect == DragDropEffects.Move && !SourceCodeMethodHeaderCommand.Method.HeaderLocked.Value);
		}

		#endregion

		#region Attributes

		public override bool Editable
		{
			// Returns false in a read-only or viewer-mode editor and whenever a user image
			// override is set. With no editor, only the override counts.
			get
			{
				if (Editor != null)
				{
					if (Editor.IsReadOnly)
						return false;
					if (Editor.IsViewerMode)
						return false;
				}
				return !this.HasUserImageOverride;
			}
		}

		public override string ReasonMessageCannotRemove
		{
			get { return LocalizationManager.GetString("MELMEREN.Baltie4.Editro.Glyphs.SourceCodeMethodHeaderGlyph.CannotRemove"); }
		}

		public override string ReasonMessageCannotMove
		{
			get { return LocalizationManager.GetString("MELMEREN.Baltie4.Editro.Glyphs.SourceCodeMethodHeaderGlyph.CannotMove"); }
		}

		public override bool CanMove
		{
			// The glyph is never moved the normal way; reordering goes through the special
			// drag-drop instead.
			get { return false; }
		}

			/// <summary>
			/// Returns null under a user image override, so there is no name to edit; otherwise
			/// returns the command's Name value.
			/// </summary>
			public override MELMEREN.SourceCode.IStringValue GetEditingStringValue()
		{
			if (HasUserImageOverride)
				return null;

			return this.SourceCodeMethodHeaderCommand.Name;
		}

		public override bool CanRemove
		{
			// The glyph can be removed only while the method header is not locked.
			get { return !((SourceCodeMethodHeaderCommand)IconCommand).Method.HeaderLocked.Value; }
		}

		public override int ImageIndex
		{
			// Fixed index passed with the primer info to FieldImageProvider.DemandImage in
			// DrawContent.
			get { return 63; }
		}

		protected override Rectangle Margin
		{
			get { return new Rectangle(43, 1, 4, 1); }
		}

		public string UserImage
		{
			get { return ((SourceCodeMethodHeaderCommand)IconCommand).UserImage.Value; }
			set { ((SourceCodeMethodHeaderCommand)IconCommand).UserImage.Value = value; }
		}

		#endregion

		protected internal override bool CanInsertBefore(Glyph glyph)
		{
			return glyph is EndOfLineGlyph;
		}

		#region IContextMenuProvider
		
		/// <summary>
		/// One static item is shared by all header glyphs and created on the first menu build. Its
		/// Enabled state is set from whichever glyph built the menu last.
		/// </summary>
		private static MenuItem miMethodCall = null;

		private static void OnMethodCall(object sender, EventArgs e)
		{
			// Gets the editor from the menu's SourceControl. When exactly one glyph is selected,
			// it starts dragging that glyph's clone, which is a call to this method.
			BaltieEditorControl editor = (BaltieEditorControl)((ContextMenu)((MenuItem) sender).Parent).SourceControl;
			Glyph[] glyphs = editor.ContextMenuStrategy.GetActualGlyphs();
			if (glyphs != null && glyphs.Length == 1)
				editor.SimpleDragDropController.DoDragDrop(glyphs[0].CreateDragDropClone());
		}

		protected internal override void OnBuildContextMenu(IContextMenuProvider menu, Glyph[] glyphs)
		{
			if (miMethodCall == null)
			{
				miMethodCall = new MenuItem(LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.SourceCodeMethodHeaderGlyph.MethodCall"), new EventHandler(OnMethodCall));
			}

			if (glyphs != null && glyphs.Length == 1)
			{
				// A separator is inserted at 0 only if the menu already has items. The call item
				// then goes in at 0 above it, so it ends up first.
				if (menu.MenuItems.Count > 0) menu.MenuItems.Add(0, new MenuItem("-"));
				miMethodCall.Enabled = Editable;
				menu.MenuItems.Add(0, miMethodCall);
			}

			base.OnBuildContextMenu(menu, glyphs);
		}
		#endregion

		#region Smart keypress

		/// <summary>
		/// Smart keypress for method header
		/// </summary>
		/// <returns>Handled</returns>
		public static bool SmartInsertForMethodHeader(Glyph glyph)
		{
			if (glyph == null)
				throw new ArgumentNullException("glyph");

			// Acts only when the glyph sits in a method header row, and then returns true even if
			// it inserted nothing.
			if (glyph.GlyphCollection != null &&
				glyph.GlyphCollection.RowRegion is IconMethodRowRegion)
			{
				IconMethodRowRegion region = (IconMethodRowRegion)glyph.GlyphCollection.RowRegion;
				int index = glyph.Index;
				IconCollection roundBrackets = region.IconMethod.IconMethodHeader.Icons;

				// Expecting open bracket, insert close and then open
				if (index == 1)
				{
					// Only if not have parameters
					if (roundBrackets.Count <= 3)
					{
						// Right after the name (index 1), and only while the header holds no more
						// than three icons, "(" goes before the glyph and ")" after it, giving
						// name ( glyph ).
						glyph.GlyphCollection.Insert(index, GlyphFactory.CreateInstance(new RoundBracketCommand(IconDirection.West)));
						glyph.GlyphCollection.Insert(index + 2, GlyphFactory.CreateInstance(new RoundBracketCommand(IconDirection.East)));
					}
				}
				else
				{
					// With parameters present, a glyph placed just after ")" is moved one place
					// left so it lands inside the brackets.
					if (roundBrackets.Count > 3 && index > 0)
					{
						if (DefaultCommandVisitor.Instance.IsCloseRoundBracketCommand(glyph.IconCommand.PreviosCommand))
						{
							GlyphCollection collection = glyph.GlyphCollection;
							glyph.Remove();
							collection.Insert(--index, glyph);
						}

						// A glyph that is not a comma gets a comma before it if a parameter
						// precedes it. It gets a comma after it if a parameter follows (except at
						// the last position) or an out or in-out keyword follows.
						if (!DefaultCommandVisitor.Instance.IsCommaCommand(glyph.IconCommand))
						{
							if (glyph.IconCommand.PreviosCommand is VariableHeaderCommand)
							{
								glyph.GlyphCollection.Insert(index, GlyphFactory.CreateInstance(new CommaCommand()));
								// The inserted comma pushed the glyph one place right.
								++index;
							}
							if ((index < roundBrackets.Count - 1 &&
								 glyph.IconCommand.FollowingCommand is VariableHeaderCommand) ||
								 glyph.IconCommand.FollowingCommand is OutKeywordCommand ||
								 glyph.IconCommand.FollowingCommand is InOutKeywordCommand)
							{
								glyph.GlyphCollection.Insert(index + 1, GlyphFactory.CreateInstance(new CommaCommand()));
							}
						}
					}
				}

				return true;
			}

			return false;
		}
		#endregion

		/// <summary>
		/// Returns null for a locked header. Otherwise it builds name, "(", one comma fewer than
		/// the fixed parameters, and ")": three parameters give name ( , , ), and none give name (
		/// ).
		/// </summary>
		public override Glyph[] CreateDragDropClone()
		{
			if (SourceCodeMethodHeaderCommand.Method.HeaderLocked.Value)
				return null;

			// Create identifier where will be name and override if neccessary
			SourceCodeMethodCallGlyph identifier = (SourceCodeMethodCallGlyph) GlyphFactory.CreateInstance(new SourceCodeMethodCallCommand(SourceCodeMethodHeaderCommand.Name.Value));
			// The loader's parsed UserImage is given to the call glyph, so the call is shown with
			// the same override image.
			GlyphUserImageOverrideLoader loader = new GlyphUserImageOverrideLoader(identifier, true, Editor);
			loader.ParseUserImage();
			identifier.UserImage = loader.UserImage;

			// Helper
			FastArray<Glyph> glyphs = new FastArray<Glyph>();
			// Identifier
			glyphs.Add(identifier);
			glyphs.Add(GlyphFactory.CreateInstance(new RoundBracketCommand(IconDirection.West)));
			// Include parameters
			for (int i = 0; i < SourceCodeMethodHeaderCommand.Method.FormalParameters.FixedParameters.Count - 1; ++i)
			{
				glyphs.Add(GlyphFactory.CreateInstance(new CommaCommand()));
			}
			// Closing bracket
			glyphs.Add(GlyphFactory.CreateInstance(new RoundBracketCommand(IconDirection.East)));
			// Return composition glyphs to identifier will be dragged too
			return glyphs.ToArray();
		}

		#region Draw

		/// <summary>
		/// The user image is parsed again on every draw, and an index of -1 means there is no
		/// override.
		/// </summary>
		protected override void DrawContent(DrawGlyphEventArgs e)
		{
			base.DrawContent(e);

			// Figure out where to draw
			Rectangle area = e.Bounds;

			// Check user image for category images
			userImageLoader.ParseUserImage();
			if (userImageLoader.UserImageIndex == -1)
			{
				// Draw back primer
				PrimerInfo info = FieldImageCreator.GetFieldPrimerIndex(SourceCodeMethodHeaderCommand.Type.Value);
				// The primer offset is swapped only for the image request and then restored, so
				// the info keeps its original offset.
				Point oldLocation = info.PrimerOffset;
				info.PrimerOffset = PrimerOffset;
				Image primer = FieldImageProvider.DemandImage(info, ImageIndex);
				info.PrimerOffset = oldLocation;

				// Draw primer
				e.Graphics.DrawImageUnscaled(primer, e.Bounds.X + 1, e.Bounds.Y + 1);

				// Draw pen
				RenderPen(e.Graphics, e.Bounds.X + 1, e.Bounds.Y + 1);

				// Drawing text if not editing
				if (e.IsPrinting && !this.IsEditing || this.CurrentTextBaseEditor == null)
				{
					// Text is drawn when printing and not editing, or whenever no text editor is
					// attached, because && binds tighter than ||. The area skips the primer:
					// bounds X 0, width 200 become X 4, width 192 after Inflate, and then X 44,
					// width 153.
					area.Inflate(-4, -1);
					area.X += 40;
					area.Width -= 39;

					DrawString(e, e.Font, base.Text, area, e.ForeColor, e.ForeBrush, e.BackColor, e.BackBrush, DrawTextFlags.Left | DrawTextFlags.VerticalCenter | DrawTextFlags.SingleLine | DrawTextFlags.NoClip | DrawTextFlags.NoPrefix, true, this.SelectionIndex, this.SelectionLength, this.HighlightColor, this.HighlightTextColor);
				}
			}
			else
			{
				// User image
				GraphicsTheme.ImageList.Draw(e.Graphics, e.Bounds.X + 1, e.Bounds.Y + 1, userImageLoader.UserImageIndex);
			}
		}

		private void RenderPen(Graphics g, int x, int y)
		{
		}
		#endregion

		public override Glyph Clone()
		{
			// The clone's loader receives a copy of this glyph's loader state.
			SourceCodeMethodHeaderGlyph glyph = (SourceCodeMethodHeaderGlyph)base.Clone();
			glyph.userImageLoader.Copy(this.userImageLoader);
			return glyph;
		}

		protected internal override double MeasureGlyph(Graphics g)
		{
			// Returns width 1 in design mode or when a user image is set; otherwise measures the
			// way the base does.
			userImageLoader.ParseUserImage();

			// At designer-time return 1 if have user-set image
			if (DesignMode || userImageLoader.UserImageIndex != -1)
				return 1;

			return base.MeasureGlyph(g);
		}

		protected override string VisibleText
		{
			get
			{
				// An override shows the image only, so no text is returned.
				if (HasUserImageOverride)
					return String.Empty;

				return base.VisibleText;
			}
		}

		protected internal override void LinkObject(BaltieEditorControl editor, GlyphCollection collection)
		{
			base.LinkObject (editor, collection);
		}

		protected override void EditKeyPress(KeyPressEventArgs e)
		{
			// Allow only alpha
			if (e.KeyChar != (char) Keys.Back)
				if (e.KeyChar != '_')
					if (e.KeyChar != '@')
						if (!Char.IsLetterOrDigit(e.KeyChar))
						{
							XApplicationUtility.Beep();
							e.Handled = true;
						}

			base.EditKeyPress(e);
		}

		#region Editing

		protected internal override bool IsValid(string newText)
		{
			// A name is accepted only when the command reports it as unique.
			return SourceCodeMethodHeaderCommand.IsUniqueName(newText);
		}

		#endregion

		#region Constructor

		/// <summary>
		/// Chains to the main constructor with a null command.
		/// </summary>
		protected SourceCodeMethodHeaderGlyph() : this(null)
		{
		}

		public SourceCodeMethodHeaderCommand SourceCodeMethodHeaderCommand
		{
			get { return (SourceCodeMethodHeaderCommand) this.IconCommand; }
		}

		#region Notify

		protected override void NotifyTextChangedByEditor(string oldValue, string newValue)
		{
			// Nothing happens with no editor or when the old and new names compare equal. If any
			// calls use the old name, DoReplace is posted with BeginInvoke, so it runs on the
			// editor's thread after this notification returns.
			base.NotifyTextChangedByEditor (oldValue, newValue);

			BaltieEditorControl editor = this.Editor;
			if (editor == null)
				return;
			if (String.Compare(oldValue, newValue, false, LocalizationManager.CurrentUICulture) == 0)
				return;

			SourceCodeMethodCallGlyph[] allReferences = Finder.FindMethodCalls(editor, oldValue);
			if (allReferences != null)
			{
				if (allReferences.Length == 0)
					return;

				editor.BeginInvoke(new DoReplaceDelegate(DoReplace), new object[] { new Glyph[] { GlyphFactory.CreateInstance(new SourceCodeMethodCallCommand(oldValue)) },
																					new Glyph[] { GlyphFactory.CreateInstance(new SourceCodeMethodCallCommand(newValue))} });
			}
		}

		private delegate void DoReplaceDelegate(Glyph[] what, Glyph[] with);

		/// <summary>
		/// Activates the form, focuses the editor and processes pending messages, then replaces
		/// each call glyph with the old name by one with the new name.
		/// </summary>
		private void DoReplace(Glyph[] what, Glyph[] with)
		{
			if (Editor != null)
				if (Editor.FindAndReplaceStrategy != null)
				{
					Form form = Editor.FindForm();
					if (form != null) form.Activate();
					Editor.Focus();
					Application.DoEvents();
					Editor.FindAndReplaceStrategy.Replace(what, with);
				}
		}

		#endregion

		protected SourceCodeMethodHeaderGlyph(SourceCodeMethodHeaderCommand command) : base(command)
		{
			// Creates a loader bound to this glyph and adds the Indent state.
			this.userImageLoader = new GlyphUserImageOverrideLoader(this);
			this.State |= DrawGlyphState.Indent;
		}
		#endregion

		private bool HasUserImageOverride
		{
			// True when the command's UserImage string is not empty.
			get { return ((SourceCodeMethodHeaderCommand)this.IconCommand).UserImage.Value.Length != 0; }
		}

		#region IDisposable Members

		protected override void Dispose(bool disposing)
		{
			base.Dispose (disposing);
			// Disposes the loader and clears the field, so a repeated Dispose skips the loader.
			if (userImageLoader != null)
				userImageLoader.Dispose();
			userImageLoader = null;
		}
		#endregion
	}

	#endregion
}
