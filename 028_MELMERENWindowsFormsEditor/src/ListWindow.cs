using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using MELMEREN.SourceCode;
using MELMEREN.TextDocument;

namespace MELMEREN.Windows.Forms.Editor
{
    /// <summary>
    /// A list popup under the word being typed in a <see cref="TextEditor"/> (a member list):
    /// the editor keeps the focus, the arrow and page keys move in the list through
    /// <see cref="KeyboardController"/>, Enter or Tab replaces the edited word with the selected
    /// item, Escape or a click elsewhere closes the list. The description of the selected item is
    /// shown beside the list after <see cref="DescriptionDisplayDelay"/>.
    /// </summary>
    public class ListWindow : RectAnchoredWindow
    {
        #region Item collection
        /// <summary>
        /// The items of a <see cref="ListWindow"/>.
        /// </summary>
        public sealed class ItemCollection : IEnumerable
        {
            private readonly ListWindow owner;

            internal ItemCollection(ListWindow owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// Gets the count of items.
            /// </summary>
            public int Count
            {
                get { return owner.listBox.Items.Count; }
            }

            /// <summary>
            /// Gets the item at <paramref name="index"/>.
            /// </summary>
            public IListWindowItem this[int index]
            {
                get { return (IListWindowItem)owner.listBox.Items[index]; }
            }

            /// <summary>
            /// Appends an item and returns its index.
            /// </summary>
            public int Add(IListWindowItem item)
            {
                if (item == null)
                    throw new ArgumentNullException("item");
                return owner.listBox.Items.Add(item);
            }

            /// <summary>
            /// Removes all items.
            /// </summary>
            public void Clear()
            {
                owner.listBox.Items.Clear();
            }

            /// <summary>
            /// Sorts the items with <paramref name="comparer"/>.
            /// </summary>
            public void Sort(IComparer comparer)
            {
                owner.listBox.Items.Sort(comparer);
            }

            /// <summary>
            /// Searches the sorted items for <paramref name="value"/>; returns its index or the
            /// bitwise complement of the index of the next larger item.
            /// </summary>
            public int BinarySearch(object value, IComparer comparer)
            {
                return owner.listBox.Items.BinarySearch(value, comparer);
            }

            public IEnumerator GetEnumerator()
            {
                return owner.listBox.Items.GetEnumerator();
            }
        }
        #endregion

        #region State
        private readonly ListBox listBox;
        private readonly ItemCollection items;
        private readonly PrivateKeyboardController keyboardController;
        private readonly PrivateMouseHook mouseHook;
        private readonly Timer descriptionTimer;
        private readonly ToolTip descriptionToolTip;
        private TextEditor editor;
        private TextCoordinates anchorCoordinates;
        #endregion

