/*
 * Draws a variable declaration glyph (its name plus a field image) and decides whether a dropped
 * or copied declaration is replaced by a variable call. During a drag, ValidateDragDropType sets
 * the suppress flag on the produced glyph. Then AfterDragDrop either swaps the glyph for a
 * VariableCallCommand at the same index through SmartEditing, or keeps it and makes its name
 * unique. The needsValidate flag is raised by DragDropBeforeInsert and by persistent table
 * inserts, and ForceValidateName consumes it once. Images come from a lazily built
 * FieldImageCreator, which is refreshed when the command changes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;

using MELMEREN.SourceCode;
using MELMEREN.SourceCode.Data;
using MELMEREN.Win32;
using MELMEREN.Baltie4.IconCode;
using MELMEREN.Baltie4.Editor.Glyphs.Data;
using MELMEREN.Baltie4.Editor.Glyphs.Design;
using MELMEREN.Localization;
using MELMEREN.Tools.Resources;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	[Serializable]
	[UIGlyphEditorAttribute(typeof(FieldEditor), typeof(UIFormEditor))]
	public class VariableHeaderGlyph : VariableGlyph
	{
		#region Constructors

		protected VariableHeaderGlyph() : this(new VariableHeaderCommand())
		{
		}

		protected VariableHeaderGlyph(VariableHeaderCommand command) : base (command)
		{
			// Hint changes only repaint the glyph. The handler is detached again in Dispose.
			this.VariableHeaderCommand.HintDeclarationChanged += new EventHandler(VariableHeaderCommand_HintDeclarationChanged);
		}

		#endregion

		/// <summary>
		/// In-place editing edits the declaration's name string directly.
		/// </summary>
		public override IStringValue GetEditingStringValue()
		{
			return this.VariableHeaderCommand.Name;
		}

		#region Private/Protected properties

        private FieldImageCreator FieldImageCreator
        {
			get
			{
				// Created on first use and reused afterwards, so bitmap, hash and primer info all
				// share one creator bound to this glyph.
				if (this.fieldImageCreator == null)
					this.fieldImageCreator = new FieldImageCreator(this);
				return this.fieldImageCreator;
			}
        }

		private FieldImageCreator fieldImageCreator = null;
		#endregion

		#region Glyphs's Methods

		/// <summary>
		/// Accepts only a selection shaped like a header, optionally followed by one balanced
		/// square-bracket group, then whitespace. State 0 skips glyphs until the first header,
		/// state 1 follows the header, state 2 counts nested brackets, and state 3 watches for
		/// trailing content.
		/// </summary>
		private static bool GetIsValidVariableCallSelection(Glyph[] glyphs)
		{
			int state = 0;
			bool hasContent = false;
			int brackets = 0;

			foreach (Glyph glyph in glyphs)
			{
				switch (state)
				{
					case 0:
						if (glyph is WhitespaceGlyph)
							continue;

						if (!(glyph is VariableHeaderGlyph))
							continue;
	
						state = 1;
						break;

					case 1:
						if (DefaultCommandVisitor.Instance.IsOpenSquareBracketCommand(glyph.IconCommand))
						{
							brackets++;
							state = 2;
						}
						else if (glyph is WhitespaceGlyph == false) // detect content first symbol
						{
							hasContent = true;
							state = 3;
						}
						break;

					case 2:
					{
						if (DefaultCommandVisitor.Instance.IsOpenSquareBracketCommand(glyph.IconCommand))
							brackets++;

						if (!DefaultCommandVisitor.Instance.IsCloseSquareBracketCommand(glyph.IconCommand))
							break;

						brackets--;
									
						if (brackets != 0)
							break;

						state = 3;
					} break;

					case 3:
					{
						if (glyph is WhitespaceGlyph == false) // detect content last symbol
							hasContent = true;
					} break;
				}
			}

			// For example, header then whitespace ends in state 1 and returns true. Header, '[',
			// x, ']' returns true. Header, '[', x stays in state 2 and returns false, and header
			// then y sets hasContent and returns false. A selection with no header stays in state
			// 0 and returns false.
			return (state == 1 || state == 3) && !hasContent;
		}

		protected internal override void AfterDragDrop(AfterDragDropEventArgs args)
		{
			// A single dropped glyph never sets the flag. Larger selections must look like a bare
			// variable call, or the header stays a declaration.
			if (args.Glyphs != null && args.Glyphs.Length > 1 && !GetIsValidVariableCallSelection(args.Glyphs))
				this.supressChangingToCallVariable = true;

			// When the glyph is replaced by a call, it is already removed, so name validation and
			// the base handling are skipped.
			if (this.SmartEditing())
				return;
            ForceValidateName();
			base.AfterDragDrop(args);
		}

		public override void AfterInsertedFromTable(bool focus, bool persistant, Glyph[] glyphs)
		{
			// Only persistent inserts get the method-header insertion and the unique-name check.
			if (persistant)
			{
				SourceCodeMethodHeaderGlyph.SmartInsertForMethodHeader(this);
				this.needsValidate = true;
                ForceValidateName();
			}
 		
			base.AfterInsertedFromTable (focus, persistant, glyphs);
		}

		private bool SmartEditing()
		{
			// Replacement happens only when the method-header insertion did nothing, no
			// suppression is set, and the glyph sits in a collection. Index and collection are
			// captured before Remove detaches the glyph.
			if (!SourceCodeMethodHeaderGlyph.SmartInsertForMethodHeader(this)
				&& !this.supressChangingToCallVariable
				&& this.GlyphCollection != null)
			{
				int index = this.Index;
				GlyphCollection collection = this.GlyphCollection;
				VariableCallCommand command = VariableCallCommand.FromVariableHeaderCommand
					((this.sourceCommand != null 
					? this.sourceCommand 
					: this.VariableHeaderCommand));

				// After a clone is dropped, the call refers to the command the clone came from.
				// The reference is then cleared so it is used only once.
				this.sourceCommand = null;

				this.Remove();
				collection.Insert(index, command);
				this.supressChangingToCallVariable = true;

				return true;
			}

			return false;
		}

        protected internal override double MeasureGlyph(Graphics g)
        {
            if (DesignMode)
            {
                return base.MeasureGlyph(g);
            }

			if (Editor != null && Editor.DesignerVariables.GetBooleanValue("Appearance.SmallFontsInIdentifiers"))
			{
				return 1;
			}
            
			Size textSize = Utilities.GDIMeasureText(g, this.Font, this.VariableHeaderCommand.Name.Value, 
                Size.Empty, Utilities.DrawTextFlags.DT_NOPREFIX | 
                Utilities.DrawTextFlags.DT_SINGLELINE | Utilities.DrawTextFlags.DT_CENTER, 0, 0, 0);

			// The result is a width in grid cells. For text 40 pixels wide and grid width 16:
			// ceil(48 / 16) = 3, plus 1 gives 4 cells.
			int width = (int) Math.Ceiling((Math.Ceiling((double) (textSize.Width + 8)) / this.EditorGridWidth)) + 1;
            
            return width;
        }

		protected override void DrawContent(DrawGlyphEventArgs e)
		{
			base.DrawContent (e);
            if (!DesignMode)
            {
                this.DrawIdentifierString(e, e.Font, this.VariableHeaderCommand.Name.Value, e.Bounds, 
                    e.ForeColor, e.ForeBrush, e.BackColor, e.BackBrush, 
                    this.SelectionIndex, this.SelectionLength);
            }
        }

		#endregion

		#region Public properties

		public bool SupressChangingToCallVariable
		{
			get { return supressChangingToCallVariable; }
			set { supressChangingToCallVariable = value; }
		}

		#endregion

		#region Events handlers

		protected internal override void ValidateDragDropType(ValidateDragDropTypeEventArgs args)
		{
			base.ValidateDragDropType (args);

			// Определяет, должно ли имя переменной измениться на вызов переменной при перетаскивании
			if (args.DragEventArgs.Effect == DragDropEffects.Copy)
			{
				//true, если нажата клавиша Ctrl, иначе false
				((VariableHeaderGlyph) args.OutputGlyph).supressChangingToCallVariable = 
					((args.DragEventArgs.KeyState & NativeMethods.MK_CONTROL) == NativeMethods.MK_CONTROL);
			}
			else
				((VariableHeaderGlyph) args.OutputGlyph).supressChangingToCallVariable = true;
		}

		protected internal override void DragDropBeforeInsert(BaltieEditorControl editor, System.Windows.Forms.DragEventArgs e, ref int iter, ref Point location, ref int index, Glyph[] newGlyphs, ref bool moveLineNumbers, IconCodeFragmentFlags flags)
		{
			// Marks the name for a uniqueness check once the drop completes in AfterDragDrop.
			this.needsValidate = true;
			base.DragDropBeforeInsert (editor, e, ref iter, ref location, ref index, newGlyphs, ref moveLineNumbers, flags);
		}

		#endregion

		#region Private methods

		private void ForceValidateName()
		{
			if (this.needsValidate)
			{
				// The flag is cleared before validating, so each request renames at most once.
				this.needsValidate = false;

				IEnumerable used = this.VariableHeaderCommand.GetUsedNames();

				this.VariableHeaderCommand.EnsureUniqueName(used);
			}
		}

		#endregion

		#region Public properties

		public VariableHeaderCommand VariableHeaderCommand
		{
			get { return (VariableHeaderCommand) this.IconCommand; }
		}

		#endregion

        #region Static methods

        /// <summary>
        /// These items are shared by all header glyphs, created once, and reused for every context
        /// menu.
        /// </summary>
        private static MenuItem miVariableCall;
		private static MenuItem miVariableCallConstant;

        private static void OnVariableCall(object sender, EventArgs e)
        {
            MenuItem item = (MenuItem)sender;
            BaltieEditorControl editor = (BaltieEditorControl)((ContextMenu)item.Parent).SourceControl;
            Glyph[] glyphs = editor.ContextMenuStrategy.GetActualGlyphs();

			// Only the first glyph is turned into a call; the rest of the selection is cloned
			// unchanged into the dragged array.
			if (glyphs == null) return;
	
			if (!(glyphs[0] is VariableHeaderGlyph))
	            return;
			if (!GetIsValidVariableCallSelection(glyphs))
				return;
				
			Glyph variablecall = GlyphFactory.CreateInstance(VariableCallCommand.FromVariableHeaderCommand(((VariableHeaderGlyph) glyphs[0]).VariableHeaderCommand));
            Glyph[] dragGlyphs = new Glyph[glyphs.Length];
            dragGlyphs[0] = variablecall;

            for (int i = 1; dragGlyphs.Length > i; i++)
            {
                dragGlyphs[i] = glyphs[i].Clone();
            }

            editor.SimpleDragDropController.DoDragDrop(dragGlyphs);
        }

        #endregion

        #region Methods

        protected internal override void OnBuildContextMenu(IContextMenuProvider menu, Glyph[] glyphs)
        {
			#region We add the menu items to existing

			// Items are added only when this glyph leads the selection and the shared call item is
			// not already in this menu.
			if (glyphs != null && glyphs[0] == this &&
				(miVariableCall == default(MenuItem) || !menu.MenuItems.Contains(miVariableCall)))
			{
				if (miVariableCall == default(MenuItem))
					miVariableCall = new MenuItem(LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.VariableHeaderGlyph.VariableCall"), 
						new EventHandler(OnVariableCall));

				if (miVariableCallConstant == default(MenuItem))
					miVariableCallConstant = new MenuItem(LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.VariableHeaderGlyph.VariableCall.Constant"), 
						new EventHandler(OnVariableCall));

				// Each Add at position 0 pushes the previous entries down, so the call item ends
				// up first, followed by the separator and then any existing items.
				if (menu.MenuItems.Count > 0)
	                menu.MenuItems.Add(0, new MenuItem("-"));

				miVariableCall.Enabled = Editable; //Устанавливаем состояние возможности добавлять
				miVariableCallConstant.Enabled = Editable;
				// В зависимости от модификатора добавляем соответствующий MenuItem
				if (this.VariableHeaderCommand.Modifier.Value == FieldModifier.Const)
					menu.MenuItems.Add(0, miVariableCallConstant);
				else
					menu.MenuItems.Add(0, miVariableCall);
			}

			#endregion

			base.OnBuildContextMenu (menu, glyphs);
		}

		protected internal override void ValidateSelection(ValidateSelectionArgs e)
		{
			base.ValidateSelection (e);

			// The glyph right after the header is checked as a possible opening square bracket, so
			// an index group is selected as a whole.
			if (this.Index + 1 < this.GlyphCollection.Count)			
				ParenthesisSelectionValidator.Instance.ValidateSelection(this.GlyphCollection[this.Index + 1], e, "SquareBracket");
		}

		#endregion

		#region Methods

        protected override Bitmap CreateBitmap()
        {
            return this.FieldImageCreator.CreateBitmap();
        }

        protected override object GetImageHashCode()
        {
            return this.FieldImageCreator.GetImageHashCode();
        }

        #endregion Methods

        #region EventHandlers

		protected override void OnCommandChanged(object sender, ChangeEventArgs e)
		{
            // Both the image and the primer info depend on the command, so they are rebuilt before
            // the base change handling runs.
            ReloadImage();
            this.RecalcPrimerInfo();

			base.OnCommandChanged (sender, e);
		}

        private void RecalcPrimerInfo()
        {
            this.FieldImageCreator.PrimerInfo =
                FieldImageCreator.GetFieldPrimerIndex((VariableHeaderCommand)this.IconCommand, HintDeclarationArray);
        }

        /**
         * Надо ли наличие модификатора declaration 
         * для формирования подсказки о том, что переменная - массив
         */
        public bool HintDeclarationArray
        {
            get
            {
                return this.VariableHeaderCommand.HintDeclarationArray;
            }
        }

        public override int ImageIndex
        {
            get
            {
                return FieldImageCreator.GetFieldImageIndex((VariableHeaderCommand)this.IconCommand, this.HintDeclarationArray);
            }
        }


		#endregion

        #region VariableGlyph overriden members
		public override bool Editable
		{
			get
			{
				// A glyph without an editor counts as editable.
				if (this.Editor != null)
					if (Editor.IsReadOnly || Editor.IsViewerMode)
						return false;
				return true;
			}
		}
		#endregion
		#region Glyph overriden members

		public override Glyph Clone()
		{
			VariableHeaderGlyph glyph = (VariableHeaderGlyph) base.Clone ();

			// Keeping this glyph's command lets SmartEditing on the copy build the call from the
			// original declaration.
			glyph.sourceCommand = this.VariableHeaderCommand;
			glyph.supressChangingToCallVariable = this.supressChangingToCallVariable;

			return glyph;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				this.VariableHeaderCommand.HintDeclarationChanged -= new EventHandler(VariableHeaderCommand_HintDeclarationChanged);

			base.Dispose (disposing);
		}

		#endregion

		#region Fields

		/// <summary>
		/// Set true when a drop or menu action must keep the declaration instead of turning it into
		/// a call.
		/// </summary>
		private bool supressChangingToCallVariable = false;
		private bool needsValidate = false;

		#endregion

		/// <summary>
		/// Set only by Clone and consumed by SmartEditing.
		/// </summary>
		private VariableHeaderCommand sourceCommand = null;
		private void VariableHeaderCommand_HintDeclarationChanged(object sender, EventArgs e)
		{
			if (this.Editor != null)
			{
				// While the editor is updating, the glyph is invalidated directly. Otherwise a
				// call from another thread is marshalled with BeginInvoke, once the handle exists.
				if (this.Editor.IsUpdating)
					this.Invalidate();
				else
					if (this.Editor.IsHandleCreated && this.Editor.InvokeRequired)
						this.Editor.BeginInvoke(new MethodInvoker(this.Invalidate));
					else
						this.Invalidate();
			}
		}
	}
}