        #region ctor
        /// <summary>
        /// Creates an empty, hidden list window.
        /// </summary>
        public ListWindow()
        {
            FormBorderStyle = FormBorderStyle.FixedSingle;
            Text = string.Empty;
            Size = new Size(200, 150);

            listBox = new ListBox();
            listBox.Dock = DockStyle.Fill;
            listBox.TabStop = false;
            listBox.MeasureItem += listBox_MeasureItem;
            listBox.DrawItem += listBox_DrawItem;
            listBox.SelectedIndexChanged += listBox_SelectedIndexChanged;
            listBox.DoubleClick += listBox_DoubleClick;
            Controls.Add(listBox);

            items = new ItemCollection(this);
            keyboardController = new PrivateKeyboardController(this);
            mouseHook = new PrivateMouseHook(this);

            descriptionTimer = new Timer();
            descriptionTimer.Interval = 500;
            descriptionTimer.Tick += descriptionTimer_Tick;
            // The library's tooltip draws the description's markup; it shows at once where it is
            // put, as the timer above gives the delay, and always, as the list never holds the focus.
            descriptionToolTip = new ToolTip();
            descriptionToolTip.AutomaticDelay = 0;
            descriptionToolTip.TrackingActivated = true;
            descriptionToolTip.ShowAlways = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                descriptionTimer.Dispose();
                descriptionToolTip.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the items of the list.
        /// </summary>
        [Browsable(false)]
        public ItemCollection Items
        {
            get { return items; }
        }

        /// <summary>
        /// Gets or sets the index of the selected item, -1 for none.
        /// </summary>
        [Browsable(false)]
        public int SelectedIndex
        {
            get { return listBox.SelectedIndex; }
            set
            {
                listBox.SelectedIndex = value;
                if (value >= 0 && value < items.Count)
                    listBox.EnsureVisible(value);
            }
        }

        /// <summary>
        /// Gets or sets the index of the item with the focus frame, -1 for none.
        /// </summary>
        [Browsable(false)]
        public int FocusedIndex
        {
            get { return listBox.FocusedIndex; }
            set
            {
                listBox.FocusedIndex = value;
                if (value >= 0 && value < items.Count)
                    listBox.EnsureVisible(value);
            }
        }

        /// <summary>
        /// Gets or sets the editor whose word the list completes.
        /// </summary>
        [Browsable(false)]
        public TextEditor Editor
        {
            get { return editor; }
            set
            {
                editor = value;
                SetAnchorSettings(value);
            }
        }

        /// <summary>
        /// Gets or sets the start of the edited word; the list is shown below it.
        /// </summary>
        [Browsable(false)]
        public TextCoordinates AnchorCoordinates
        {
            get { return anchorCoordinates; }
            set
            {
                anchorCoordinates = value;
                if (editor != null)
                {
                    Point pt = editor.CoordinatesToPoint(value);
                    SetAnchorSettings(new Rectangle(pt, new Size(1, (int)Math.Ceiling(editor.LineHeight))),
                        RectAnchorPreferences.Bottom | RectAnchorPreferences.Toggling);
                }
            }
        }

        /// <summary>
        /// Gets or sets the milliseconds after which the description of the selected item is shown.
        /// </summary>
        [DefaultValue(500)]
        public int DescriptionDisplayDelay
        {
            get { return descriptionTimer.Interval; }
            set { descriptionTimer.Interval = Math.Max(1, value); }
        }

        /// <summary>
        /// Gets the keyboard controller to add to <see cref="Editor"/>: it handles the list keys
        /// while the list is shown.
        /// </summary>
        [Browsable(false)]
        public IKeyboardController KeyboardController
        {
            get { return keyboardController; }
        }

        /// <summary>
        /// Gets the mouse hook to add to <see cref="Editor"/>: a click into the editor closes the
        /// list.
        /// </summary>
        [Browsable(false)]
        public IMouseHook MouseHook
        {
            get { return mouseHook; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Stops redrawing the list while items are changed.
        /// </summary>
        public void BeginUpdate()
        {
            listBox.BeginUpdate();
        }

        /// <summary>
        /// Redraws the list after <see cref="BeginUpdate"/>.
        /// </summary>
        public void EndUpdate()
        {
            listBox.EndUpdate();
        }

        /// <summary>
        /// Closes the list without completing the word.
        /// </summary>
        public void Cancel()
        {
            descriptionTimer.Stop();
            descriptionToolTip.SetToolTip(listBox, string.Empty);
            Hide();
        }

        /// <summary>
        /// Returns the edited word: from <see cref="AnchorCoordinates"/> over the identifier
        /// characters that follow it on its line.
        /// </summary>
        public void GetEditedBounds(out TextCoordinates start, out TextCoordinates end)
        {
            start = end = anchorCoordinates;
            Document document = editor != null ? editor.Document : null;
            if (document == null)
                return;
            using (document.SyncLock.AcquireReader())
            {
                start = document.ClipCoordinates(anchorCoordinates);
                ITextLine line = document.Text.Lines[start.Line];
                int character = start.Character;
                while (character < line.Length && (char.IsLetterOrDigit(line[character]) || line[character] == '_'))
                    character++;
                end = new TextCoordinates(start.Line, character);
            }
        }

        /// <summary>
        /// Replaces the edited word with <paramref name="text"/> and puts the caret after it.
        /// </summary>
        public void ReplaceEditedWith(string text)
        {
            if (text == null)
                throw new ArgumentNullException("text");
            if (editor == null || editor.Document == null)
                return;
            TextCoordinates start, end;
            GetEditedBounds(out start, out end);
            editor.Controller.ProcessText(start, end, text);
        }

        /// <summary>
        /// Completes the edited word with the selected item and closes the list.
        /// </summary>
        /// <param name="autoContinue">true when the completion was caused by typing a character
        /// that follows the word (and is inserted after it).</param>
        /// <returns>false when no item is selected.</returns>
        protected bool ConfirmSelection(bool autoContinue)
        {
            int index = SelectedIndex;
            if (index < 0 || index >= items.Count)
                return false;
            IListWindowItem item = items[index];
            string completionText = item.Text;
            OnSelectionConfirming(item, autoContinue, ref completionText);
            if (completionText != null)
                ReplaceEditedWith(completionText);
            Cancel();
            OnSelectionConfirmed(item, autoContinue, completionText);
            return true;
        }

        /// <summary>
        /// Called before the edited word is replaced; may change the text that replaces it (null
        /// replaces nothing).
        /// </summary>
        protected virtual void OnSelectionConfirming(IListWindowItem item, bool autoContinue, ref string completionText)
        {
        }

        /// <summary>
        /// Called after the edited word was replaced and the list closed.
        /// </summary>
        protected virtual void OnSelectionConfirmed(IListWindowItem item, bool autoContinue, string completionText)
        {
        }

        /// <summary>
        /// Moves the selection by <paramref name="delta"/> items, staying within the list.
        /// </summary>
        private void MoveSelection(int delta)
        {
            int count = items.Count;
            if (count == 0)
                return;
            int index = SelectedIndex < 0 ? (delta > 0 ? -1 : count) : SelectedIndex;
            index = Math.Max(0, Math.Min(count - 1, index + delta));
            SelectedIndex = index;
            FocusedIndex = index;
        }

        /// <summary>
        /// Gets the count of items a page key moves by.
        /// </summary>
        private int PageItems
        {
            get
            {
                int height = items.Count > 0 ? listBox.GetItemHeight(0) : 0;
                return height > 0 ? Math.Max(1, listBox.ClientSize.Height / height) : 1;
            }
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            if (Visible && editor != null)
            {
                Form form = editor.FindForm();
                if (form != null && form != this && Owner == null)
                    Owner = form;
            }
            if (!Visible)
            {
                descriptionTimer.Stop();
                descriptionToolTip.SetToolTip(listBox, string.Empty);
            }
            base.OnVisibleChanged(e);
        }

        /// <summary>
        /// The list closes when the application is deactivated.
        /// </summary>
        protected override void OnAutoHideRequest(EventArgs e)
        {
            base.OnAutoHideRequest(e);
            Cancel();
        }

        /// <summary>
        /// The list is shown without taking the focus from the editor.
        /// </summary>
        protected override bool ShowWithoutActivation
        {
            get { return true; }
        }
        #endregion

        #region Event handlers
        private void listBox_MeasureItem(object sender, ListBoxMeasureItemEventArgs e)
        {
            if (e.Index >= 0 && e.Index < items.Count)
                items[e.Index].Measure(this, e);
        }

        private void listBox_DrawItem(object sender, ListBoxDrawItemEventArgs e)
        {
            if (e.Index >= 0 && e.Index < items.Count)
                items[e.Index].Draw(this, e);
        }

        private void listBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            descriptionTimer.Stop();
            descriptionToolTip.SetToolTip(listBox, string.Empty);
            if (Visible && SelectedIndex >= 0)
                descriptionTimer.Start();
        }

        private void listBox_DoubleClick(object sender, EventArgs e)
        {
            ConfirmSelection(false);
            if (editor != null)
                editor.Focus();
        }

        private void descriptionTimer_Tick(object sender, EventArgs e)
        {
            descriptionTimer.Stop();
            int index = SelectedIndex;
            if (!Visible || index < 0 || index >= items.Count)
                return;
            string description = items[index].Description;
            if (string.IsNullOrEmpty(description))
                return;
            Rectangle itemBounds = listBox.GetItemRectangle(index);
            descriptionToolTip.TrackingPosition = PointToScreen(new Point(ClientSize.Width + 2, itemBounds.Top));
            descriptionToolTip.SetToolTip(listBox, description);
        }
        #endregion

        #region PrivateKeyboardController
        /// <summary>
        /// Handles the list keys of the editor while the list is shown.
        /// </summary>
        private sealed class PrivateKeyboardController : DisposableObject, IKeyboardController
        {
            private readonly ListWindow owner;

            public PrivateKeyboardController(ListWindow owner)
            {
                this.owner = owner;
            }

            public bool IsAwaited(TextEditor editor, Keys keyData)
            {
                if (!owner.Visible)
                    return false;
                switch (keyData)
                {
                    case Keys.Up:
                    case Keys.Down:
                    case Keys.PageUp:
                    case Keys.PageDown:
                    case Keys.Return:
                    case Keys.Tab:
                    case Keys.Escape:
                        return true;
                    default:
                        return false;
                }
            }

            public bool IsAwaited(TextEditor editor, char charCode, Keys modifierKeys)
            {
                return false;
            }

            public KeyboardProcessResult ProcessDown(TextEditor editor, Keys keyData, bool alreadyProcessed)
            {
                if (alreadyProcessed || !owner.Visible)
                    return KeyboardProcessResult.NoAction;
                switch (keyData)
                {
                    case Keys.Up:
                        owner.MoveSelection(-1);
                        return KeyboardProcessResult.Dump;
                    case Keys.Down:
                        owner.MoveSelection(1);
                        return KeyboardProcessResult.Dump;
                    case Keys.PageUp:
                        owner.MoveSelection(-owner.PageItems);
                        return KeyboardProcessResult.Dump;
                    case Keys.PageDown:
                        owner.MoveSelection(owner.PageItems);
                        return KeyboardProcessResult.Dump;
                    case Keys.Return:
                    case Keys.Tab:
                        // Without a selected item the key goes on to the editor.
                        return owner.ConfirmSelection(false) ? KeyboardProcessResult.Dump : KeyboardProcessResult.NoAction;
                    case Keys.Escape:
                        owner.Cancel();
                        return KeyboardProcessResult.Dump;
                }
                return KeyboardProcessResult.NoAction;
            }

            public KeyboardProcessResult ProcessUp(TextEditor editor, Keys keyData, bool alreadyProcessed)
            {
                return KeyboardProcessResult.NoAction;
            }

            public KeyboardProcessResult ProcessChar(TextEditor editor, char charCode, Keys modifierKeys, bool alreadyProcessed)
            {
                return KeyboardProcessResult.NoAction;
            }
        }
        #endregion

        #region PrivateMouseHook
        /// <summary>
        /// Closes the list when the editor is clicked or scrolled.
        /// </summary>
        private sealed class PrivateMouseHook : DisposableObject, IMouseHook
        {
            private readonly ListWindow owner;

            public PrivateMouseHook(ListWindow owner)
            {
                this.owner = owner;
            }

            public MouseHookProcessResult MouseDown(TextEditor editor, MouseEventArgs mouseEvent, bool alreadyProcessed)
            {
                if (owner.Visible)
                    owner.Cancel();
                return MouseHookProcessResult.NoAction;
            }

            public MouseHookProcessResult MouseWheel(TextEditor editor, MouseEventArgs mouseEvent, bool alreadyProcessed)
            {
                if (owner.Visible)
                    owner.Cancel();
                return MouseHookProcessResult.NoAction;
            }
        }
        #endregion
    }
}
